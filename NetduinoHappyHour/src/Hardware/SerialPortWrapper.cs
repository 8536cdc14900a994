/*
 * Puts a System.IO.Ports.SerialPort behind the ISerialPortWrapper interface, passing each call
 * straight through. The port is created closed with the given name and baud rate, and it must be
 * opened before reading or writing.
 */
using System.IO.Ports;
using System.Text;
using NetduinoRobot.Common;

namespace NetduinoHappyHour.Hardware
{
    public class SerialPortWrapper : ISerialPortWrapper
    {
        private SerialPort _serialPort = null;

        public SerialPortWrapper(string portName, int portSpeed)
        {
            _serialPort = new SerialPort(portName, portSpeed);
        }

        public bool IsOpen()
        {
            return _serialPort.IsOpen;
        }

        public void Open()
        {
            _serialPort.Open();
        }

        public void Close()
        {
            _serialPort.Close();
        }

        public int BytesToRead()
        {
            return _serialPort.BytesToRead;
        }

        public int Read(byte[] cmdBuffer, int cmdBufferOffset, int readLength)
        {
            return _serialPort.Read(cmdBuffer, cmdBufferOffset, readLength);
        }

        public void Write(string s)
        {
            // Text goes out as UTF-8, so a non-ASCII character takes more than one byte.
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            _serialPort.Write(bytes, 0, bytes.Length);
        }
    }
}
