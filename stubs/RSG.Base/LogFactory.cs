// Stand-in for the studio's RSG.Base library, written for this project.
using System;
using System.IO;
using RSG.Base.Logging.Universal;

namespace RSG.Base.Logging
{
    /// <summary>
    /// Makes logs and the targets their messages go to.
    /// </summary>
    public static class LogFactory
    {
        #region Properties

        /// <summary>
        /// Set once the console target is made; every log then writes to standard error.
        /// </summary>
        internal static bool ConsoleTargetCreated { get; private set; }

        #endregion // Properties

        #region Methods

        public static IUniversalLog CreateUniversalLog(String name)
        {
            return new UniversalLog(name);
        }

        public static void CreateApplicationConsoleLogTarget()
        {
            ConsoleTargetCreated = true;
        }

        /// <summary>
        /// The log's messages also go to "&lt;name&gt;.ulog" in the temp folder, made anew on
        /// each run and flushed line by line, so nothing is lost when the program exits at once.
        /// </summary>
        public static void CreateUniversalLogFile(IUniversalLog log)
        {
            UniversalLog universalLog = (UniversalLog)log;
            StreamWriter file = File.CreateText(Path.Combine(Path.GetTempPath(), universalLog.Name + ".ulog"));
            file.AutoFlush = true;
            universalLog.LogFile = file;
        }

        #endregion // Methods
    }
}
