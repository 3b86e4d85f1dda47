/*
 * Runs the built program as a separate mono process against dialogue folders under a per-test temp
 * root, then checks its exit code, standard error and the files it writes. Folder fills a
 * subfolder with files, Run starts the program with TMPDIR pointed at the root, and Rows reduces
 * an HTML table to the text of its cells. xUnit makes a new instance for each test, so each test
 * gets its own root, which Dispose deletes afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace DialogueDiffCreator.Tests
{
    /// <summary>
    /// Runs the built program under mono on dialogue files written into a fresh temp folder.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Each instance gets its own uniquely named folder with the prefix "ddc", so tests never
        /// see each other's files.
        /// </summary>
        private readonly String m_root = Directory.CreateTempSubdirectory("ddc").FullName;

        public void Dispose()
        {
            // The recursive delete also removes the output folders the program wrote under the
            // root.
            Directory.Delete(m_root, true);
        }

        private String Folder(String name, params String[] files)
        {
            String folder = Path.Combine(m_root, name);
            Directory.CreateDirectory(folder);
            // Arguments alternate file name and content, so i steps by two; Folder("dialogue")
            // with no pairs just makes an empty folder.
            for (int i = 0; i < files.Length; i += 2)
            {
                File.WriteAllText(Path.Combine(folder, files[i]), files[i + 1]);
            }
            return folder;
        }

        private (int ExitCode, String Errors) Run(params String[] args)
        {
            // Single throws unless the test assembly carries exactly one metadata entry keyed
            // "ProgramPath".
            String program = typeof(ProgramTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .Single(a => a.Key == "ProgramPath").Value;
            ProcessStartInfo start = new ProcessStartInfo("mono") { RedirectStandardError = true };
            start.ArgumentList.Add(program);
            foreach (String arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            // Pointing TMPDIR at the root keeps files the program writes to the temp folder, such
            // as its log file, inside the folder Dispose deletes.
            start.Environment["TMPDIR"] = m_root;
            using (Process process = Process.Start(start))
            {
                // Standard error is read to the end before WaitForExit, so a full pipe can't stall
                // the child while the test waits for it to exit.
                String errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, errors);
            }
        }

        private String[][] Rows(String html)
        {
            // Group 1 repeats once per td cell, and its Captures keep every repetition; the
            // Replace then strips the td tags. Rows made only of th cells don't match, so a
            // header-only table gives no rows.
            return Regex.Matches(html, "<tr[^>]*>\\s*(<td[^>]*>[^<]*</td>)+")
                .Select(row => row.Groups[1].Captures.Select(cell => Regex.Replace(cell.Value, "<[^>]*>", "")).ToArray())
                .ToArray();
        }

        [Fact]
        public void WritesTableAndChangedLinesForEachUpdatedFile()
        {
            String original = Folder("original", "M.txt", "[A_1]\nold\n[B_1]\nsame\n[DUMMY_1]\nplaceholder\n");
            // The original file is M.txt and the updated one is m.txt, while n.txt exists only in
            // the updated folder; the output names follow the updated files.
            String updated = Folder("updated", "m.txt", "[A_1]\nnew\n[B_1]\nsame\n", "n.txt", "[X_1]\nx\n");
            String output = Path.Combine(m_root, "output");

            Assert.Equal(0, Run("--original", original, "--updated", updated, "--output", output).ExitCode);

            String table = File.ReadAllText(Path.Combine(output, "m_table.html"));
            Assert.Contains("Dialogue Text File Differences", table);
            Assert.Contains(">m.txt</span>", table);
            Assert.Matches("Submission Data.*Current Title Update Data.*Desired Data", table);
            // Columns are original, current and desired: the unchanged B_1 gets "-" as its desired
            // text, and DUMMY_1, absent from the update, keeps its original line as desired.
            Assert.Equal(new[]
            {
                new[] { "[A_1] old", "[A_1] new", "[A_1] new" },
                new[] { "[B_1] same", "[B_1] same", "-" },
                new[] { "[DUMMY_1] placeholder", "-", "[DUMMY_1] placeholder" },
            }, Rows(table));
            String emptyTable = File.ReadAllText(Path.Combine(output, "n_table.html"));
            Assert.Contains("Desired Data", emptyTable);
            Assert.Empty(Rows(emptyTable));

            // Only the changed A_1 and the dummy line reach the output; each section ends with a
            // blank line.
            Assert.Equal("[A_1]\nnew\n\n[DUMMY_1]\nplaceholder\n", File.ReadAllText(Path.Combine(output, "m.txt")));
            Assert.Equal("[X_1]\nx\n\n", File.ReadAllText(Path.Combine(output, "n.txt")));
        }

        [Fact]
        public void BadArgumentsExitWithTwoAndWriteNothing()
        {
            String folder = Folder("dialogue");
            String output = Path.Combine(m_root, "output");

            (int ExitCode, String Errors)[] runs =
            {
                Run("--original", Path.Combine(m_root, "missing"), "--updated", folder, "--output", output),
                Run("--original", folder, "--updated", Path.Combine(m_root, "missing"), "--output", output),
                Run("--original", folder, "--updated", folder),
            };

            Assert.All(runs, run => Assert.Equal(2, run.ExitCode));
            Assert.Contains("Provided original directory path doesn't exist. Aborting.", runs[0].Errors);
            Assert.Contains("Provided updated directory path doesn't exist. Aborting.", runs[1].Errors);
            Assert.Contains("Provided output path isn't valid. Aborting.", runs[2].Errors);
            // No failing run creates the output folder.
            Assert.False(Directory.Exists(output));
        }

        [Fact]
        public void ReadsTagsAndValuesIntoSectionsByKey()
        {
            String original = Folder("original");
            String updated = Folder("updated", "d.txt",
                "{comment\n[A_B_1]\n\n{comment\none\ndropped\nstart\n[S_1]\ninside\nend\n[A_B_2]\ntwo\n" +
                "[A_1]\nthree\n[A_2]\nfour\n[K:1]\nfive\n[K:2]\nsix\n[P]\nseven\n[PIF]\neight\n[QSL]\nnine\n[Q]\nten\n");
            String output = Path.Combine(m_root, "output");

            // -o, -u and -r are the short forms of original, updated and output.
            Assert.Equal(0, Run("-o", original, "-u", updated, "-r", output).ExitCode);

            // A_B_1 and A_B_2, K:1 and K:2, and P and PIF share sections while A_1 and A_2 each
            // get their own; brace lines, blank lines, start, end and the lines between them are
            // left out, and "dropped" is skipped.
            Assert.Equal(
                "[A_B_1]\none\n[A_B_2]\ntwo\n\n[A_1]\nthree\n\n[A_2]\nfour\n\n[K:1]\nfive\n[K:2]\nsix\n\n" +
                "[P]\nseven\n[PIF]\neight\n\n[QSL]\nnine\n\n[Q]\nten\n\n",
                File.ReadAllText(Path.Combine(output, "d.txt")));
        }

        [Fact]
        public void MatchesKeysExactlyAndKeepsDummyLinesThatAreWritten()
        {
            String original = Folder("original", "d.txt", "[A_B_x]\nsame\n[DUMMY_1]\nplaceholder\n[DUMMY_2]\nother\n");
            String updated = Folder("updated", "d.txt", "[A_B_X]\nsame\n[DUMMY_1]\nplaceholder\n");
            String output = Path.Combine(m_root, "output");

            Assert.Equal(0, Run("--original", original, "--updated", updated, "--output", output).ExitCode);

            // A_B_x and A_B_X count as different keys, so the updated line is written; DUMMY_2
            // appears only in the original and is not written.
            Assert.Equal("[A_B_X]\nsame\n\n[DUMMY_1]\nplaceholder\n\n", File.ReadAllText(Path.Combine(output, "d.txt")));
        }
    }
}
