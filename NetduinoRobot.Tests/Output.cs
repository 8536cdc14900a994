using System;
using System.IO;
using System.Threading;

namespace NetduinoRobot.Tests
{
    /// <summary>
    /// Captures the console, where the board prints its motor steps and the display its lines.
    /// </summary>
    static class Output
    {
        private static readonly StringWriter Log = new StringWriter();
        private static readonly TextWriter Writer = TextWriter.Synchronized(Log);

        static Output()
        {
            Console.SetOut(Writer);
        }

        public static int Mark()
        {
            lock (Writer)
            {
                return Log.GetStringBuilder().Length;
            }
        }

        public static string Since(int mark)
        {
            lock (Writer)
            {
                return Log.ToString().Substring(mark);
            }
        }

        /// <summary>
        /// The output since the mark, once it holds the text or the time is up.
        /// </summary>
        public static string WaitFor(int mark, string text, int timeoutMs = 15000)
        {
            Wait(() => Since(mark).Contains(text), timeoutMs);
            return Since(mark);
        }

        public static bool Wait(Func<bool> condition, int timeoutMs = 15000)
        {
            for (int waited = 0; !condition(); waited += 20)
            {
                if (waited > timeoutMs)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
