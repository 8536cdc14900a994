/*
 * Runs an object, given directly or built by ObjectFactory from a description string, through
 * ThreadProc. ThreadProc calls Execute only when the object implements IExecutable, and logs any
 * exception to SystemStatus as the object name, a semicolon, the message and the stack trace.
 */
using Microsoft.SPOT;


namespace NetduinoHappyHour.Asynchronous
{
    public class ExecuteAsync : BaseAsyncHandler
    {
        private string _objectName = null;
        private object _objectToRun = null;

        public ExecuteAsync() : base()
        {

        }

        public ExecuteAsync(string ObjectName)
            : this()
        {
            _objectName = ObjectName;
            // If the factory finds no class or no matching constructor, this stays null, so
            // ThreadProc does nothing.
            _objectToRun = new Util.ObjectFactory().CreateObjectByNameAndParam(_objectName);
        }

        public ExecuteAsync(object ObjectToRun)
            : this()
        {
            // For types that do not override ToString, this gives the type name.
            _objectName = ObjectToRun.ToString();
            _objectToRun = ObjectToRun;
        }

        public override void ThreadProc()
        {
            try
            {
                if (_objectToRun is IExecutable)
                {
                    ((IExecutable)_objectToRun).Execute();
                }
            }
            catch (System.Exception e)
            {
                Util.SystemStatus.Instance().AddMessage(_objectName + ";"  + e.Message + e.StackTrace);
            }
        }
    }
}
