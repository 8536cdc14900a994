/*
 * Sets properties on ObjectToUpdate by calling their set_ accessors through reflection. The
 * four-argument form stores one property and converts its value once, at construction. The chain
 * form parses "name;value;type" entries separated by '#' on every Execute. Nothing happens while
 * ObjectToUpdate is null. A malformed entry or a property without a public setter throws
 * InvalidOperationException.
 */
using NetduinoHappyHour.Hardware;
using System.Reflection;

namespace NetduinoHappyHour.Util
{
    public class UpdateObject : IExecutable
    {
        private string _propertyToUpdate;
        private object[] _parameter;
        /// <summary>
        /// Separates name, value and type within one entry, as in "IsValid;false;bool".
        /// </summary>
        private static char[] SINGLE_VALUE = { ';' } ;
        /// <summary>
        /// Separates entries, as in "IsValid;false;bool#SelfRepeating;true;bool".
        /// </summary>
        private static char[] MULTI_VALUE = { '#' };
        private string[] _manyPropertiesToUpdate;

        public object ObjectToUpdate { get; set; }

        public UpdateObject(object ObjectToUpdate, string PropertyChainToUpdate)
        {
            this.ObjectToUpdate = ObjectToUpdate;
            // Leaves _propertyToUpdate null, which is how Execute selects chain mode.
            _manyPropertiesToUpdate = PropertyChainToUpdate.Split(MULTI_VALUE);
        }

        public UpdateObject(object ObjectToUpdate, string PropertyToUpdate,
                                string Value, string Type)
        {
            this.ObjectToUpdate = ObjectToUpdate;
            _propertyToUpdate = PropertyToUpdate;
            _parameter = new object[1];
            // Converted here, so a bad int value throws from the constructor rather than from
            // Execute.
            _parameter[0] = CreateInstanceFromString(Value, Type);
        }

        public void Execute()
        {
            if (ObjectToUpdate != null)
            {
                if (_propertyToUpdate != null)
                {
                    UpdateProperty(ObjectToUpdate, _propertyToUpdate, _parameter);
                }
                else
                {
                    // One array is reused for every entry; each Invoke finishes before the slot is
                    // overwritten.
                    object[] parameter = new object[1];
                    foreach (string s in _manyPropertiesToUpdate)
                    {
                        string[] propertyValueType = s.Split(SINGLE_VALUE);
                        // Each entry needs exactly three parts. "IsValid;false", an empty chain,
                        // or a trailing '#' that leaves an empty entry all throw.
                        if (propertyValueType != null && propertyValueType.Length == 3)
                        {
                            parameter[0] = CreateInstanceFromString(propertyValueType[1], propertyValueType[2]);
                            UpdateProperty(ObjectToUpdate, propertyValueType[0], parameter);
                        }
                        else           
                        {
                            throw new System.InvalidOperationException("Property: " + s + " is invalid");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts "int" with int.Parse and "bool" with BooleanHelper.Parse; any other type name,
        /// case included, keeps the text as a string.
        /// </summary>
        private object CreateInstanceFromString(string Value, string Type)
        {
            object ret;
            switch (Type)
            {
                case "int":
                    ret = int.Parse(Value);
                    break;
                case "bool":
                    ret = Util.BooleanHelper.Parse(Value);
                    break;
                default:
                    ret = Value;
                    break;
            }

            return ret;
        }

        private void UpdateProperty(object MyObject, string MyProperty, object[] Value)
        {
            if (MyObject != null)
            {
                // Finds the property through its accessor name, so "IsValid" looks up set_IsValid;
                // a read-only property has none and throws.
                MethodInfo mi = MyObject.GetType().GetMethod("set_" + MyProperty);
                if (mi != null)
                {
                    // Both callers pass ObjectToUpdate as MyObject, so the target is the same
                    // object whose type was searched.
                    mi.Invoke(ObjectToUpdate, Value);
                }
                else
                {
                    throw new System.InvalidOperationException("Property: " + MyProperty + " is invalid");
                }
            }
        }



    }
}
