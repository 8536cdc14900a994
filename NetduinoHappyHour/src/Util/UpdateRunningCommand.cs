/*
 * An UpdateObject with no target. Interactive supplies its last background command as the target,
 * and Execute does nothing when there is none.
 */
using NetduinoHappyHour.Hardware;

namespace NetduinoHappyHour.Util
{
    public class UpdateRunningCommand : UpdateObject

    {

        public UpdateRunningCommand(string PropertyChainToUpdate)
            : base(null, PropertyChainToUpdate)
        { 
           
        }
 
        public UpdateRunningCommand(string PropertyToUpdate, string value, string type)
            : base(null, PropertyToUpdate, value, type)
        {

        }

    }
}
