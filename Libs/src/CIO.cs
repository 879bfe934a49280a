/*
 * Console helpers for the server: reading input, setting the window title, and writing lines
 * tagged with a coloured level prefix. Write locks Console.Out so that one caller's prefix, colour
 * change and line are not mixed with another thread's output. The char and byte overloads turn
 * their data into a string through Tool.ToString and then reuse the object overload.
 */
using System;

namespace Libs
{
    public class CIO
    {
        public static void Pause()
        {
            Console.Read();
        }

        public static int Read()
        {
            // Typed input shows in dark gray, the same colour Write leaves the console in.
            Console.ForegroundColor = ConsoleColor.DarkGray;
            return Console.Read();
        }

        public static string ReadLine()
        {
            Console.ForegroundColor = ConsoleColor.DarkGray;
            return Console.ReadLine();
        }

        public static void SetTitle(object data, params object[] args)
        {
            Console.Title = string.Format(data.ToString(), args);
        }

        public static void Write(CType level, object data, params object[] args)
        {
            lock(Console.Out)
            {
                // Moving to column zero makes the prefix and line overwrite any partial text
                // already on the current line, such as typed input.
                Console.CursorLeft = 0;
                switch (level)
                {
                    // CType.None, and any level not listed, prints no prefix and changes no colour
                    // before the dark gray is set.
                    case CType.None:
                        break;
                    case CType.Info:
                        Console.ForegroundColor = ConsoleColor.Gray;
                        Console.Write("Info > ");
                        break;
                    case CType.Warning:
                        Console.ForegroundColor = ConsoleColor.Yellow;
                        Console.Write("Warning > ");
                        break;
                    case CType.Error:
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.Write("Error > ");
                        break;
                    case CType.System:
                        Console.ForegroundColor = ConsoleColor.Cyan;
                        Console.Write("System > ");
                        break;
                    case CType.Debug:
                        Console.ForegroundColor = ConsoleColor.Magenta;
                        Console.Write("Debug > ");
                        break;
                }
                Console.ForegroundColor = ConsoleColor.DarkGray;
                // data always goes through format parsing, so literal braces in it must be doubled
                // even when no args are given.
                Console.WriteLine(data.ToString(), args);
            }
        }

        public static void Write(CType level, char[] data, params object[] args)
        {
            Write(level, Tool.ToString(data), args);
        }

        public static void WriteBytes(CType level, byte[] data)
        {
            // The text built from the bytes also goes through Write's format parsing.
            Write(level, Tool.ToString(data));
        }
    }
}
