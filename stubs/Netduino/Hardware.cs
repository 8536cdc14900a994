// Stand-in for the Netduino board's .NET Micro Framework: CPU pins, digital ports and the I2C bus.
using System;

namespace Microsoft.SPOT.Hardware
{
    public static class Cpu
    {
        /// <summary>
        /// The pins of the board, named as the Netduino names them.
        /// </summary>
        public enum Pin
        {
            D2, D3, D4, D5, D6, D7, D8, D9, D10, D11, D12, D13,
            A0, A1, A2, A4, A5,
            ONBOARD_LED, ONBOARD_SW1
        }
    }

    public class Port : IDisposable
    {
        public enum ResistorMode
        {
            Disabled,
            PullUp
        }

        protected readonly Cpu.Pin _pin;

        protected Port(Cpu.Pin pin)
        {
            _pin = pin;
        }

        public bool Read()
        {
            return Board.IsHigh(_pin);
        }

        public virtual void Dispose()
        {
        }
    }

    public class InputPort : Port
    {
        public InputPort(Cpu.Pin portId, bool glitchFilter, ResistorMode resistor)
            : base(portId)
        {
        }
    }

    /// <summary>
    /// Drives its pin and counts the times it went from low to high; disposing prints the count,
    /// so a run shows how many steps a motor made.
    /// </summary>
    public class OutputPort : Port
    {
        private bool _state;
        private int _rises;

        public OutputPort(Cpu.Pin portId, bool initialState)
            : base(portId)
        {
            _state = initialState;
            Board.SetLevel(portId, initialState ? 1 : 0);
        }

        public void Write(bool state)
        {
            if (state && !_state)
            {
                _rises++;
            }
            _state = state;
            Board.SetLevel(_pin, state ? 1 : 0);
        }

        public override void Dispose()
        {
            Console.WriteLine("OutputPort " + _pin + ": " + _rises + " pulses");
        }
    }

    /// <summary>
    /// The I2C bus of the simulated board has no device on it: every transaction transfers 0 bytes.
    /// </summary>
    public class I2CDevice : IDisposable
    {
        public class Configuration
        {
            public Configuration(ushort address, int clockRateKhz)
            {
            }
        }

        public class I2CTransaction
        {
            internal I2CTransaction()
            {
            }
        }

        public I2CDevice(Configuration config)
        {
        }

        public static I2CTransaction CreateWriteTransaction(byte[] buffer)
        {
            return new I2CTransaction();
        }

        public static I2CTransaction CreateReadTransaction(byte[] buffer)
        {
            return new I2CTransaction();
        }

        public int Execute(I2CTransaction[] xActions, int timeout)
        {
            return 0;
        }

        public void Dispose()
        {
        }
    }
}
