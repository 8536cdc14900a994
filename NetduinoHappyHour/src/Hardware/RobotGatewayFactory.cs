/*
 * Hands out the NetduinoGateway singleton as the robot gateway.
 */
namespace NetduinoHappyHour.Hardware
{
    class RobotGatewayFactory
    {
        public static IRobotGateway Instance()
        {
            return NetduinoGateway.Instance();
        }
    }
}
