using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace CydeRel
{
    public static partial class AssistHelp
    {
        private static int _innerCfgIndex = 0;

        /// <summary>
        /// A new id for a listed option file, unique in this process and never 0.
        /// </summary>
        public static uint GetInnerCfgIndex()
        {
            return (uint)Interlocked.Increment(ref _innerCfgIndex);
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long ConvertDateTimeToLong(DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeMilliseconds();
        }

        public static string GetStringMD5(string value)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(value ?? ""))).ToLower();
        }
    }
}
