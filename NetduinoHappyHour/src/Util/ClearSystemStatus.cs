/*
 * A command that empties the shared status log, so that ReadSystemStatus then returns its default
 * text.
 */
using NetduinoRobot.Common;

namespace NetduinoHappyHour.Util
{
    public class ClearSystemStatus : IExecutable
    {
        public ClearSystemStatus()
        {
        }

        public void Execute()
        {
            SystemStatus.Instance().Clear();
        }

    }
}
