/*
 * Converts between strings and UTF-8 bytes, and GetString decodes only the first length bytes,
 * such as the filled part of a receive buffer.
 */
using System;
using System.Linq;
using System.Text;

namespace ServerDLL
{
    public static class Converter
    {
        public static byte[] GetBytes(string content)
        {
            return Encoding.UTF8.GetBytes(content); // for all characters
        }
        public static string GetString(byte[] buf, int length)
        {
            return Encoding.UTF8.GetString(buf, 0, length); // for all characters
        }
    }
}
