using NetduinoHappyHour.Asynchronous;
using NetduinoRobot.Common;

namespace NetduinoHappyHour.Hardware
{
    /// <summary>
    /// Command for controlling a left and right Stepper Motor
    /// </summary>
    public class DriveCommandDualAsync : IDriveCommand
    {
        public int StepDuration
        {
            set
            {
                Left.StepDuration = value;
                Right.StepDuration = value;
            }
        }

        public int StepDurationLeft
        {
            set
            {
                Left.StepDuration = value;
            }
        }

        public int StepDurationRight
        {
            set
            {
                Right.StepDuration = value;
            }
        }

        public bool IsDirectionForwardLeft
        {
            set
            {
                Left.IsDirectionForward = value;
            }
        }

        public bool IsDirectionForwardRight
        {
            set
            {
                Right.IsDirectionForward = value;
            }
        }
 
        public bool IsValid
        {
            set
            {
                Left.IsValid = value;
                Right.IsValid = value;
            }
        }

        public bool IsPaused
        {
            set
            {
                Left.IsPaused = value;
                Right.IsPaused = value;
            }
        }

        public bool IsEndlessRunning
        {
            set
            {
                Left.IsEndlessRunning = value;
                Right.IsEndlessRunning = value;
            }
        }

        public DriveCommandLeft Left { get; set; }
		public DriveCommandRight Right { get; set; }

        /// <summary>
        /// sets the DualStepperAsync from the string
        /// </summary>
        /// <param name="StepDuration">string</param>
        public DriveCommandDualAsync(string StepDuration)
            : this(int.Parse(StepDuration))
        {
        }

        /// <summary>
        /// sets the DualStepperAsync from the int with Duration
        /// </summary>
        /// <param name="StepDuration">int</param>
       public DriveCommandDualAsync(int StepDuration)
        {
            Left = new DriveCommandLeft(StepDuration);
            Right = new DriveCommandRight(StepDuration);
        }

        /// <summary>
        /// sets the DualStepperAsync from the string with Duratzion 
        /// </summary>
        /// <param name="stepsL">string</param>
        /// <param name="stepsR">string</param>
        /// <param name="stepDuration">string</param>
        public DriveCommandDualAsync(string stepsL, string stepsR, string stepDuration)
            : this(int.Parse(stepsL), int.Parse(stepsR), int.Parse(stepDuration))
        {
        }

        /// <summary>
        /// sets the DualStepperAsync from the int with Duration 
        /// </summary>
        /// <param name="stepsL">int</param>
        /// <param name="stepsR">int</param>
        /// <param name="stepDuration">int</param>
        public DriveCommandDualAsync(int stepsL, int stepsR, int stepDuration)
        {
            Left = new DriveCommandLeft(stepsL, stepDuration);
            Right = new DriveCommandRight(stepsR, stepDuration);
        }

        // Stepper Modul Dual Async
        public void Execute()
        {
            // Each side runs on its own ExecuteAsync, so Execute returns before the motors finish.
            ExecuteAsync eLeft = new ExecuteAsync(this.Left);
            ExecuteAsync eRight = new ExecuteAsync(this.Right);
            eLeft.Execute();
            eRight.Execute();
        }
    }
}
