/*
 * Keeps one lazily created controller that turns user input into text commands for the robot and
 * sends them through a CommandReadWrite over a serial port named in the app settings. System
 * queries send a fixed command, read one reply and split it by CommandHelper.CommandSeparator, and
 * each cursor key sends one DriveCommand. Tilt driving sends an init command and a paused update
 * once, then on each call reads the sensor and derives step durations and directions. The nested
 * DriveState remembers what was last sent, so each call transmits only the fields that changed.
 * StopDrive and Close replace that state, so the next tilt call starts from the init sequence
 * again.
 */
using ControlCenter.Communication;
using ControlCenter.Sensors;
using log4net;
using NetduinoRobot.Common;
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ControlCenter
{
    class DriveController
    {
        /// <summary>
        /// Stays null when the sensor reader could not be created; TabletEnabled reports this, and
        /// DriveByTiltingSensor calls it without a check.
        /// </summary>
        private DeviceReader _reader;
        public DeviceReader Reader
        {
            get { return _reader; }
            private set { _reader = value; }
        }

        /// <summary>
        /// Last status text for display, set by the constructor and by each action method.
        /// </summary>
        private string _message = null;
        public string Message
        {
            get { return _message; }
            private set { _message = value; }
        }

        /// <summary>
        /// The single shared instance; Close sets it back to null so the next Instance call builds
        /// a new controller and opens the port again.
        /// </summary>
        private static DriveController _remoteController = null;

        /// <summary>
        /// Tilt readings within this value on an axis count as the dead zone for that axis.
        /// </summary>
        const int MINIMUM_TILT_ANGLE = 3;
        /// <summary>
        /// Step durations start from this value and are shortened by tilt; moving results below
        /// MINIMUM_STEP_DURATION are raised to it.
        /// </summary>
        const int DEFAULT_STEP_DURATION = 35;
        const int MINIMUM_STEP_DURATION = 2;
        private DriveState _driveState = new DriveState();

        const char CLOSING_BRACE = ')';
        /// <summary>
        /// Update commands take the form UPDATE_COMMAND + items + CLOSING_BRACE, each item being
        /// "name;value;type", e.g. "...UpdateRunningCommand(IsPaused;true;bool)".
        /// </summary>
        const String UPDATE_COMMAND = "NetduinoHappyHour.Util.UpdateRunningCommand(";
        const String UPDATE_PAUSED_TRUE = "IsPaused;true;bool";
        const String UPDATE_PAUSED_FALSE = "IsPaused;false;bool";
        const String UPDATE_VALID_TRUE = "IsValid;true;bool";
        const String UPDATE_VALID_FALSE = "IsValid;false;bool";
        const String EXECUTABLE_COMMANDS = "NetduinoHappyHour.Util.ExecutableCommands()";
        const String READ_CONFIG = "NetduinoHappyHour.Util.ReadSystemConfig";
        const String READ_STATUS = "NetduinoHappyHour.Util.ReadSystemStatus";
        const String RESET_STATUS = "NetduinoHappyHour.Util.ClearSystemStatus";
        const String INIT_COMMAND = "NetduinoHappyHour.Hardware.DriveCommandDualAsync(1000)";

        /// <summary>
        /// The xml command responsible for the instruction flow
        /// </summary>
        private CommandReadWrite _commandReadWrite = null;

        private DriveController()
        {
            string portName = System.Configuration.ConfigurationManager.AppSettings["btComPortName"];
            // A missing or non-numeric speed setting makes Int32.Parse throw here, outside both
            // try blocks.
            int portSpeed = Int32.Parse(System.Configuration.ConfigurationManager.AppSettings["btComPortSpeed"]);
            
            // Only IOException is caught; on it _commandReadWrite stays null, so SendRemoteCommand
            // only logs and ReadRemoteCommand returns a fixed test reply.
            try {
                _commandReadWrite = new CommandReadWrite(new SerialPortWrapper(portName, portSpeed));
                Message = "Connected to robot";
            } catch(System.IO.IOException) {
                log4net.ILog logger = log4net.LogManager.GetLogger("Error");
                string error = "Cannot connect to robot, probably cannot open Com port " + portName + "/" + portSpeed;
                logger.Warn(error);
                Message = error;

            }
            Reader = null;
            // Any exception from the sensor reader leaves Reader null, which turns tablet driving
            // off.
            try {
                Reader = new DeviceReader(NetduinoRobot.Common.Filter.FilterType.Linear);
            } catch(Exception) {
                log4net.ILog logger = log4net.LogManager.GetLogger("Error");
                logger.Info("No Sensors found");
            }
            
        }

        /// <summary>
        /// The first call builds the controller and its connection; later calls return that same
        /// object until Close clears it.
        /// </summary>
        public static DriveController Instance()
        {
            if (_remoteController == null)
            {
                _remoteController = new DriveController();
            }

            return _remoteController;
        }

        public Boolean TabletEnabled()
        {
            return this.Reader != null;
        }

        public void SendRemoteCommand(String commandToBeSent)
        {
            ILog logger = LogManager.GetLogger("Communication");
            // Every command is logged under "Communication", even when there is no connection to
            // send it on.
            logger.Debug(commandToBeSent);

            if (this._commandReadWrite != null)
            {
                this._commandReadWrite.WriteXmlCommand(commandToBeSent);
            }
        }

        public String ReadRemoteCommand()
        {
            String commandReceived = null;
            if (this._commandReadWrite != null)
            {
                commandReceived = this._commandReadWrite.ReadXmlCommand();
            } else {
                // Without a connection this returns two items joined by CommandSeparator, so
                // callers that split the reply get two entries.
                commandReceived = "Test aaa"+ NetduinoRobot.Common.CommandHelper.CommandSeparator + "Test BBB";
            }
            
            return commandReceived;
        }

        /// <summary>
        /// Remembers the last values sent to the robot, starting with both speeds at 0 and both
        /// directions forward. Each Get method returns an update item only when the new value
        /// differs, and stores that value.
        /// </summary>
        private class DriveState
        {
            private bool _initialized;
            public bool Initialized
            {
                get { return _initialized; }
                set { _initialized = value; }
            }

            private int _speedLeft = 0;
            private int _speedRight = 0;
            private bool _forwardLeft = true;
            private bool _forwardRight = true;

            public DriveState()
            {
                this.Initialized = false;
            }

            /// <summary>
            /// Returns an unpause item when going from a stop (either remembered speed 0) to both
            /// speeds non-zero, and a pause item when going from both non-zero to either being 0;
            /// otherwise it returns null. It reads the remembered speeds but does not change them,
            /// so it must run before GetSpeedLeft and GetSpeedRight. Example: remembered 0/0 and
            /// new 20/30 gives "IsPaused;false;bool".
            /// </summary>
            public String GetPause(int speedL, int speedR)
            {
                if ((_speedLeft == 0 || _speedRight == 0) && speedL != 0 && speedR != 0)
                {
                    return DriveController.UPDATE_PAUSED_FALSE;
                }
                else if ((speedL == 0 || speedR == 0) && _speedLeft != 0 && _speedRight != 0)
                {
                    return DriveController.UPDATE_PAUSED_TRUE;
                }
                return null;
            }

            public String GetSpeedLeft(int speed)
            {
                String result = null;
                if (speed != _speedLeft)
                {
                    // A zero speed is sent as a pause instead of a zero step duration; e.g. 20
                    // gives "StepDurationLeft;20;int".
                    if (speed == 0)
                    {
                        result = DriveController.UPDATE_PAUSED_TRUE;
                    }
                    else
                    {
                        result = "StepDurationLeft;" + speed  + ";int";
                    }
                    _speedLeft = speed;
                }

                return result;
            }

            public String GetSpeedRight(int speed)
            {
                String result = null;
                if (speed != _speedRight)
                {
                    if (speed == 0)
                    {
                        result = DriveController.UPDATE_PAUSED_TRUE;
                    }
                    else
                    {
                        result = "StepDurationRight;" + speed + ";int";
                    }
                    _speedRight = speed;
                }

                return result;
            }

            public String GetForwardLeft(bool forward)
            {
                if (forward != _forwardLeft)
                {
                    _forwardLeft = forward;
                    // The bool is formatted by bool.ToString, giving "True" or "False" with a
                    // capital first letter.
                    return "IsDirectionForwardLeft;" + forward + ";bool";
                } else {
                    return null;
                }
            }

            public String GetForwardRight(bool forward)
            {
                if (forward != _forwardRight)
                {
                    _forwardRight = forward;
                    return "IsDirectionForwardRight;" + forward + ";bool";
                }
                else
                {
                    return null;
                }
            }
        }

        #region system

        public String[] ExecutableCommands()
        {
            Message = "get executable commands";
            String result = null;
            String[] commands = null;
            // Sends the query and then reads one reply; the reply is split into the list of
            // command names.
            this.SendRemoteCommand(DriveController.EXECUTABLE_COMMANDS);
            result = this.ReadRemoteCommand();
            commands = result.Split(CommandHelper.CommandSeparator);

            return commands;
        }

        public String[] ReadSystemConfig()
        {
            Message = "read system config";
            String result = null;
            String[] items = null;
            this.SendRemoteCommand(DriveController.READ_CONFIG);
            result = this.ReadRemoteCommand();
            items = result.Split(CommandHelper.CommandSeparator);

            return items;
        }

        public String[] ReadSystemStatus()
        {
            Message = "read system status";
            String result = null;
            String[] items = null;
            this.SendRemoteCommand(DriveController.READ_STATUS);
            result = this.ReadRemoteCommand();
            items = result.Split(CommandHelper.CommandSeparator);

            return items;
        }

        public void ResetSystemStatus()
        {
            Message = "reset system status";
            // No reply is read for this command.
            this.SendRemoteCommand(DriveController.RESET_STATUS);
        }

        #endregion system

        #region direct drive by cursor

        public void DriveByCursor(Keys direction)
        {
            StringBuilder data = new StringBuilder("DriveCommand(");
            int pwr = 100;
            int dur = 2;
            // Left and Right give the two sides opposite signs to turn on the spot, Up drives both
            // sides forward and Down both backward; e.g. Left builds "DriveCommand(-100,100,2)".
            switch (direction)
            {
                case Keys.Left:
                    data.Append(-pwr);
                    data.Append(',');
                    data.Append(pwr);
                    data.Append(',');
                    data.Append(dur);
                    data.Append(')');
                    break;
                case Keys.Right:
                    data.Append(pwr);
                    data.Append(',');
                    data.Append(-pwr);
                    data.Append(',');
                    data.Append(dur);
                    data.Append(')');
                    break;
                case Keys.Up:
                    data.Append(pwr);
                    data.Append(',');
                    data.Append(pwr);
                    data.Append(',');
                    data.Append(dur);
                    data.Append(')');
                    break;
                case Keys.Down:
                    data.Append(-pwr);
                    data.Append(',');
                    data.Append(-pwr);
                    data.Append(',');
                    data.Append(dur);
                    data.Append(')');
                    break;
            }

            this.SendRemoteCommand(data.ToString());
            Message = direction.ToString();
        }

        #endregion drive by cursor

        #region drive by tilting

        public void DriveByTiltingSensor()
        {
            float tiltingAngleX;
            float tiltingAngleY;
            float tiltingAngleZ;

            int durL = DEFAULT_STEP_DURATION;
            int durR = DEFAULT_STEP_DURATION;
            bool forwardL = true;
            bool forwardR = true;
            List<String> driveBy = new List<String>();

            // Runs once per DriveState: the init command is sent first, and then the running
            // command is paused until a tilt produces movement.
            if (!_driveState.Initialized)
            {
                this.SendRemoteCommand(DriveController.INIT_COMMAND);
                Message = "init";
                this.SendRemoteCommand(DriveController.UPDATE_COMMAND+DriveController.UPDATE_PAUSED_TRUE+DriveController.CLOSING_BRACE);
                _driveState.Initialized = true;
            }

            Reader.DoReading();
            tiltingAngleX = Reader.XValue;
            tiltingAngleY = Reader.YValue;
            tiltingAngleZ = Reader.ZValue;

            // Tilt on Y drives straight; the larger of the two angles shortens both durations, and
            // a negative Y means forward.
            if (Math.Abs(tiltingAngleY) > MINIMUM_TILT_ANGLE)
            {
                durL -= (int)Math.Max(Math.Abs(tiltingAngleY), Math.Abs(tiltingAngleX));
                durR -= (int)Math.Max(Math.Abs(tiltingAngleY), Math.Abs(tiltingAngleX));
                forwardL = 0f > tiltingAngleY;
                forwardR = 0f > tiltingAngleY;
            }
            // Steering: a positive X shortens the left duration and lengthens the right. Example
            // X=5, Y=-10: 35-10 gives 25/25, then 20/30, both forward.
            if (Math.Abs(tiltingAngleY) > MINIMUM_TILT_ANGLE && Math.Abs(tiltingAngleX) > MINIMUM_TILT_ANGLE)
            {
                durL -= (int)tiltingAngleX;
                durR += (int)tiltingAngleX;
            }
            // Only X beyond the dead zone turns the robot on the spot: both durations drop by |X|,
            // and the sides run opposite ways, left forward when X is positive. E.g. X=10 gives
            // 25/25.
            if (Math.Abs(tiltingAngleY) < MINIMUM_TILT_ANGLE && Math.Abs(tiltingAngleX) > MINIMUM_TILT_ANGLE)
            {
                durL -= (int)Math.Abs(tiltingAngleX);
                durR -= (int)Math.Abs(tiltingAngleX);
                forwardL = 0f < tiltingAngleX;
                forwardR = 0f > tiltingAngleX;
            }

            if (Math.Abs(tiltingAngleY) < MINIMUM_TILT_ANGLE && Math.Abs(tiltingAngleX) < MINIMUM_TILT_ANGLE)
            {
                durL = 0;
                durR = 0;
            }

            // The dead zone means stop: only a pause change is sent, and the remembered speeds are
            // set to zero so the next movement is seen as a change.
            if (Math.Abs(tiltingAngleY) < MINIMUM_TILT_ANGLE && Math.Abs(tiltingAngleX) < MINIMUM_TILT_ANGLE)
            {
                AddNotNullElement(driveBy, _driveState.GetPause(durL, durR));
                _driveState.GetSpeedLeft(0);
                _driveState.GetSpeedRight(0);
            }
            else 
            {
                // Large tilts can push durations below the minimum, e.g. Y=40 gives 35-40=-5,
                // which becomes 2.
                if (durL < MINIMUM_STEP_DURATION)
                {
                    durL = MINIMUM_STEP_DURATION;
                }
                if (durR < MINIMUM_STEP_DURATION)
                {
                    durR = MINIMUM_STEP_DURATION;
                }
                // Order matters: GetPause must see the old remembered speeds before GetSpeedLeft
                // and GetSpeedRight overwrite them.
                AddNotNullElement(driveBy, _driveState.GetPause(durL, durR));
                AddNotNullElement(driveBy, _driveState.GetSpeedLeft(durL));
                AddNotNullElement(driveBy, _driveState.GetSpeedRight(durR));
                AddNotNullElement(driveBy, _driveState.GetForwardLeft(forwardL));
                AddNotNullElement(driveBy, _driveState.GetForwardRight(forwardR));
            }
            // When nothing changed since the last call, no command is sent.
            if (driveBy.Count > 0)
            {
                StringBuilder command = new StringBuilder();

                command.Append(DriveController.UPDATE_COMMAND);
                foreach (String updateItem in driveBy)
                {
                    command.Append(updateItem);
                    command.Append(CommandHelper.ParameterSeparatorMultiValue);
                }
                // One character after the last item is removed, then the closing brace is added,
                // so items are only separated, e.g. "(IsPaused;false;bool" + separator +
                // "StepDurationLeft;20;int)".
                command.Remove(command.Length - 1, 1);
                command.Append(CLOSING_BRACE);
                this.SendRemoteCommand(command.ToString());
            }
        }

        /// <summary>
        /// Marks the running command invalid and makes the next tilt reading send the init sequence
        /// again, from a drive state that has sent no speeds yet.
        /// </summary>
        public void StopDrive()
        {
            this.SendRemoteCommand(DriveController.UPDATE_COMMAND + DriveController.UPDATE_VALID_FALSE + DriveController.CLOSING_BRACE);
            _driveState = new DriveState();
        }

        /// <summary>
        /// Stops the drive before closing the link, then clears the shared instance so Instance
        /// creates a new connection next time.
        /// </summary>
        public void Close()
        {
            this.StopDrive();
            if (this._commandReadWrite != null)
            {
                this._commandReadWrite.Close();
            }
            DriveController._remoteController = null;
        }

        private void AddNotNullElement(List<String> myList, String myString)
        {
            // Null and empty results mean no change, so they are left out of the update list.
            if(myString != null && !myString.Equals(""))
            {
                myList.Add(myString);
            }
        }
        #endregion drive by tilting

    }
}
