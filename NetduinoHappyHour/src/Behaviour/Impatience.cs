/*
 * Plays a fixed sequence of six drive commands: small turns each way, one WheelRotation forward
 * and back, then a turn each way again. Each command is cancelled by its opposite, so the net step
 * count per wheel is zero.
 */
using Microsoft.SPOT.Hardware;
using SecretLabs.NETMF.Hardware.Netduino;
using NetduinoHappyHour.Hardware;

namespace NetduinoHappyHour.Behaviour
{
    public class Impatience : BaseBehaviour, IExecutable
    {
        public void Execute()
        {
            int Scale = SystemConfig.Instance().WheelRotation;
            // Integer division; for example, a Rotate90 of 200 gives 66 steps per turn.
            int RotationBasic = SystemConfig.Instance().Rotate90/3;
            int Delay = SystemConfig.Instance().DelayStepper;
            /* check out reaction type ... */
            gw.ExecuteDriveCommand(new DriveCommand(-RotationBasic, RotationBasic, Delay));

            /* really reacting  ... */
            gw.ExecuteDriveCommand(new DriveCommand(RotationBasic, -RotationBasic, Delay));
            gw.ExecuteDriveCommand(new DriveCommand(Scale, Scale, Delay));
            gw.ExecuteDriveCommand(new DriveCommand(-Scale, -Scale, Delay));
            gw.ExecuteDriveCommand(new DriveCommand(-RotationBasic, RotationBasic, Delay));
            gw.ExecuteDriveCommand(new DriveCommand(RotationBasic, -RotationBasic, Delay));
        }
    }
}
