using Microsoft.SPOT.Hardware;
using SecretLabs.NETMF.Hardware;
using SecretLabs.NETMF.Hardware.Netduino;

namespace NetduinoHappyHour.Hardware
{
    /// <summary>
    /// Shows the battery voltage on the display. Calibrating, the raw reading is shown beside it.
    /// </summary>
    public class CheckBattery : IExecutable
    {
        private const Cpu.Pin BATTERY_PIN = Pins.GPIO_PIN_A2;
        // The battery is read through a divider halving its voltage; the 10-bit reading spans 3.3 V.
        private const double VOLTS_PER_STEP = 2 * 3.3d / 1023;

        private bool _calibrate;

        public CheckBattery() : this(false)
        {
        }

        public CheckBattery(bool Calibrate)
        {
            _calibrate = Calibrate;
        }

        public void Execute()
        {
            AnalogInput input = new AnalogInput(BATTERY_PIN);
            int reading = input.Read();
            input.Dispose();

            string volts = (reading * VOLTS_PER_STEP).ToString("F2") + " V";
            if (_calibrate)
            {
                volts += " " + reading;
            }
            new DisplayMessage("Battery", volts).Execute();
        }
    }
}
