/*
 * Drives the shared stepper sleep line on D9, high when awake and low when asleep. IsSleepMode is
 * static, so every instance and DriveCommandSingle share one state. The constructor sets that
 * state, and Execute writes it to the line, opening and registering the port on first use only.
 */
using Microsoft.SPOT.Hardware;
using NetduinoHappyHour.Util;
using NetduinoRobot.Common;

using SecretLabs.NETMF.Hardware.Netduino;

namespace NetduinoHappyHour.Hardware
{
    public class StepperSleep : IExecutable
    {
        private static OutputPort _sleepPort = null;

        public static bool IsSleepMode { get; set; }

        public StepperSleep(string Sleep)
            : this(BooleanHelper.Parse(Sleep))
        {
        }

        public StepperSleep(bool Sleep)
        {
            IsSleepMode = Sleep;
        }

        public void Execute()
        {
            bool wake = !IsSleepMode;
            if (_sleepPort == null)
            {
                SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_D9, GetType().Name);
                _sleepPort = new OutputPort(Pins.GPIO_PIN_D9, wake);
            }
            _sleepPort.Write(wake);
        }

    } // public class StepperSleep
}
