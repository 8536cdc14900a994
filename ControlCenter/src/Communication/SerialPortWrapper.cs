/*
 * Adapts a System.IO.Ports.SerialPort to the ISerialPortWrapper interface, passing the open,
 * close, pending-byte and read calls straight through, while writes take a string and send its
 * UTF-8 bytes.
 */
using NetduinoRobot.Common;
using System;

namespace ControlCenter.Communication
{
    public class SerialPortWrapper : ISerialPortWrapper
    {
        System.IO.Ports.SerialPort _serialPort = null;

        public SerialPortWrapper(string portName, int portSpeed)
        {
            // The port is only created here, and Open must be called before reading or writing.
            this._serialPort = new System.IO.Ports.SerialPort(portName, portSpeed);
        }

        public bool IsOpen() { return _serialPort.IsOpen; }
        public void Open() { _serialPort.Open(); }
        public void Close() { _serialPort.Close(); }
        public int BytesToRead() { return _serialPort.BytesToRead; }
        public int Read(byte[] cmdBuffer, int cmdBufferOffset, int readLength) { return _serialPort.Read(cmdBuffer, cmdBufferOffset, readLength); }
        public void Write(String s)
        {
            // In UTF-8, non-ASCII characters take several bytes, so the byte array's length is
            // written, not the string's.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
            _serialPort.Write(bytes, 0, bytes.Length);
        }
    }
}
