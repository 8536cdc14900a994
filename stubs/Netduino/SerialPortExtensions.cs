// Stand-in for the Netduino board's .NET Micro Framework: the members only the board's SerialPort has,
// passed to the real System.IO.Ports.SerialPort.
namespace System.IO.Ports
{
    public static class SerialPortExtensions
    {
        extension(SerialPort port)
        {
            public bool CanWrite => port.BaseStream.CanWrite;

            public void Flush()
            {
                port.BaseStream.Flush();
            }

            public void WriteByte(byte value)
            {
                port.BaseStream.WriteByte(value);
            }
        }
    }
}
