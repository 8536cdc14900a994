/*
 * Declares the robot operations callers rely on: executing drive commands, waiting on a button or
 * pin, and blinking.
 */
using NetduinoHappyHour.Hardware;




namespace NetduinoHappyHour.Hardware
{
    public interface IRobotGateway
    {
        void ExecuteDriveCommand(DriveCommand dCommand);
        void WaitForOnboardButton();
        void WaitForPinOrButton(Microsoft.SPOT.Hardware.Cpu.Pin waitPin);

        void BlinkInfinite();
        void BlinkShort();
    }
}
