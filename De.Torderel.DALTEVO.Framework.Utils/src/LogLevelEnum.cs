/*
 * Log levels, ordered by weight.
 */
namespace De.Torderel.DALTEVO.Framework.Utils
{
    public enum LogLevelEnum
    {
        NoLog = 0,
        Trace = 1,
        Debug = 2,
        Info = 3,
        High = 4,
        Warn = 5,
        Error = 6
    }
}
