/*
 * Log levels, ordered by weight. The parts of the framework spell the same level in several ways;
 * every spelling names the same value.
 */
namespace De.Torderel.DALTEVO.Framework.Utils
{
    public enum LogLevelEnum
    {
        NoLog = 0,
        Trace = 1,
        Debug = 2, DEBUG = Debug, debug = Debug, LOG__DEBUG = Debug,
        Info = 3, INFO = Info, Information = Info, Normal = Info,
        High = 4,
        Warn = 5, Warning = Warn,
        Error = 6, ERROR = Error, error = Error, LL_ERROR = Error, LOG__ERROR = Error
    }
}
