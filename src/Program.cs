/*
 * Compares a folder of original dialogue text files with a folder of updated ones and writes two
 * outputs for each updated file into an output folder: an HTML comparison table and a reduced text
 * file. Main checks the three command-line paths. It then parses every updated file and its
 * matching original through GetSections into DialogueFile objects, which group each tag and text
 * pair into sections via AddPair. A second pass renders each original pair beside its updated
 * counterpart, found by FindPair using the section key and tag. A third pass writes only the
 * updated pairs that are new or changed, and appends the original DUMMY-prefixed pairs when none
 * of the written pairs had one. Both outputs are built in a MemoryStream and copied to disk once
 * complete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using RSG.Base.Logging;
using RSG.Base.Logging.Universal;
using RSG.Base.OS;

namespace DialogueDiffCreator
{
    internal class Program
    {
        #region Fields

        /// <summary>
        /// Shared log, assigned at the start of Main before any validation; every error message in
        /// Main goes through it.
        /// </summary>
        private static IUniversalLog s_log;

        #endregion // Fields

        #region Methods

        /// <summary>
        /// Runs three passes in fixed order: parse all files, write the HTML reports, then write
        /// the text files. The later passes only read the dictionaries filled by the first, and the
        /// process exits with code 2 on an invalid path.
        /// </summary>
        private static void Main(string[] args)
        {
            // Logging is created first so the path checks below can report their errors.
            s_log = LogFactory.CreateUniversalLog("ReportGenerator");
            LogFactory.CreateApplicationConsoleLogTarget();
            LogFactory.CreateUniversalLogFile(s_log);

            // Each option needs a value; the short forms are o, u and r, and Getopt parses args
            // against this table.
            LongOption[] lopts = new LongOption[] {
                new LongOption("original", LongOption.ArgType.Required, 'o'),
                new LongOption("updated", LongOption.ArgType.Required, 'u'),
                new LongOption("output", LongOption.ArgType.Required, 'r')
            };

            Getopt opts = new Getopt(args, lopts);
            // The as cast yields null for an absent option. Directory.Exists returns false for
            // null, so a missing original or updated path takes the error branch, and
            // IsNullOrWhiteSpace catches a missing output path.
            string original = opts["original"] as string;
            string updated = opts["updated"] as string;
            string outputDir = opts["output"] as string;

            // Empty arrays keep the variables assigned on every path; where a path check fails,
            // Environment.Exit ends the process with code 2 before they are used.
            string[] originalDialogueFiles = new string[0];
            string[] updatedDialogueFiles = new string[0];

            if (!Directory.Exists(original))
            {
                s_log.Error("Provided original directory path doesn't exist. Aborting.");
                Environment.Exit(2);
            }
            else
            {
                // Only files matching *.txt in the top directory are read; subfolders are not
                // searched.
                originalDialogueFiles = Directory.GetFiles(original, "*.txt");
            }

            if (!Directory.Exists(updated))
            {
                s_log.Error("Provided updated directory path doesn't exist. Aborting.");
                Environment.Exit(2);
            }
            else
            {
                updatedDialogueFiles = Directory.GetFiles(updated, "*.txt");
            }

            if (String.IsNullOrWhiteSpace(outputDir))
            {
                s_log.Error("Provided output path isn't valid. Aborting.");
                Environment.Exit(2);
            }
            else if (!Directory.Exists(outputDir))
            {
                // A non-blank output path that doesn't exist yet is created, including any missing
                // parent folders.
                Directory.CreateDirectory(outputDir);
            }

            // Both maps are keyed by the updated file's base name, so each updated file gets an
            // entry in each map; original files with no updated counterpart are never parsed.
            Dictionary<string, DialogueFile> updatedFiles = new Dictionary<string, DialogueFile>();
            Dictionary<string, DialogueFile> originalFiles = new Dictionary<string, DialogueFile>();

            foreach (string updatedFilename in updatedDialogueFiles)
            {
                String baseFilename = Path.GetFileNameWithoutExtension(updatedFilename);
                // Dictionary.Add throws if two updated files give the same base name.
                updatedFiles.Add(baseFilename, GetSections(updatedFilename));

                // The default is an empty DialogueFile, so an updated file with no matching
                // original compares against no sections and every updated pair counts as new.
                DialogueFile originalFile = new DialogueFile();
                foreach (String originalFilename in originalDialogueFiles)
                {
                    String originalBaseFilename = Path.GetFileNameWithoutExtension(originalFilename);
                    // Names are matched ignoring case and extension, so "Intro.txt" in the updated
                    // folder pairs with "intro.txt" in the original folder; the first match wins.
                    if (String.Equals(originalBaseFilename, baseFilename, StringComparison.OrdinalIgnoreCase))
                    {
                        originalFile = GetSections(originalFilename);
                        break;
                    }
                }

                originalFiles.Add(baseFilename, originalFile);
            }

            // Second pass: one HTML report per updated file, with columns for the original line,
            // the current updated line and the desired line.
            foreach (String updatedFilename in updatedDialogueFiles)
            {
                // The HTML is built in memory and copied to disk only after every tag is closed.
                using (MemoryStream ms = new MemoryStream())
                using (StreamWriter writer = new StreamWriter(ms))
                {
                    HtmlTextWriter tableWriter = new HtmlTextWriter(writer);

                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Html);
                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Head);
                    tableWriter.RenderEndTag();

                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Body);
                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "font-size: 36px;Display: block;font-weight: normal;font-family: 'Segoe UI';font-variant: normal;line-height: 42px;");
                    tableWriter.RenderBeginTag(HtmlTextWriterTag.H1);
                    tableWriter.Write("Dialogue Text File Differences");
                    tableWriter.RenderEndTag();

                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "font-size: 23;font-family: Segoe UI Semibold;display: block;padding-bottom: 19px;padding-top: 19px");
                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Span);
                    tableWriter.Write(Path.GetFileName(updatedFilename));
                    tableWriter.RenderEndTag();

                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Border, "1px solid");
                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Bordercolor, "#bbb");
                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Width, "90%");
                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "border-collapse: collapse;");
                    // The open element stack here is Html, Body, Table, Tr, Tbody, and the header
                    // cells go inside it.
                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Table);
                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Tr);
                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Tbody);

                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Bgcolor, "#ededed");
                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "color: #707070;font-size: 13;font-family: Segoe UI;padding-left: 8px;padding-top: 10px;padding-bottom: 10px;padding-right: 8px;");
                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Th);
                    tableWriter.Write("Submission Data");
                    tableWriter.RenderEndTag();

                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Bgcolor, "#ededed");
                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Width, "33%");
                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "color: #707070;font-size: 13;font-family: Segoe UI;padding-left: 8px;padding-top: 10px;padding-bottom: 10px;padding-right: 8px;");
                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Th);
                    tableWriter.Write("Current Title Update Data");
                    tableWriter.RenderEndTag();

                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Bgcolor, "#ededed");
                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Align, "left");
                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "color: #707070;font-size: 13;font-family: Segoe UI;padding-left: 8px;padding-top: 10px;padding-bottom: 10px;padding-right: 8px;");
                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Th);
                    tableWriter.Write("Desired Data");
                    tableWriter.RenderEndTag();
                    // This end tag closes the Tbody, leaving Html, Body, Table and Tr open; the
                    // four end tags after the row loop close exactly these. Each data row's Tr is
                    // opened and closed inside the loop, so the stack depth is the same between
                    // iterations.
                    tableWriter.RenderEndTag();

                    DialogueFile originalFile = null;
                    DialogueFile updatedFile = null;

                    String baseFilename = Path.GetFileNameWithoutExtension(updatedFilename);
                    if (!originalFiles.TryGetValue(baseFilename, out originalFile))
                    {
                        tableWriter.RenderEndTag();
                        tableWriter.RenderEndTag();
                        continue;
                    }

                    if (!updatedFiles.TryGetValue(baseFilename, out updatedFile))
                    {
                        tableWriter.RenderEndTag();
                        tableWriter.RenderEndTag();
                        continue;
                    }

                    // Rows follow the original file, one per pair in each original section.
                    // Updated pairs with no original counterpart get no row here and appear only
                    // in the text output.
                    foreach (KeyValuePair<String, DialogueSection> originalSection in originalFile.Sections)
                    {
                        foreach (KeyValuePair<String, String> originalPair in originalSection.Value.Pairs)
                        {
                            tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "font-size: 13;font-family: Segoe UI;");
                            tableWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

                            tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "font-size: 13;font-family: Segoe UI;padding-left: 8px;padding-top: 10px;padding-bottom: 10px;padding-right: 8px;");
                            tableWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                            // WriteEncodedText HTML-encodes the dialogue, so characters such as <
                            // or & in the text show literally.
                            tableWriter.WriteEncodedText(String.Format("[{0}] {1}", originalPair.Key, originalPair.Value));
                            tableWriter.RenderEndTag();

                            KeyValuePair<String, String> updatedPair;
                            // The lookup uses the original's section key and exact tag; FindPair
                            // returns false when either is missing from the updated file.
                            if (updatedFile.FindPair(originalSection.Key, originalPair.Key, out updatedPair))
                            {
                                tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "font-size: 13;font-family: Segoe UI;padding-left: 8px;padding-top: 10px;padding-bottom: 10px;padding-right: 8px;");
                                tableWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                                tableWriter.WriteEncodedText(String.Format("[{0}] {1}", updatedPair.Key, updatedPair.Value));
                                tableWriter.RenderEndTag();

                                // The desired column shows "-" when the text is unchanged and the
                                // tag doesn't start with DUMMY, and repeats the updated text
                                // otherwise. For example, original "[A_B_1] Hi" with updated
                                // "[A_B_1] Hello" gives Hello as desired, while equal values give
                                // "-". String.Equals here is ordinal and case-sensitive.
                                if (String.Equals(originalPair.Value, updatedPair.Value) && !originalPair.Key.StartsWith("DUMMY"))
                                {
                                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "font-size: 13;font-family: Segoe UI;padding-left: 8px;padding-top: 10px;padding-bottom: 10px;padding-right: 8px;");
                                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                                    tableWriter.Write("-");
                                    tableWriter.RenderEndTag();
                                }
                                else
                                {
                                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "font-size: 13;font-family: Segoe UI;padding-left: 8px;padding-top: 10px;padding-bottom: 10px;padding-right: 8px;");
                                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                                    tableWriter.WriteEncodedText(String.Format("[{0}] {1}", updatedPair.Key, updatedPair.Value));
                                    tableWriter.RenderEndTag();
                                }
                            }
                            else
                            {
                                // The updated file has no pair with this tag in this section, so
                                // the current column shows "-".
                                tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "font-size: 13;font-family: Segoe UI;padding-left: 8px;padding-top: 10px;padding-bottom: 10px;padding-right: 8px;");
                                tableWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                                tableWriter.Write("-");
                                tableWriter.RenderEndTag();

                                // A line with no updated counterpart shows as desired only if it
                                // is a DUMMY line. Any other dropped line gets "-" in both the
                                // current and desired columns.
                                if (originalPair.Key.StartsWith("DUMMY"))
                                {
                                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "font-size: 13;font-family: Segoe UI;padding-left: 8px;padding-top: 10px;padding-bottom: 10px;padding-right: 8px;");
                                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                                    tableWriter.WriteEncodedText(String.Format("[{0}] {1}", originalPair.Key, originalPair.Value));
                                    tableWriter.RenderEndTag();
                                }
                                else
                                {
                                    tableWriter.AddAttribute(HtmlTextWriterAttribute.Style, "font-size: 13;font-family: Segoe UI;padding-left: 8px;padding-top: 10px;padding-bottom: 10px;padding-right: 8px;");
                                    tableWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                                    tableWriter.Write("-");
                                    tableWriter.RenderEndTag();
                                }
                            }

                            tableWriter.RenderEndTag(); // </tr>
                        }
                    }

                    tableWriter.RenderEndTag();
                    tableWriter.RenderEndTag();
                    tableWriter.RenderEndTag();
                    tableWriter.RenderEndTag();

                    // Flush pushes the buffered HTML through the StreamWriter into the
                    // MemoryStream; without it the copied bytes would be short.
                    tableWriter.Flush();
                    
                    // Writing leaves the position at the end of the stream; rewinding lets Read
                    // copy from the start.
                    ms.Position = 0;

                    // The report name is the base name plus "_table.html", so "Intro.txt" becomes
                    // "Intro_table.html"; FileMode.Create overwrites an existing report.
                    String outputFile = Path.Combine(outputDir, Path.GetFileNameWithoutExtension(updatedFilename) + "_table.html");

                    using (FileStream file = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
                    {
                        byte[] bytes = new byte[ms.Length];
                        // The whole stream is read in one call into a buffer sized to its length.
                        ms.Read(bytes, 0, (int)ms.Length);
                        file.Write(bytes, 0, bytes.Length);
                        ms.Close();
                    }
                }
            }

            // Third pass: for each updated file, writes a text file of the same name holding only
            // the updated pairs that differ from the original. It uses the same bracketed-tag then
            // text-line format that GetSections reads.
            foreach (String updatedFilename in updatedDialogueFiles)
            {
                using (MemoryStream ms = new MemoryStream())
                using (TextWriter writer = new StreamWriter(ms))
                {
                    DialogueFile updatedFile = null;
                    DialogueFile originalFile = null;

                    String baseFilename = Path.GetFileNameWithoutExtension(updatedFilename);
                    if (!originalFiles.TryGetValue(baseFilename, out originalFile))
                    {
                        continue;
                    }

                    if (!updatedFiles.TryGetValue(baseFilename, out updatedFile))
                    {
                        continue;
                    }

                    // Set when any written pair's original counterpart has a DUMMY-prefixed tag;
                    // it decides whether the original DUMMY pairs are appended at the end.
                    bool putInDummy = false;

                    foreach (KeyValuePair<String, DialogueSection> updatedSection in updatedFile.Sections)
                    {
                        // Counts the pairs written for this section, so a blank separator line
                        // follows only sections that produced output.
                        int dataWrittenLength = 0;

                        foreach (KeyValuePair<String, String> updatedPair in updatedSection.Value.Pairs)
                        {
                            bool shouldWriteLine = true;

                            KeyValuePair<String, String> originalPair;
                            // When no match is found, originalPair stays default with a null Key,
                            // so the pair is written as new.
                            if (originalFile.FindPair(updatedSection.Key, updatedPair.Key, out originalPair))
                            {
                                // Skip if the value matches the original
                                if (String.Equals(updatedPair.Value, originalPair.Value) && !originalPair.Key.StartsWith("DUMMY"))
                                {
                                    shouldWriteLine = false;
                                }
                            }

                            if (shouldWriteLine)
                            {
                                // The null check covers pairs with no original counterpart.
                                // Because FindPair matches the exact tag, a DUMMY original key
                                // means the updated tag is that same DUMMY tag.
                                if (originalPair.Key != null && originalPair.Key.StartsWith("DUMMY"))
                                {
                                    putInDummy = true;
                                }
                                dataWrittenLength++;
                                // Each pair is written as the tag in brackets on one line and its
                                // text on the next.
                                writer.WriteLine("[{0}]", updatedPair.Key);
                                writer.WriteLine(updatedPair.Value);
                            }
                        }

                        if (dataWrittenLength > 0)
                        {
                            writer.WriteLine();
                        }
                    }

                    // Write out the original dummy text if nothing was put in a dummy block
                    if (!putInDummy)
                    {
                        // Appended after all sections, with no blank lines between pairs, in
                        // original section and pair order. For example, if the updated file
                        // changes only A_B_1, the output holds [A_B_1] and its text, a blank line,
                        // then every original DUMMY pair.
                        foreach (KeyValuePair<String, DialogueSection> originalSection in originalFile.Sections)
                        {
                            foreach (KeyValuePair<String, String> originalPair in originalSection.Value.Pairs)
                            {
                                if (originalPair.Key.StartsWith("DUMMY"))
                                {
                                    writer.WriteLine("[{0}]", originalPair.Key);
                                    writer.WriteLine(originalPair.Value);
                                }
                            }
                        }
                    }

                    writer.Flush();
                    ms.Position = 0;

                    // The file keeps the updated input's name and goes into outputDir;
                    // FileShare.ReadWrite lets other processes open it while it is written.
                    String updatedOutputFile = Path.Combine(outputDir, Path.GetFileName(updatedFilename));

                    using (FileStream file = new FileStream(updatedOutputFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        byte[] bytes = new byte[ms.Length];
                        ms.Read(bytes, 0, (int)ms.Length);
                        file.Write(bytes, 0, bytes.Length);
                        ms.Close();
                    }
                }
            }
        }

        /// <summary>
        /// An ordered list of tag and text pairs, so duplicate tags are kept and the order follows
        /// the file.
        /// </summary>
        private class DialogueSection
        {
            public List<KeyValuePair<String, String>> Pairs = new List<KeyValuePair<String, String>>();
        }

        /// <summary>
        /// A parsed dialogue file: sections keyed by a section key derived from each tag, plus the
        /// raw lines from start/end blocks.
        /// </summary>
        private class DialogueFile
        {
            public void AddPair(KeyValuePair<String, String> pair)
            {
                String sectionKey = pair.Key;

                // Skip off local numbering if it's there
                String numlessKey = pair.Key;
                // Everything from the first colon on is dropped, so "ABC_DEF_01:3" gives
                // "ABC_DEF_01"; the stored pair keeps its full key.
                if (pair.Key.Contains(':'))
                {
                    numlessKey = pair.Key.Substring(0, pair.Key.IndexOf(':'));
                }
                sectionKey = numlessKey;

                // Variant suffixes IF, SL and LF fold into the section of their stem only if that
                // section already exists, so they must come after the stem line in the file. For
                // example, "ABC_DEFIF" joins "ABC_DEF" only when a pair was added under "ABC_DEF"
                // earlier. Otherwise the key falls through to the underscore rule below, starting
                // again from numlessKey.
                if (sectionKey.EndsWith("IF") || sectionKey.EndsWith("SL") || sectionKey.EndsWith("LF"))
                {
                    sectionKey = sectionKey.Substring(0, sectionKey.Length - 2);
                    DialogueSection matchingSection = null;
                    // This is a lookup only; a missing stem creates no section here.
                    if (Sections.TryGetValue(sectionKey, out matchingSection))
                    {
                        matchingSection.Pairs.Add(pair);
                        return;
                    }
                }

                // Trim the last <num> variant
                sectionKey = numlessKey;
                // With two or more underscores, only the last segment is cut: "ABC_DEF_01" becomes
                // "ABC_DEF" and "A_B_C_D" becomes "A_B_C". A key with one underscore, such as
                // "ABC_DEF", is its own section.
                if (sectionKey.Where(c => c == '_').Count() >= 2)
                {
                    sectionKey = sectionKey.Substring(0, sectionKey.LastIndexOf('_'));
                }

                DialogueSection section = null;
                // The first pair under a key creates its section and later pairs append to it, so
                // Pairs keeps file order.
                if (!Sections.TryGetValue(sectionKey, out section))
                {
                    section = new DialogueSection();
                    Sections.Add(sectionKey, section);
                }

                section.Pairs.Add(pair);
            }

            /// <summary>
            /// Looks up the section by exact key, then scans its pairs for the first with an
            /// ordinally equal tag. On failure, pair is default with a null Key and Value, which
            /// the text pass in Main checks for.
            /// </summary>
            public bool FindPair(String sectionKey, String pairKey, out KeyValuePair<String, String> pair)
            {
                pair = new KeyValuePair<string, string>();

                DialogueSection section;
                if (!Sections.TryGetValue(sectionKey, out section))
                {
                    return false;
                }

                foreach (KeyValuePair<String, String> kvPair in section.Pairs)
                {
                    if (String.Equals(kvPair.Key, pairKey))
                    {
                        pair = kvPair;
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Raw lines found between "start" and "end" lines, including bracketed ones, in file
            /// order.
            /// </summary>
            public List<String> StartBlock = new List<string>();

            /// <summary>
            /// Keyed by the section key AddPair derives; the default comparer makes keys
            /// case-sensitive.
            /// </summary>
            public Dictionary<String, DialogueSection> Sections = new Dictionary<string, DialogueSection>();
        }

        /// <summary>
        /// Reads a dialogue text file line by line into a DialogueFile. A missing file yields an
        /// empty DialogueFile rather than an error.
        /// </summary>
        private static DialogueFile GetSections(String filename)
        {
            if (!File.Exists(filename))
            {
                return new DialogueFile();
            }

            // insideStart marks a start/end block, and currentTag holds a tag that is waiting for
            // its text line.
            bool insideStart = false;
            String currentTag = null;
            char[] charsTrimmed = new char[] { '[', ']' };

            DialogueFile file = new DialogueFile();
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing.
            using (Stream fileStream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (TextReader fileStreamReader = new StreamReader(fileStream))
            {
                String line = String.Empty;
                while ((line = fileStreamReader.ReadLine()) != null)
                {
                    // Blank lines, whitespace-only lines and lines beginning with "{" are ignored
                    // everywhere, even inside a start block.
                    if (String.IsNullOrWhiteSpace(line) || line.StartsWith("{"))
                    {
                        continue;
                    }

                    if (line.StartsWith("["))
                    {
                        if (insideStart)
                        {
                            file.StartBlock.Add(line);
                        }
                        else
                        {
                            // Trim removes every leading and trailing bracket, so "[ABC_DEF_01]"
                            // gives "ABC_DEF_01". A tag followed directly by another tag is
                            // replaced and never stored.
                            currentTag = line.Trim(charsTrimmed);
                        }
                        continue;
                    }

                    // Only the exact lines "start" and "end" toggle the block; there is no
                    // trimming, so " start" counts as ordinary text.
                    if (String.Equals(line, "start"))
                    {
                        insideStart = true;
                    }
                    else if (String.Equals(line, "end"))
                    {
                        insideStart = false;
                    }
                    else if (insideStart)
                    {
                        file.StartBlock.Add(line);
                    }
                    else if (currentTag != null)
                    {
                        // Only the first text line after a tag is kept, because clearing
                        // currentTag drops further lines up to the next tag. For example, the
                        // lines "[A_B_1]", "Hi", "there" store only A_B_1 with Hi.
                        file.AddPair(new KeyValuePair<String, String>(currentTag, line));
                        currentTag = null;
                    }
                }
            }

            return file;
        }
        #endregion // Methods
    } // Program
}
