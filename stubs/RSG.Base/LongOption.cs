// Stand-in for the studio's RSG.Base library, written for this project.
using System;

namespace RSG.Base.OS
{
    /// <summary>
    /// An option that Getopt reads as "--name" or "-c".
    /// </summary>
    public class LongOption
    {
        /// <summary>
        /// Required, the only kind here, takes the next argument as its value.
        /// </summary>
        public enum ArgType
        {
            Required
        }

        #region Properties

        public String Name { get; private set; }

        public char ShortName { get; private set; }

        #endregion // Properties

        #region Constructor

        public LongOption(String name, ArgType argType, char shortName)
        {
            Name = name;
            ShortName = shortName;
        }

        #endregion // Constructor
    }
}
