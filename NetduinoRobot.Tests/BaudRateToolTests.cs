/*
 * Runs the baud-rate tool's Program.Main on a background thread against a socat pair. The tool's
 * end is named COM1 in the working directory, and the test plays the module on the other end. The
 * test expects "AT", holds back its reply to check that the tool waits for it, then answers "OK"
 * and expects "AT+BAUD8". It then waits until none of the process's descriptors links to the
 * tool's terminal any more, which shows the tool closed its port.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using NetduinoApplication1;
using Xunit;

namespace NetduinoRobot.Tests
{
    public class BaudRateToolTests
    {
        [Fact]
        public void Main_sends_AT_and_after_the_answer_AT_BAUD8_then_closes_the_port()
        {
            using (SocatPair link = new SocatPair(Environment.CurrentDirectory, "COM1", "MODULE"))
            using (SerialPort module = new SerialPort(link.EndB, 9600))
            {
                // With a 10-second read timeout, a command that never comes fails the test instead
                // of blocking it.
                module.ReadTimeout = 10000;
                module.Open();
                Thread tool = new Thread(Program.Main);
                // Marked as background, so a tool that hangs does not keep the test process alive.
                tool.IsBackground = true;
                tool.Start();

                Assert.Equal("AT", Read(module, 2));
                Thread.Sleep(300);
                // Checks that the tool sends nothing more before the module answers "OK".
                Assert.Equal(0, module.BytesToRead);
                module.Write("OK");
                Assert.Equal("AT+BAUD8", Read(module, 8));
                module.Write("OK115200\r\n");

                // FileInfo.LinkTarget gives the terminal that the tool's end links to; any
                // descriptor linking to it means the port is still open.
                string toolEnd = new FileInfo(link.EndA).LinkTarget;
                Assert.True(Output.Wait(() => !Directory.GetFiles("/proc/self/fd").Any(fd => new FileInfo(fd).LinkTarget == toolEnd)),
                    "the tool keeps its port open");
            }
        }

        private static string Read(SerialPort port, int length)
        {
            byte[] buffer = new byte[length];
            for (int read = 0; read < length; )
            {
                // Read may return fewer bytes than asked for, so the loop keeps reading until
                // exactly length bytes have arrived.
                read += port.Read(buffer, read, length - read);
            }
            return Encoding.ASCII.GetString(buffer);
        }
    }
}
