// Stand-in for the studio's RSG.Base library, written for this project.
using System;
using System.IO;

namespace RSG.Base.Logging.Universal
{
    /// <summary>
    /// The log that LogFactory.CreateUniversalLog makes.
    /// </summary>
    internal class UniversalLog : IUniversalLog
    {
        #region Properties

        public String Name { get; private set; }

        /// <summary>
        /// Set by LogFactory.CreateUniversalLogFile; null while the log has no file.
        /// </summary>
        public TextWriter LogFile { get; set; }

        #endregion // Properties

        #region Constructor

        public UniversalLog(String name)
        {
            Name = name;
        }

        #endregion // Constructor

        #region Methods

        public void Error(String message)
        {
            String line = "Error: " + message;
            if (LogFactory.ConsoleTargetCreated)
            {
                Console.Error.WriteLine(line);
            }

            if (LogFile != null)
            {
                LogFile.WriteLine(line);
            }
        }

        #endregion // Methods
    }
}
