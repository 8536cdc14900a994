/*
 * A command that copies the shared status log, or its default text when the log is empty, at
 * Execute time and returns that copy from ResponseMessage.
 */
using NetduinoHappyHour.Util;
using NetduinoRobot.Common;


namespace NetduinoHappyHour.Util
{
    public class ReadSystemStatus : IExecutable, IInteractionResponseMessage
    {
        private string _message = null;

        public ReadSystemStatus()
        {
        }

        public void Execute()
        {
            _message = SystemStatus.Instance().GetMessage();
        }

        public string ResponseMessage()
        {
            return _message;
        }

    }
}
