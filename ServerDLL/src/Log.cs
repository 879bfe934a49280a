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
        /// <summary>
        /// Uses cont as a composite format string, so literal braces in it must be doubled when
        /// args are passed.
        /// </summary>
        public static void Print(string cont, params object[] arg)
        {
            string text = FormatText(cont);
            Console.WriteLine(text, arg);
        }

        public static void WriteLine(string cont)
        {
            cont = cont + Environment.NewLine;
            Write(cont);
        }
        /// <summary>
        /// Writes to a relative Log folder under the current working directory, the same one
        /// Listener creates.
        /// </summary>
        public static void Write(string cont)
        {
            string FILEPATH = "Log/";
            string text = FormatText(cont);

            WriteToFile(FILEPATH, text);
        }

        private static string FormatText(string cont, string method = "")
        {
            string dt = "[" + DateTime.Now.ToShortTimeString() + "] ";
            string text = dt + cont;
            return text;
        }

        /// <summary>
        /// One file per day, with slashes in the short date replaced, e.g. 3/14/2024 gives
        /// Log_3_14_2024.txt.
        /// </summary>
        private static void WriteToFile(string path, string content)
        {
            string FILENAME;
            string dt = DateTime.Now.ToShortDateString().Replace(@"/", "_");
            FILENAME = String.Format("Log_{0}.txt", dt);
            string PATH;
            PATH = String.Format("{0}{1}", path, FILENAME);

            try
            {
                // Write failures are swallowed, so logging never throws into socket callbacks.
                File.AppendAllText(PATH, content);
            }
            catch (Exception) { }
        }
    }
}
