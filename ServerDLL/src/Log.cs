/*
 * Writes timestamped log lines. Print and PrintLine go to the console with composite-format
 * arguments, while Write and WriteLine append to one text file per day under Log/, relative to the
 * working directory. Errors while writing the file are swallowed, so logging never throws but
 * loses lines if the folder is missing.
 */
using System;
using System.IO;

using ServerDLL.Utilities;

namespace ServerDLL
{
    public class Log
    {
        public static void PrintLine(string cont, params object[] arg)
        {
            cont = cont + Environment.NewLine;
            Print(cont, arg);
        }
        public static void Print(string cont, params object[] arg)
        {
            // Console.WriteLine adds its own line break, so PrintLine ends with an empty line, and
            // any braces in the text are read as format placeholders.
            Console.WriteLine(FormatText(cont), arg);
        }

        public static void WriteLine(string cont)
        {
            cont = cont + Environment.NewLine;
            Write(cont);
        }
        public static void Write(string cont)
        {
            WriteToFile("Log/", FormatText(cont));
        }

        private static string FormatText(string cont)
        {
            return "[" + DateTime.Now.ToShortTimeString() + "] " + cont;
        }

        private static void WriteToFile(string path, string content)
        {
            // The short date follows the current culture, and slashes are replaced because they
            // would be read as folder separators in the file name.
            string dt = DateTime.Now.ToShortDateString().Replace(@"/", "_");
            string fileName = String.Format("Log_{0}.txt", dt);

            try
            {
                File.AppendAllText(path + fileName, content);
            }
            catch (Exception) { }
        }
    }
}
