/*
 * Runs socat to join two raw pseudo-terminals with echo off, each reached through a link at the
 * given folder and name, so bytes written to one end can be read at the other. Dispose kills
 * socat, waits for it to exit and deletes both links.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace NetduinoRobot.Tests
{
    /// <summary>
    /// A serial link: two linked pseudo-terminals made by socat, reached through links in a folder.
    /// </summary>
    public sealed class SocatPair : IDisposable
    {
        private readonly Process _socat;

        public string EndA { get; private set; }
        public string EndB { get; private set; }

        public SocatPair(string folder, string nameA, string nameB)
        {
            EndA = Path.Combine(folder, nameA);
            EndB = Path.Combine(folder, nameB);
            DeleteLinks();
            ProcessStartInfo start = new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + EndA + " pty,raw,echo=0,link=" + EndB);
            start.UseShellExecute = false;
            _socat = Process.Start(start);
            // Polls every 25 ms, at most 200 times (about 5 s); if the links never appear, the
            // constructor returns anyway.
            for (int i = 0; i < 200 && !(File.Exists(EndA) && File.Exists(EndB)); i++)
            {
                Thread.Sleep(25);
            }
        }

        private void DeleteLinks()
        {
            File.Delete(EndA);
            File.Delete(EndB);
        }

        public void Dispose()
        {
            _socat.Kill();
            _socat.WaitForExit();
            DeleteLinks();
        }
    }
}
