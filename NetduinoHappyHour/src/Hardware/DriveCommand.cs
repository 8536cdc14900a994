/*
 * Describes a two-stepper move as a step count and a direction per wheel plus a step duration, and
 * Execute performs it by pulsing the clock pins named in SystemConfig. GetStepToExecute spreads
 * the smaller count's steps over the larger count's steps so that both wheels finish together.
 * NextStepAllowed ends the move when the wheel with the larger count is done, and Reset lets the
 * same command run again. Clearing IsValid from outside stops a running move after its current
 * step, and SelfRepeating makes the move restart instead of ending.
 */
using System.Threading;
using Microsoft.SPOT.Hardware;
using SecretLabs.NETMF.Hardware.Netduino;
using System;
using NetduinoHappyHour.Hardware;

namespace NetduinoHappyHour.Hardware
{
    public class DriveCommand : IDriveCommand , IExecutable , IConstructors
    {
        /// <summary>
        /// Which clock pins get a pulse on this step.
        /// </summary>
        public enum NextStep
        {
            Left,
            Right,
            Both
        }

        // synchronisarion ...
        private object _lock =  new Object();

        public int StepDuration { get; private set; }
        public int StepsToRunL { get; private set; }
        public int StepsToRunR { get; private set; }
        public int StepsAlreadyRanL { get; private set; }
        public int StepsAlreadyRanR { get; private set; }
        public bool DirectionForwardL { get; private set; }
        public bool DirectionForwardR { get; private set; }
        /// <summary>
        /// Checked before every step, so setting it to false ends Execute after the current pulse;
        /// Reset sets it back to true.
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// When true, Execute resets the counters as soon as the last step is picked, so the move
        /// repeats until IsValid is cleared.
        /// </summary>
        public bool SelfRepeating { get; set; }

        /// <summary>
        /// Matches the all-string constructor lookup in ObjectFactory; int.Parse throws on text
        /// that is not a number.
        /// </summary>
        public DriveCommand(string stepsL, string stepsR, string stepDuration):
              this(int.Parse(stepsL), int.Parse(stepsR), int.Parse(stepDuration))
        {
          
        }

        /// <summary>
        /// Leaves every count at zero and IsValid false, so Execute opens and releases the pins
        /// without stepping.
        /// </summary>
        public DriveCommand()
        {
        }

        public DriveCommand(int stepsL, int stepsR, int stepDuration)
        {
            StepsAlreadyRanL = 0;
            StepsAlreadyRanR = 0;
            IsValid = true;
            SelfRepeating = false;
            // The sign gives the direction and the magnitude gives the count. For (-50, 100, 0):
            // left goes backward 50 steps, right goes forward 100, and StepDuration comes from
            // DelayStepper. Zero counts as forward.
            DirectionForwardL = (stepsL >= 0);
            DirectionForwardR = (stepsR >= 0);
            StepsToRunL = Math.Abs(stepsL);
            StepsToRunR = Math.Abs(stepsR);
            if (stepDuration == 0)
            {
                StepDuration = SystemConfig.Instance().DelayStepper;
            }
            else
            {
                StepDuration = Math.Abs(stepDuration);
            }
        }

        public string[] GetConstructors()
        {            
            return new string[] { "()", "(int stepsL, int stepsR, int stepDuration)" };
        }

        public void Execute()
        {
            DriveCommand.NextStep NextStep = DriveCommand.NextStep.Left;
            // HIGH is false and LOW is true, so the clock pins and the LED idle high and each
            // pulse drives them low.
            bool HIGH = false;
            bool LOW = !HIGH;
            StepperSleep sleepMode = null;

            OutputPort led = new OutputPort(Pins.ONBOARD_LED, LOW);
            OutputPort ClockLeft = new OutputPort(SystemConfig.Instance().StepperClockLeft, LOW);
            // Directions are set once before stepping and stay fixed for the whole move.
            OutputPort DirectionLeft = new OutputPort(SystemConfig.Instance().StepperDirectionLeft, DirectionForwardL);
            OutputPort ClockRight = new OutputPort(SystemConfig.Instance().StepperClockRight, LOW);
            OutputPort DirectionRight = new OutputPort(SystemConfig.Instance().StepperDirectionRight, DirectionForwardR);

            // Splits StepDuration over two sleeps. For 5 ms, that is 2 + 1 = 3 ms before the pulse
            // and 2 ms during it, 5 ms per step.
            int Delay = this.StepDuration / 2;
            int DelayReminder = this.StepDuration % 2;
            // When StepperSleep.IsSleepMode is set, a StepperSleep(false) is executed before
            // stepping. After the loop, IsSleepMode is set again and the same object is executed
            // once more.
            if (StepperSleep.IsSleepMode)
            {
                sleepMode = new StepperSleep(false);
                sleepMode.Execute();
            }

            while (IsValid && NextStepAllowed())
            {
                // Advances the counters before the pulse, so the check below sees the state after
                // this step.
                NextStep = GetStepToExecute();
                // Runs only when this step is the last one. The pulse for it still goes out, and
                // the loop test passes again.
                if (SelfRepeating && !NextStepAllowed())
                {
                    Reset();
                }


                Thread.Sleep(Delay + DelayReminder);
                // high
                if (NextStep == DriveCommand.NextStep.Left || NextStep == DriveCommand.NextStep.Both)
                {
                    ClockLeft.Write(HIGH);
                }
                if (NextStep == DriveCommand.NextStep.Right || NextStep == DriveCommand.NextStep.Both)
                {
                    ClockRight.Write(HIGH);
                }
                led.Write(HIGH);
                Thread.Sleep(Delay);
                // low 
                if (NextStep == DriveCommand.NextStep.Left || NextStep == DriveCommand.NextStep.Both)
                {
                    ClockLeft.Write(LOW);
                }
                if (NextStep == DriveCommand.NextStep.Right || NextStep == DriveCommand.NextStep.Both)
                {
                    ClockRight.Write(LOW);
                }
                led.Write(LOW);

            }
            if (sleepMode != null)
            {
                StepperSleep.IsSleepMode = true;
                sleepMode.Execute();
            }

            // Releases the pins, which the next Execute opens again.
            led.Dispose();
            ClockLeft.Dispose();
            ClockRight.Dispose();
            DirectionRight.Dispose();
            DirectionLeft.Dispose();
        }

        public void Reset()
        {
            StepsAlreadyRanL = 0;
            StepsAlreadyRanR = 0;
            IsValid = true;
        }

        /// <summary>
        /// Tests the wheel with the larger count, using left on a tie. For L = 3 and R = 5, steps
        /// are allowed while StepsAlreadyRanR &lt; 5.
        /// </summary>
        public bool NextStepAllowed()
        {
            return (StepsToRunL < StepsToRunR) ? 
                                    (StepsToRunR > StepsAlreadyRanR) :
                                    (StepsToRunL > StepsAlreadyRanL);
        }

        /// <summary>
        /// Trace for L = 5, R = 2: ranL = 1 gives 2 &gt;= 5, false, so Left; ranL = 2 gives 4 &gt;=
        /// 5, Left; ranL = 3 gives 6 &gt;= 5, so ranR becomes 1 and the step is Both; ranL = 4
        /// gives 8 &gt;= 10, Left; ranL = 5 gives 10 &gt;= 10, Both. Right finishes together with
        /// left.
        /// </summary>
        public DriveCommand.NextStep GetStepToExecute()
        {
            DriveCommand.NextStep ret = DriveCommand.NextStep.Both;
            // sync right left
            if (StepsToRunL == StepsToRunR)
            {
                StepsAlreadyRanL++;
                StepsAlreadyRanR++;
                ret = DriveCommand.NextStep.Both;

            }
            // left is at one end
            else if (StepsToRunL == 0)
            {
                StepsAlreadyRanR++;
                ret = DriveCommand.NextStep.Right;
            }
            // right is at one end
            else if (StepsToRunR == 0)
            {
                StepsAlreadyRanL++;
                ret = DriveCommand.NextStep.Left;
            }
            // left is faster: right steps each time left has made its share of one right step
            else if (StepsToRunL > StepsToRunR)
            {
                StepsAlreadyRanL++;
                // This cross-multiplied test is ranL / toL >= (ranR + 1) / toR, kept in integers
                // so no rounding can drop a step.
                if (StepsAlreadyRanL * StepsToRunR >= (StepsAlreadyRanR + 1) * StepsToRunL)
                {
                    StepsAlreadyRanR++;
                    ret = DriveCommand.NextStep.Both;
                }
                else
                {
                    ret = DriveCommand.NextStep.Left;
                }
            }
            // right is faster: left steps each time right has made its share of one left step
            else if (StepsToRunR > StepsToRunL)
            {
                StepsAlreadyRanR++;
                // Mirror of the left-faster case, with the roles of the wheels swapped.
                if (StepsAlreadyRanR * StepsToRunL >= (StepsAlreadyRanL + 1) * StepsToRunR)
                {
                    StepsAlreadyRanL++;
                    ret = DriveCommand.NextStep.Both;
                }
                else
                {
                    ret = DriveCommand.NextStep.Right;
                }
            }
            return ret;
        }
    }
}
