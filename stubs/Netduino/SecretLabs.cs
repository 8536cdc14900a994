// Stand-in for the Netduino board's .NET Micro Framework: the board's analog inputs, PWM and pin names.
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;

namespace SecretLabs.NETMF.Hardware
{
    /// <summary>
    /// Reads the pin's analog level, 0 to 1023.
    /// </summary>
    public class AnalogInput
    {
        private readonly Cpu.Pin _pin;

        public AnalogInput(Cpu.Pin pin)
        {
            _pin = pin;
        }

        public int Read()
        {
            return Board.AnalogLevel(_pin);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Keeps the last pulse set on its pin.
    /// </summary>
    public class PWM
    {
        private readonly Cpu.Pin _pin;
        private uint _period;
        private uint _duration;

        public PWM(Cpu.Pin pin)
        {
            _pin = pin;
        }

        /// <summary>
        /// Unlike the board's PWM, which drives its pin with this period and high time, this stub
        /// only stores the two values; the pin's level in Board does not change.
        /// </summary>
        public void SetPulse(uint period, uint duration)
        {
            _period = period;
            _duration = duration;
        }

        public void Dispose()
        {
        }
    }
}

namespace SecretLabs.NETMF.Hardware.Netduino
{
    public static class Pins
    {
        public const Cpu.Pin GPIO_PIN_D2 = Cpu.Pin.D2;
        public const Cpu.Pin GPIO_PIN_D3 = Cpu.Pin.D3;
        public const Cpu.Pin GPIO_PIN_D4 = Cpu.Pin.D4;
        public const Cpu.Pin GPIO_PIN_D5 = Cpu.Pin.D5;
        public const Cpu.Pin GPIO_PIN_D6 = Cpu.Pin.D6;
        public const Cpu.Pin GPIO_PIN_D7 = Cpu.Pin.D7;
        public const Cpu.Pin GPIO_PIN_D8 = Cpu.Pin.D8;
        public const Cpu.Pin GPIO_PIN_D9 = Cpu.Pin.D9;
        public const Cpu.Pin GPIO_PIN_D10 = Cpu.Pin.D10;
        public const Cpu.Pin GPIO_PIN_D11 = Cpu.Pin.D11;
        public const Cpu.Pin GPIO_PIN_D12 = Cpu.Pin.D12;
        public const Cpu.Pin GPIO_PIN_D13 = Cpu.Pin.D13;
        public const Cpu.Pin GPIO_PIN_A0 = Cpu.Pin.A0;
        public const Cpu.Pin GPIO_PIN_A1 = Cpu.Pin.A1;
        public const Cpu.Pin GPIO_PIN_A2 = Cpu.Pin.A2;
        public const Cpu.Pin GPIO_PIN_A4 = Cpu.Pin.A4;
        public const Cpu.Pin GPIO_PIN_A5 = Cpu.Pin.A5;
        public const Cpu.Pin ONBOARD_LED = Cpu.Pin.ONBOARD_LED;
        public const Cpu.Pin ONBOARD_SW1 = Cpu.Pin.ONBOARD_SW1;
    }
}
