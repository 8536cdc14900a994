using NetduinoHappyHour.Hardware;

namespace NetduinoHappyHour.Behaviour
{
    /// <summary>
    /// Hands every behaviour the gateway to the robot's hardware.
    /// </summary>
    public abstract class BaseBehaviour
    {
        protected IRobotGateway gw = RobotGatewayFactory.Instance();
    }
}
