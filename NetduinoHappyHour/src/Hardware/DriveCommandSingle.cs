/*
 * Runs one stepper motor through a driver that takes a clock line and a direction line. A run
 * either lasts a set number of steps or goes on until IsValid turns false. The derived class
 * supplies the two pins, and the constructors set the direction from the sign of Steps and split
 * StepDuration into two halves in milliseconds. Execute wakes the drivers through StepperSleep if
 * they are asleep, pulses the clock once per step, and puts the drivers back to sleep afterwards.
 * IsValid, IsPaused and the direction are read afresh each round, so setting them during a run
 * takes effect at the next step.
 */
using System.Threading;
using Microsoft.SPOT.Hardware;
using NetduinoHappyHour.Util;
using NetduinoRobot.Common;

namespace NetduinoHappyHour.Hardware
{
    /// <summary>
    /// Base command for controlling a single Stepper Motor
    /// </summary>
    public abstract class DriveCommandSingle : IDriveCommand
    {
        //
        // set in the constructor
        //
        private int _halfStepFirst = 0;
        /// <summary>
        /// Takes the odd millisecond, so both halves add back up to the value that was set.
        /// </summary>
        private int _halfStepSecond = 0;
        public int StepDuration {
            get
            {
                return _halfStepFirst + _halfStepSecond;
            }
            set
            {
                // Integer division: 7 gives 3 here and 3 + 1 = 4 below, and StepDuration reads
                // back 7.
                _halfStepFirst = value / 2;
                _halfStepSecond =  _halfStepFirst + (value % 2);
            }

        }                                             // step duration single
        public int StepsToRun { get; private set; }                  // letzte Schritt Nr.
        public int StepsAlreadyRan { get; private set; }                 // Schritt Nr. im normalen Lauf
        public bool IsDirectionForward { get; set; }         // true = Vorwärts / false = Rückwärts

        public bool IsValid { get; set; }                    // Command true = gültig / false = ungültig
        public bool IsPaused { get; set; }                   // true = Pause / false = keine Pause
        public bool IsEndlessRunning { get; set; }
        
        public abstract Cpu.Pin PortPinStepper { get; }
        public abstract Cpu.Pin PortPinDirection { get; }
        
        /// <summary>
        /// The defaults are an endless forward run using the configured DelayStepper, which is 10
        /// ms unless changed.
        /// </summary>
        private DriveCommandSingle()
        {
            IsDirectionForward = true;
            IsEndlessRunning = true;
            IsValid = true;
            IsPaused = false;
            StepsAlreadyRan = 0;
            StepDuration = SystemConfig.Instance().DelayStepper;
        }

        public DriveCommandSingle(int StepDurationToBeSet)
            : this()
		{
            // A value of 0 keeps the configured delay, and the sign is dropped, so -20 gives 20.
            if (StepDurationToBeSet != 0)
            {
                StepDuration = System.Math.Abs(StepDurationToBeSet);
            }
		}

        public DriveCommandSingle(int Steps,  int StepDurationToBeSet)
            : this()
		{
            // -200 gives a bounded run of 200 steps backward.
            IsEndlessRunning = false;
            IsDirectionForward = (Steps >= 0);
            StepsToRun = System.Math.Abs(Steps);
            if (StepDurationToBeSet != 0)
            {
                StepDuration = System.Math.Abs(StepDurationToBeSet);
            }
        }


        // Stepper Modul Multi 
        public void Execute()
        {
            StepperSleep stepperSleep = null;
            OutputPort port = new OutputPort(PortPinStepper, false);
            // The direction line is inverted: it is low for forward and high for backward.
            OutputPort portDirect = new OutputPort(PortPinDirection, !IsDirectionForward);
            
            //
            // ModulWake oder ModulSleep
            //
            if (StepperSleep.IsSleepMode)
            {
                // stepperSleep is set only when the drivers were asleep, so the wake here and the
                // sleep after the loop happen only in that case.
                stepperSleep = new StepperSleep(false);
                stepperSleep.Execute();
            }

            // Motor laeuft wenn: --> so lange Schritte < LastStep
            // oder: --> immer wenn endlessRun ist

            while ((IsValid) && (NextStepAllowed()))
            {
                if (IsPaused)
                {
                    // While paused, each round waits one full step without pulsing or counting,
                    // then checks IsValid again.
                    Thread.Sleep(this.StepDuration);
                }
                else
                {

                // ---- Step = Clock - Impuls on Steper ----
                portDirect.Write(!IsDirectionForward);
                // Each step goes low after the first half and high after the second, so a
                // StepDuration of 10 gives 5 ms plus 5 ms.
                Thread.Sleep(_halfStepFirst);
                port.Write(false);
                Thread.Sleep(_halfStepSecond);
                port.Write(true);
                // A step is counted only after its rising edge.
                StepsAlreadyRan += 1;

                }
            }

            if (stepperSleep != null)
            {
                // Execute reads the static IsSleepMode, so it must be true first for the line to
                // be driven to sleep.
                StepperSleep.IsSleepMode = true;
                stepperSleep.Execute();
            }
            
            port.Dispose();
            portDirect.Dispose();
        }

        public bool NextStepAllowed()
        {
            // An endless run ends only through IsValid, and a bounded run ends when
            // StepsAlreadyRan reaches StepsToRun. The count is not reset, so a second Execute of a
            // finished bounded command takes no steps.
            return ((IsEndlessRunning) || (StepsToRun > StepsAlreadyRan));
        }
    }
}
