/*
 * Sets one SystemConfig property from text, always parsing the value as an int.
 */
using NetduinoHappyHour.Hardware;

namespace NetduinoHappyHour.Util
{
    public class UpdateSystemConfig : UpdateObject, IExecutable
    {
        public UpdateSystemConfig(string PropertyToUpdate, string value)
            : base(SystemConfig.Instance(), PropertyToUpdate, value, "int")
        {

        }
    }
}
