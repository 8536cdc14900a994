/*
 * Builds a list of the commands the program can run by scanning its own assembly through
 * reflection, and keeps the result as the response text. Execute stores the list and
 * ResponseMessage returns it, so ResponseMessage gives null until Execute has run. Every entry
 * ends with CommandHelper.CommandSeparator.
 */
using System;
using System.Reflection;
using System.Text;
using NetduinoHappyHour.Hardware;
using NetduinoRobot.Common;

namespace NetduinoHappyHour.Util
{
    public class ExecutableCommands : IExecutable, IInteractionResponseMessage
    {
		private string _message;
		
        public ExecutableCommands()		{		}
        
        #region IExecutable implementation
        
        public void Execute ()
        {
            _message = GetExecutables ();
        }
        
        #endregion
        
        #region IInteractionResponseMessage implementation
        
        public string ResponseMessage ()
        {
			return _message;
        }
        
        #endregion
        
  		  public string GetExecutables()
        {
            var builder = new StringBuilder();

            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Type[] types = assembly.GetTypes();

            foreach (Type type in types)
            {
                // Interfaces and abstract classes are skipped because they cannot be instantiated.
                if (!type.IsInterface && !type.IsAbstract)
                {
                    System.Type[] interfaces = type.GetInterfaces();

                    foreach (System.Type inter in interfaces)
                    {
                        // A type is listed only when its interfaces include IExecutable.
                        if (inter.Equals(typeof(IExecutable)))
                        {
                            // Such a type must have a public parameterless constructor and
                            // implement IConstructors, or the invoke or the cast fails. Creating
                            // the instance runs that constructor along with any hardware setup it
                            // does. A type X returning "()" and "(int a)" produces "X()" and
                            // "X(int a)", each followed by the separator.
                            if (type.GetMethod("GetConstructors") != null)
                            {
                                ConstructorInfo constructorInfo = type.GetConstructor(new Type[] {});
                                IConstructors obj = (IConstructors) constructorInfo.Invoke(null);
                                var cons = obj.GetConstructors();
                                foreach (string s in cons)
                                {
                                    builder.Append(type.Name);
                                    builder.Append(s);
                                    builder.Append(CommandHelper.CommandSeparator);
                                }
                            }
                            else
                            {
                                // Types without GetConstructors are listed by name only.
                                builder.Append(type.Name);
                                builder.Append(CommandHelper.CommandSeparator);
                            }
                        }
                    }
                }
            }
            return builder.ToString();
        }
    }
}
