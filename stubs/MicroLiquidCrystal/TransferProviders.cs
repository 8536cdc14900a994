// Stand-in for the MicroLiquidCrystal display library: the display's parallel (GPIO) and I2C connections.
using Microsoft.SPOT.Hardware;

namespace MicroLiquidCrystal
{
    /// <summary>
    /// Sends each byte as two 4-bit halves on D4 to D7, with RS telling data from command and a
    /// pulse on Enable taking each half.
    /// </summary>
    public class GpioLcdTransferProvider : ILcdTransferProvider
    {
        private readonly OutputPort _rs;
        private readonly OutputPort _enable;
        private readonly OutputPort[] _data;

        public GpioLcdTransferProvider(Cpu.Pin rs, Cpu.Pin enable, Cpu.Pin d4, Cpu.Pin d5, Cpu.Pin d6, Cpu.Pin d7)
        {
            _rs = new OutputPort(rs, false);
            _enable = new OutputPort(enable, false);
            _data = new OutputPort[] { new OutputPort(d4, false), new OutputPort(d5, false),
                new OutputPort(d6, false), new OutputPort(d7, false) };
        }

        public bool FourBitMode
        {
            get { return true; }
        }

        public void Send(byte data, bool mode, bool backlight)
        {
            _rs.Write(mode);
            SendHalf(data >> 4);
            SendHalf(data);
        }

        private void SendHalf(int half)
        {
            for (int i = 0; i < _data.Length; i++)
            {
                _data[i].Write(((half >> i) & 1) == 1);
            }
            _enable.Write(true);
            _enable.Write(false);
        }
    }

    /// <summary>
    /// Sends each byte as two 4-bit halves to an I/O expander on the I2C bus, which drives the
    /// display's data lines, RS, Enable and backlight.
    /// </summary>
    public class I2CLcdTransferProvider : ILcdTransferProvider
    {
        private const ushort ADDRESS = 0x27;
        private const int CLOCK_RATE_KHZ = 100;
        private const int TIMEOUT_MS = 100;
        private const byte RS = 0x01;
        private const byte ENABLE = 0x04;
        private const byte BACKLIGHT = 0x08;

        private readonly I2CDevice _device = new I2CDevice(new I2CDevice.Configuration(ADDRESS, CLOCK_RATE_KHZ));

        public bool FourBitMode
        {
            get { return true; }
        }

        public void Send(byte data, bool mode, bool backlight)
        {
            byte lines = (byte)((mode ? RS : 0) | (backlight ? BACKLIGHT : 0));
            byte high = (byte)((data & 0xF0) | lines);
            byte low = (byte)(((data << 4) & 0xF0) | lines);
            byte[] buffer = { (byte)(high | ENABLE), high, (byte)(low | ENABLE), low };
            _device.Execute(new I2CDevice.I2CTransaction[] { I2CDevice.CreateWriteTransaction(buffer) }, TIMEOUT_MS);
        }
    }
}
