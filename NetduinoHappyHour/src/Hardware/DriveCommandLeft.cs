/*
 * Ties the shared stepper logic of DriveCommandSingle to the left motor, reading its clock and
 * direction pins from SystemConfig each time they are asked for. Both constructors hand their
 * values straight to the base class.
 */
using Microsoft.SPOT.Hardware;

namespace NetduinoHappyHour.Hardware
{
    /// <summary>
    /// Command for controlling a left Stepper Motor
    /// </summary>
    public class DriveCommandLeft : DriveCommandSingle
    {
        public override Cpu.Pin PortPinStepper
        {
            get { return NetduinoHappyHour.Hardware.SystemConfig.Instance().StepperClockLeft; }
        }

        public override Cpu.Pin PortPinDirection
        {
            get { return NetduinoHappyHour.Hardware.SystemConfig.Instance().StepperDirectionLeft; }
        }
        /// <summary>
        /// A negative Steps value runs backward by that many steps.
        /// </summary>
        public DriveCommandLeft(int Steps,  int StepDuration)
            : base(Steps, StepDuration)
        {
        }

        public DriveCommandLeft(int StepDurationToBeSet)
            : base(StepDurationToBeSet)
        {
        }
        
    }
}
