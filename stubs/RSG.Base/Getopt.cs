// Stand-in for the studio's RSG.Base library, written for this project.
using System;
using System.Collections.Generic;

namespace RSG.Base.OS
{
    /// <summary>
    /// Reads "--name VALUE", "--name=VALUE" and "-c VALUE" against the options given. Arguments
    /// that match no option are passed over.
    /// </summary>
    public class Getopt
    {
        #region Fields

        private readonly Dictionary<String, String> m_values = new Dictionary<String, String>();

        #endregion // Fields

        #region Constructor

        public Getopt(String[] args, LongOption[] options)
        {
            for (int i = 0; i < args.Length; i++)
            {
                String name = args[i];
                String value = null;
                int equals = name.IndexOf('=');
                if (name.StartsWith("--") && equals > 0)
                {
                    value = name.Substring(equals + 1);
                    name = name.Substring(0, equals);
                }

                foreach (LongOption option in options)
                {
                    if (name == "--" + option.Name || name == "-" + option.ShortName)
                    {
                        if (value == null && i + 1 < args.Length)
                        {
                            value = args[++i];
                        }

                        m_values[option.Name] = value;
                        break;
                    }
                }
            }
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// The option's value, or null when it wasn't given.
        /// </summary>
        public Object this[String name]
        {
            get
            {
                String value;
                m_values.TryGetValue(name, out value);
                return value;
            }
        }

        #endregion // Properties
    }
}
