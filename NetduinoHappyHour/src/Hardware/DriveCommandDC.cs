/*
 * Drives two DC motors by PWM, with the duty cycles given as percentages. When the configuration
 * asks for it, a one-time setup byte is first shifted into a motor shield over four digital pins.
 * Each constructor runs the default one first, which does the shield setup and zeroes both duties
 * with the longest timeout; the other constructors then overwrite those values. Execute opens both
 * PWM pins and reapplies the duties once per second for _timeout rounds. It then stops both motors
 * and releases the pins. GetConstructors returns the constructor signatures as text.
 */
using System.Threading;
using Microsoft.SPOT.Hardware;
using NetduinoHappyHour.Util;
using SecretLabs.NETMF.Hardware;
using SecretLabs.NETMF.Hardware.Netduino;

namespace NetduinoHappyHour.Hardware
{
    public class DriveCommandDC : IConstructors, IDriveCommand
    {
        public uint PwmDutyCycleL { get; private set; }
        public uint PwmDutyCycleR { get; private set; }
        /// <summary>
        /// The number of one-second rounds Execute runs; uint.MaxValue unless the three-argument
        /// constructor sets it.
        /// </summary>
        private uint _timeout;

        public DriveCommandDC()
        {
            if (SystemConfig.Instance().UseAdaFruitForDcMotorDriving)
            {
                InitAdaFruitShield();
            }

            PwmDutyCycleL = 0;
            PwmDutyCycleR = 0;
            _timeout = uint.MaxValue;
        }

        public DriveCommandDC(uint PwmL, uint PwmR)
            : this()
        {
            // The default constructor has already run, including any shield setup.
            PwmDutyCycleL = PwmL;
            PwmDutyCycleR = PwmR;
        }

        public DriveCommandDC(uint PwmL, uint PwmR, uint Timeout)
            : this()
        {
            PwmDutyCycleL = PwmL;
            PwmDutyCycleR = PwmR;
            _timeout = Timeout;
        }

        public string[] GetConstructors()
        {
            return new string[] {"()",
                "(uint PwmL, uint PwmR)",
                "(uint PwmL, uint PwmR, uint Timeout)"};
        }

        public void Execute()
        {
            PWM Left = new PWM(SystemConfig.Instance().DCMotorPwmLeft);
            PWM Right = new PWM(SystemConfig.Instance().DCMotorPwmRight);

            // With a period of 10000, period / 100 is 100 per percent, so a duty of 50 gives a
            // pulse of 5000 (half on), and a duty of 100 gives a pulse equal to the period.
            uint period = 10000;

            // Each round sleeps 1000 ms, so _timeout counts seconds; a Timeout of 0 skips the loop
            // and only the stop pulses are sent.
            for (uint counter = 0; counter < _timeout; counter++)
            {
                Left.SetPulse(period, (period / 100) * PwmDutyCycleL);
                Right.SetPulse(period, (period / 100) * PwmDutyCycleR);
                Thread.Sleep(1000);
            }
            // A pulse of 0 stops both motors before their PWM pins are released.
            Left.SetPulse(period, 0);
            Right.SetPulse(period, 0);
            Left.Dispose();
            Right.Dispose();
        }


        /// <summary>
        /// Runs at most once per program: the first call registers D7, and every later call returns
        /// at once.
        /// </summary>
        private void InitAdaFruitShield()
        {
            ShiftByteToAdaFruitShield(0x21);
        }

        /// <summary>
        /// Shifts an Byte to the AdaFruitShield
        /// </summary>
        /// <param name="Val">the byte that sould be shifted to the shield</param>
        private void ShiftByteToAdaFruitShield(int Val)
        {
            // If D7 is in the pin table, the shield counts as set up, whether by an earlier
            // DriveCommandDC or by any other owner of D7 such as a parallel DisplayMessage, and
            // nothing is sent.
            if (SystemConfig.Instance().IsPinRegistered(Pins.GPIO_PIN_D7))
            {
                return;
            }
            int databit = 0;
            OutputPort DigitalPort8 = new OutputPort(Pins.GPIO_PIN_D8, false);
            OutputPort DigitalPort4 = new OutputPort(Pins.GPIO_PIN_D4, false);
            OutputPort DigitalPort12 = new OutputPort(Pins.GPIO_PIN_D12, false);
            OutputPort DigitalPort7 = new OutputPort(Pins.GPIO_PIN_D7, false);
            // Registering D7 keeps other classes from claiming it and makes later calls return
            // early.
            SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_D7, GetType().Name);


            // All lines start low before the shifting begins.
            DigitalPort7.Write(false);

            DigitalPort8.Write(false);
            DigitalPort4.Write(false);
            DigitalPort12.Write(false);

            for (int i = 0; i < 8; i++)
            {
                // Masking with 0x80 takes the top bit, and the shift left below brings the next
                // bit up each round, so the bits leave highest first; for example, 0x80 puts a 1
                // on D8 in the first round and 0 in the seven rounds after.
                databit = Val & 0x80;

                if (databit != 0)
                {
                    DigitalPort8.Write(true);
                }
                else
                {
                    DigitalPort8.Write(false);
                }

                // A rising and then falling edge on D4 clocks in the bit that is on D8.
                DigitalPort4.Write(true);
                DigitalPort4.Write(false);

                DigitalPort8.Write(false);

                Val <<= 1;
            }

            // place data on output
            DigitalPort12.Write(true);
            DigitalPort12.Write(false);

            DigitalPort12.Dispose();
            DigitalPort8.Dispose();
            DigitalPort4.Dispose();
        }

    }
}
