/*
 * Turns text such as "DriveCommand(10,10,5)" into an object. It splits off the class name and the
 * comma-separated arguments, looks the type up by full name and then by short name in the running
 * assembly, and invokes the constructor that takes that many strings. It returns null when no
 * class or no such constructor is found.
 */
using System;
using Microsoft.SPOT;
using NetduinoHappyHour.Hardware;
using System.Reflection;

namespace NetduinoHappyHour.Util
{
    public class ObjectFactory 
    {
        public object CreateObjectByNameAndParam(string ObjectDescription)
        {
            string ClassName = null;
            string ParameterString = null;
            Type clazz = null;
            Type[] parameterTypes = null;
            string[] parameters = null;
            int ParenthesesPosition = -1;
            ConstructorInfo cons = null;
            object ret = null;

            // get rid of parantheses and blanks
            ObjectDescription = ObjectDescription.TrimEnd(new char[] { '(', ' ', ')' });
            // After the trim, "DriveCommand(10,10,5)" is "DriveCommand(10,10,5" and "Explore()" is
            // "Explore", so a '(' remains only when arguments follow.
            ParenthesesPosition = ObjectDescription.IndexOf('(');
            if (ParenthesesPosition > -1)
            {
                ClassName = ObjectDescription.Substring(0, ParenthesesPosition);
                ParameterString = ObjectDescription.Substring(ParenthesesPosition + 1);
                parameters = ParameterString.Split(new char[] { ',' });

                // this works if all parameter are converted to string in the gui and can be converted into the type fittin ...
                parameterTypes = new Type[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    // Every argument is a string, so only an all-string constructor with the same
                    // count matches, such as DriveCommand(string, string, string).
                    parameterTypes[i] = parameters[i].GetType();
                }
            }
            else
            {
                ClassName = ObjectDescription;
                parameterTypes = new Type[0];
            }
            // Type.GetType needs a namespace-qualified name; a short name such as "Explore" fails
            // here and falls through to the assembly scan.
            clazz = Type.GetType(ClassName);

            if (clazz == null) 
            {
                //class is located in Netduino Hardware 
               Assembly asm = Assembly.GetExecutingAssembly();
               // Matches by short name, and the first type found wins if two namespaces share a
               // name.
               foreach (Type typ in asm.GetTypes()) 
                {
                   if (typ.Name.Equals(ClassName)) {
                       clazz = typ;
                       break;
                   }
                }
            }


            if (clazz == null) { return null; }
            cons = clazz.GetConstructor(parameterTypes);
            if (cons != null) {
                // The string arguments go straight to the constructor, so any parse exception it
                // throws reaches the caller.
                ret = cons.Invoke(parameters);
            }
            return ret;
        }

    }
}
