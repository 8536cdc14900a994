/*
 * A single gateway, created on the first call to Instance, that passes drive commands to
 * DriveCommand.Execute, waits for the onboard switch or another input pin, and blinks the onboard
 * LED. Each method opens the ports it uses. WaitForPinOrButton and BlinkShort release their ports
 * before returning, and BlinkInfinite never returns.
 */
using System.Threading;
using SecretLabs.NETMF.Hardware.Netduino;
using Microsoft.SPOT.Hardware;
using Microsoft.SPOT;

namespace NetduinoHappyHour.Hardware
{
    public class NetduinoGateway : IRobotGateway
    {
        private static NetduinoGateway _instance = null;

        private NetduinoGateway()
        {

        }

        public static NetduinoGateway Instance()
        {
            if (_instance == null)
            {
                _instance = new NetduinoGateway();
            }
            return _instance;
        }

        public void ExecuteDriveCommand(DriveCommand dCommand)
        {
            dCommand.Execute();
        }

        public void WaitForOnboardButton()
        {
            WaitForPinOrButton(Pins.ONBOARD_SW1);
        }

        /// <summary>
        /// Opens the onboard switch and, if it differs, waitPin, both with pull-ups, so each reads
        /// high until pulled to ground. Polls without sleeping until either reads low, then
        /// releases both ports.
        /// </summary>
        public void WaitForPinOrButton(Microsoft.SPOT.Hardware.Cpu.Pin waitPin)
        {
            InputPort bt1 = null;
            InputPort bt2 = null;

            bool endWaiting1 = false;
            bool endWaiting2 = false;

            bt1 = new InputPort(Pins.ONBOARD_SW1, false, Port.ResistorMode.PullUp);
            if (waitPin != Pins.ONBOARD_SW1)
            {
                try
                {
                    bt2 = new InputPort(waitPin, false, Port.ResistorMode.PullUp);
                }
                catch
                {
                    // Releases the first port before rethrowing, so the onboard switch is not left
                    // reserved when waitPin cannot be opened.
                    bt1.Dispose();
                    throw;
                }
            }

            while (true)
            {
                endWaiting1 = !bt1.Read();
                if (waitPin != Pins.ONBOARD_SW1)
                {
                    endWaiting2 = !bt2.Read();

                }
                if (endWaiting1 || endWaiting2)
                {
                    bt1.Dispose();
                    if (waitPin != Pins.ONBOARD_SW1)
                    {
                        bt2.Dispose();

                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Toggles the LED every 250 ms and never returns.
        /// </summary>
        public void BlinkInfinite()
        {
            OutputPort led = new OutputPort(Pins.ONBOARD_LED, false);
            while (true)
            {
                Thread.Sleep(250);
                led.Write(!led.Read());
            }
        }

        /// <summary>
        /// Ten toggles, 250 ms apart, about 2.5 s in all. An even count leaves the LED off, as it
        /// started, and the port is released for the next user.
        /// </summary>
        public void BlinkShort()
        {
            OutputPort led = new OutputPort(Pins.ONBOARD_LED, false);
            int i = 0;
            while (10 > i++)
            {
                Thread.Sleep(250);
                led.Write(!led.Read());
            }
            led.Dispose();
        }


    }
}
