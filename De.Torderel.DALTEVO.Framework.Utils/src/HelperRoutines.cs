/*
 * Small helpers shared by the framework parts.
 */
using System;

namespace De.Torderel.DALTEVO.Framework.Utils
{
    public static class HelperRoutines
    {
        /// <summary>
        /// Throws an Exception with the message when the condition does not hold.
        /// </summary>
        public static void ThrowExOnUnmatchedCondition(bool condition, string message)
        {
            if (!condition)
                throw new Exception(message);
        }

        /// <summary>
        /// The value as int; null, DBNull and anything that is no whole number give 0.
        /// </summary>
        public static int GetIntValue(object value)
        {
            if (value == null || value == DBNull.Value)
                return 0;
            int result;
            return int.TryParse(value.ToString().Trim(), out result) ? result : 0;
        }

        /// <summary>
        /// The name with the prefix in front, unless it starts with it already.
        /// </summary>
        public static string EnsurePrefix(string prefix, string name)
        {
            return name.StartsWith(prefix) ? name : prefix + name;
        }
    }
}
