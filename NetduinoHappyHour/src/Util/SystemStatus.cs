using System;
using System.Text;

namespace NetduinoHappyHour.Util
{
    /// <summary>
    /// Shared status log, kept to about 4000 characters by dropping the oldest text.
    /// </summary>
    class SystemStatus
    {
        private static SystemStatus _instance = null;
        private StringBuilder _builder = new StringBuilder();
        private string _defaultMessage = "nothing special";
        private int _maxMessageSize = 4000;

        private SystemStatus()
        {

        }

        public void AddMessage(string Message)
        {
            // Drops as many leading characters as the new message and the line break AppendLine
            // adds take, or the whole log when the message is longer than it.
            if ((_builder.Length + Message.Length + Environment.NewLine.Length) > _maxMessageSize)
            {
                _builder.Remove(0, Math.Min(_builder.Length, Message.Length + Environment.NewLine.Length));
            }

            _builder.AppendLine(Message);
        }

        public string GetMessage()
        {
            // An empty log reports the default text instead of an empty string.
            if (_builder.Length > 0)
            {
                return _builder.ToString();
            }
            else
            {
                return _defaultMessage;
            }
        }
        
        public void Clear()
        {
            _builder.Clear();
        }

        public static SystemStatus Instance()
        {
            if (_instance == null)
            {
                _instance = new SystemStatus();
            }
            return _instance;
        }
    }
}
