/*
 * Reports every public property of the SystemConfig instance as Name=value text by calling its
 * getter methods through reflection. The text is built on Execute and returned by ResponseMessage,
 * which gives null before Execute.
 */
using System;
using System.Reflection;
using System.Text;
using NetduinoHappyHour.Hardware;
using NetduinoRobot.Common;

namespace NetduinoHappyHour.Util
{
	public class ReadSystemConfig : IExecutable, IInteractionResponseMessage
	{
		private String _message;
		
		public ReadSystemConfig ()		{		}
		
		#region IExecutable implementation
		
		public void Execute ()
		{
			_message = ReadConfig();
		}
		
		#endregion
		
		#region IInteractionResponseMessage implementation
		
		public string ResponseMessage ()
		{
			return _message;
		}
		
		#endregion
		
		public String ReadConfig()
        {
            var builder = new StringBuilder();
            var config = SystemConfig.Instance();
            Type type = config.GetType();
            var methodInfos = type.GetMethods();
            
            foreach (var methodInfo in methodInfos)
            {
                // Property getters are the methods whose names begin with "get_";
                // get_ComPortSpeed, for example, gives "ComPortSpeed=9600". The readonly pin
                // fields have no getter and are left out.
                if (methodInfo.Name.Substring(0, 4).Equals("get_"))
                {
                    builder.Append(methodInfo.Name.Substring(4));
                    builder.Append("=");
                    builder.Append(methodInfo.Invoke(config, null));
                    builder.Append(CommandHelper.CommandSeparator);
                }
            }
            return builder.ToString();
		}
	}
}
