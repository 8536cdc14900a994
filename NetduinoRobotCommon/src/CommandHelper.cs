using System.Text;

namespace NetduinoRobot.Common
{
    /// <summary>
    ///  Helps to serialize commands
    ///  to be sent over serial port
    /// </summary>
    public class CommandHelper
    {

        #region Fields

        /// <summary>
        /// Command separator char
        /// </summary>
        public static readonly char CommandSeparator = '#';

        /// <summary>
        /// Parameter separator char
        /// </summary>
        public static readonly char ParameterSeparator = ';';

        /// <summary>
        /// Parameter separator for description ie. X,Y coords
        /// </summary>
        public static readonly char ParameterSeparatorDescription = ',';

        /// <summary>
        /// Parameter separator for multiple values for single parameter
        /// </summary>
        public static readonly char ParameterSeparatorMultiValue = '#';

        /// <summary>
        /// Length of the start tag with magic numbers of 5 digit length
        /// like <cmd len=00054>
        /// </summary>
        private readonly int StartTagLength = 15;

        private readonly int EndTagLength = 6;

        private readonly string EndTag = "</cmd>";

        private readonly string StartTagPrefix = "<cmd len=";


        #endregion //Fields

        #region Methods
        /// <summary>
        /// Wraps the command string in envelope format.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public string CreateEnvelope(string command)
        {
            StringBuilder sb = new StringBuilder();
            // The total counts the whole envelope in bytes: 15 for the start tag, 6 for the end tag,
            // plus the command's UTF-8 bytes. For example, "AB" gives 2 + 15 + 6 = 23, and the
            // result is "<cmd len=00023>AB</cmd>".
            int bytesTotal = Encoding.UTF8.GetBytes(command).Length + StartTagLength + EndTagLength;
            sb.Append(StartTagPrefix);
            // These checks pad the length to the five digits the reader expects. 23 passes all
            // three checks and becomes "00023". The smallest possible total is 21, so a value
            // below 10 never needs a fourth zero.
            if (bytesTotal < 10000)
            {
                sb.Append('0');
            }
            if (bytesTotal < 1000)
            {
                sb.Append('0');
            }
            if (bytesTotal < 100)
            {
                sb.Append('0');
            }
            // StartTagLength only holds if this prints exactly five digits.
            sb.Append(bytesTotal);
            sb.Append('>');
            sb.Append(command);
            sb.Append(EndTag);
            return sb.ToString();
        }

        #endregion //Methods
    }
}
