// Stand-in for the studio's RSG.Base library, written for this project.
using System;

namespace RSG.Base.Logging.Universal
{
    public interface IUniversalLog
    {
        void Error(String message);
    }
}
