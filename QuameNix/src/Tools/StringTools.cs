using System.Security.Cryptography;
using System.Text;

namespace QuameNix.Tools
{
    public static class StringTools
    {
        /// <summary>
        /// The MD5 of the string's UTF-8 bytes as 32 upper-case hex digits.
        /// </summary>
        public static string GetStringMD5(ref string value)
        {
            return System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(value ?? "")));
        }
    }
}
