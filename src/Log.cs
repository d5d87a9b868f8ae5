/*
 * Static logging helpers: coloured console output switched by LogState, and timestamped lines
 * appended to a per-day text file under FilePath.
 */
namespace Norremex
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Text;

    internal class Log
    {
        private static Color[] LogMsgTypeColor = new Color[] { Color.Blue, Color.Green, Color.Black, Color.Orange, Color.Red };
        /// <summary>
        /// Indexed by the LogMsgType integer value, so the type must fall in 0..4 to match these
        /// five colours.
        /// </summary>
        private static ConsoleColor[] LogConsoleColor = new ConsoleColor[] { ConsoleColor.Blue, ConsoleColor.Green, ConsoleColor.White, ConsoleColor.DarkYellow, ConsoleColor.Red };
        public static bool LogState = true;

        public static string FilePath { get; set; }

        public static void ToConsole(LogMsgType msgtype, string msg)
        {
            ToConsole(msgtype, msg, true);
        }

        public static void ToConsole(LogMsgType msgtype, string msg, bool newLine)
        {
            if (LogState)
            {
                Console.ForegroundColor = LogConsoleColor[(int)msgtype];
                if (newLine)
                {
                    // The line break is written before the message, so each entry starts on a new
                    // line and the last one has no trailing break.
                    Console.Write("\r\n" + msg);
                }
                else
                {
                    Console.Write(msg);
                }
                Console.ResetColor();
            }
        }

        public static void ToScreen(LogMsgType msgtype, string msg)
        {
        }

        public static void Write(string format, params object[] arg)
        {
            Write(string.Format(format, arg));
        }

        public static void Write(string message)
        {
            if (string.IsNullOrEmpty(FilePath))
            {
                FilePath = Directory.GetCurrentDirectory();
            }
            // Files go to FilePath\yyyy\MM\yyyy-MM-dd.txt, one per day. FilePath defaults to the
            // current directory on first use and keeps that value afterwards.
            string path = FilePath + string.Format(@"\{0:yyyy}\{0:MM}\{0:yyyy-MM-dd}.txt", DateTime.Now);
            FileInfo info = new FileInfo(path);
            if (!info.Directory.Exists)
            {
                info.Directory.Create();
            }
            string line = string.Format("{0:yyyy/MM/dd HH:mm:ss} {1}", DateTime.Now, message) + Environment.NewLine;
            // Each line is appended as UTF-16 (Encoding.Unicode), and the year and month folders
            // are created first if missing.
            File.AppendAllText(path, line, Encoding.Unicode);
        }
    }
}
