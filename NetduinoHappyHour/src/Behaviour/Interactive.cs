/*
 * Reads command strings from the serial port through CommandReadWrite and builds each one with
 * ObjectFactory. UpdateRunningCommand edits the last command that was started in the background.
 * Display, battery and response commands run inline, and any other executable runs through
 * ExecuteAsync. Response text is written back, and disposable objects are disposed once they have
 * been handled.
 */
using System;
using Microsoft.SPOT;
using NetduinoHappyHour.Hardware;
using NetduinoHappyHour.Asynchronous;
using NetduinoHappyHour.Util;
using System.IO.Ports;
using NetduinoRobot.Common;

namespace NetduinoHappyHour.Behaviour
{
    public class Interactive : BaseBehaviour, IExecutable
    {
        private bool _interactionRunning = true;
        /// <summary>
        /// The command most recently handed to ExecuteAsync. For example, an update that sets
        /// IsValid to false on a running DriveCommand ends its stepping loop after the current
        /// step.
        /// </summary>
        private IExecutable _lastExecutingObject = null;
        private CommandReadWrite _commandReadWrite = null;

        public Interactive() : base()
        {
            _commandReadWrite = new CommandReadWrite(new SerialPortWrapper(SystemConfig.Instance().ComPortName, SystemConfig.Instance().ComPortSpeed));
        }

        public void Execute()
        {
            while (_interactionRunning)
            {
                // Blocks on the next command; unknown class names yield null, and nothing is run
                // for them.
                ExecuteCommand(_commandReadWrite.ReadXmlCommand());
            }
        }

        private void ExecuteCommand(string command)
        {
            object theobj = null;

            theobj = (new ObjectFactory()).CreateObjectByNameAndParam(command);
            // Skipping Interactive keeps a received command from starting a second read loop
            // inside this one.
            if (theobj is IExecutable && !(theobj is Interactive))
            {
                if (theobj is UpdateRunningCommand)
                {
                    (theobj as UpdateRunningCommand).ObjectToUpdate = _lastExecutingObject;
                    (theobj as UpdateRunningCommand).Execute();
                }
                else
                {
                    if (theobj is DisplayMessage || theobj is CheckBattery || theobj is IInteractionResponseMessage)
                    {
                        (theobj as IExecutable).Execute();
                    }
                    else
                    {
                        // Stored before the start, so a later UpdateRunningCommand targets this
                        // object.
                        _lastExecutingObject = (theobj as IExecutable);
                        (new ExecuteAsync((theobj as IExecutable))).Execute();
                    }
                }
            }
            // Checked outside the IExecutable branch, so a response object that is not executable
            // still gets its reply written.
            if (theobj is IInteractionResponseMessage)
            {
                _commandReadWrite.WriteXmlCommand((theobj as IInteractionResponseMessage).ResponseMessage());
            }

            if (theobj is IDisposable)
            {
                (theobj as IDisposable).Dispose();
            }
        }


    }
}
