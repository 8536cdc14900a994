/*
 * Drives forward in short moves until an obstacle comes close. Each pass reads the distance
 * sensors on analog pins A0 and A1. It stops when either reading is under 8, turns on the spot
 * when either is under 16, and otherwise runs the same forward command again. A reading of -1 is
 * left out of both comparisons. The loop ends only when the under-8 branch runs.
 */
using Microsoft.SPOT.Hardware;
using SecretLabs.NETMF.Hardware.Netduino;
using NetduinoHappyHour.Hardware;

namespace NetduinoHappyHour.Behaviour
{
    public class Explore : BaseBehaviour, IExecutable
    {
        public void Execute()
        {
            // Created once and reused on every free pass, which is why it must be reset before
            // each run.
            DriveCommand DriveForward = new DriveCommand(10, 10, SystemConfig.Instance().DelayStepper);

            ISensor sensorL = SensorFactory.Instance("NetduinoHappyHour.Hardware.Sharp2d120x", Pins.GPIO_PIN_A0);
            double objDistanceL;
            ISensor sensorR = SensorFactory.Instance("NetduinoHappyHour.Hardware.Sharp2d120x", Pins.GPIO_PIN_A1);
            double objDistanceR;
            bool continueDriving = true;
            while (continueDriving)
            {
                objDistanceL = sensorL.GetDistance();
                objDistanceR = sensorR.GetDistance();
                if ((objDistanceL != -1.0d && objDistanceL < 8.0d)
                || (objDistanceR != -1.0d && objDistanceR < 8.0d))
                {
                    (new DisplayMessage("L: " + objDistanceL + " R: " + objDistanceR)).Execute();
                    continueDriving = false;
                }
                else if ((objDistanceL != -1.0d && objDistanceL < 16.0d)
                || (objDistanceR != -1.0d && objDistanceR < 16.0d))
                {
                    (new DisplayMessage("L: " + objDistanceL + " R: " + objDistanceR)).Execute();
                    // The same readings that chose this branch also choose the turn direction.
                    gw.ExecuteDriveCommand(GetEvasionManeuver(objDistanceL, objDistanceR));
                }
                else
                {
                    // Clears the counters left at 10 by the last run. Without this,
                    // NextStepAllowed sees 10 > 10 as false and the reused command would not move.
                    DriveForward.Reset();
                    gw.ExecuteDriveCommand(DriveForward);
                }
            }
        }

        /// <summary>
        /// Turns on the spot by half of Rotate90 steps, mirrored by which reading is larger. With
        /// Rotate90 = 200, L = 12 and R = 9, this gives (100, -100). Equal readings take the else
        /// branch, and integer division truncates odd values.
        /// </summary>
        private DriveCommand GetEvasionManeuver(double ObjDistanceL, double ObjDistanceR)
        {
            if (ObjDistanceL > ObjDistanceR)
            {
                return  new DriveCommand(SystemConfig.Instance().Rotate90 / 2, -SystemConfig.Instance().Rotate90 / 2, SystemConfig.Instance().DelayStepper);
            }
            else
            {
                return new DriveCommand(-SystemConfig.Instance().Rotate90 / 2, SystemConfig.Instance().Rotate90 / 2, SystemConfig.Instance().DelayStepper);
            }
        }

    }
}
