/*
 * Opens COM1 at 9600 baud, sends "AT" and reads two bytes, then sends "AT+BAUD8" and reads one
 * text line with ReadLine before closing the port and idling forever.
 */
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace NetduinoApplication1
{
    public class Program
    {
        public static void Main()
        {
            SerialPort port = new SerialPort("COM1", 9600);
            port.Open();
            bool canWrite = port.CanWrite;
            string reply = "";

            byte[] messageBytes = Encoding.UTF8.GetBytes("AT");
            port.Write(messageBytes, 0, messageBytes.Length);
            port.Flush();
            byte[] checkok = new byte[2];
            port.Read(checkok,0,2);
            reply += (char)checkok[0];

            messageBytes = Encoding.UTF8.GetBytes("AT+BAUD8");
            port.Write(messageBytes, 0, messageBytes.Length);
            port.Flush();
            reply=ReadLine(port);

            port.Close();

            // Keeps Main from returning once the port is closed.
            while (true)
            {
                Thread.Sleep(10000);
            }
        }

        private static string ReadLine(SerialPort port)
        {
            string ret = "";
            byte[] cache = new byte[1];

            port.Read(cache, 0, 1); 
            // 10 and 13 are LF and CR; either one ends the line and is left out of the result.
            while (cache[0] != 10 && cache[0] != 13)
            {
                ret += (char)cache[0];
                port.Read(cache, 0, 1);
            }
            // With CR LF endings the LF reads as an empty line, so recursion skips it and returns
            // the next nonempty line.
            if (ret.Length == 0)
            {
                ret = ReadLine(port);
            }
            return ret;
        }
    }
}
