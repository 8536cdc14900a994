/*
 * Ties the shared stepper logic of DriveCommandSingle to the right motor, reading its clock and
 * direction pins from SystemConfig on each access. Both constructors pass their arguments
 * unchanged to the base class.
 */
using Microsoft.SPOT.Hardware;

namespace NetduinoHappyHour.Hardware
{
    /// <summary>
    /// Command for controlling a right Stepper Motor
    /// </summary>
    public class DriveCommandRight : DriveCommandSingle
    {
        public override Cpu.Pin PortPinStepper
        {
            get { return NetduinoHappyHour.Hardware.SystemConfig.Instance().StepperClockRight; }
        }

        public override Cpu.Pin PortPinDirection
        {
            get { return NetduinoHappyHour.Hardware.SystemConfig.Instance().StepperDirectionRight; }
        }

        /// <summary>
        /// The sign of Steps sets the direction, and its absolute value sets the step count.
        /// </summary>
        public DriveCommandRight(int Steps,  int StepDuration)
            : base(Steps, StepDuration)
        {
        }

        public DriveCommandRight(int StepDurationToBeSet)
            : base(StepDurationToBeSet)
        {
        }
        
    }
}
