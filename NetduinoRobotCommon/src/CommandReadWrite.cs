using System;
using System.Text;
using NetduinoRobot.Common;
using System.Threading;

namespace NetduinoRobot.Common
{
    /// <summary>
    /// Class handles the communication between the main gateway computer and the Robot.
    /// Supports additional abstraction - so the Reader/Writter might be over serial com, bluetooth or ethernet.
    /// </summary>
    public class CommandReadWrite
    {
        /// <summary>
        /// Underlying serial port reader wraper
        /// </summary>
        ISerialPortWrapper _serialPortWraper = null;

        /// <summary>
        /// Serializes the commands so they can be sent over serial port
        /// </summary>
        CommandHelper _commandHelper = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="wrapper"></param>
        public CommandReadWrite(ISerialPortWrapper wrapper)
        {
            _serialPortWraper = wrapper;
            _commandHelper = new CommandHelper();
            // The port is opened here, and the read and write calls reopen it if it has closed
            // since.
            _serialPortWraper.Open();
        }


        /// <summary>
        /// Blocks the execution until full command is read.
        /// </summary>
        /// <returns></returns>
        public string ReadXmlCommand()
        {
            //cmd buffer
            byte[] cmdBuffer = new byte[1];

            //<cmd len=00032>
            int sizeOffset = 8;
            // These are the 14 bytes that follow the '<' already read, as in "cmd len=00032>".
            // With the '<' they match the writer's 15-byte start tag.
            int startTagLength = 14;
            int sizeLength = 5;
            int closeTagLength = 6;

            byte[] startTagBuffer = new byte[startTagLength];
            byte[] cmdBytesBuffer;

            string readString = null;
            int cmdLength = 0, cmdBytesLength = 0;


            if (!_serialPortWraper.IsOpen())
            {
                _serialPortWraper.Open();
            }

            // Loop till command start character is read from comm port
            _serialPortWraper.Read(cmdBuffer, 0, 1);
            // Bytes before a '<' are dropped one at a time. This lets the reader resynchronise
            // after noise or a partial command.
            while (cmdBuffer[0] != '<')
            {
                Thread.Sleep(2);
                _serialPortWraper.Read(cmdBuffer, 0, 1);
            }

            // Loop until full length of start tag is read
            while (_serialPortWraper.BytesToRead() < startTagLength)
            {
                Thread.Sleep(2);
            }

            //read the rest of the start tag
            _serialPortWraper.Read(startTagBuffer, 0, startTagLength);
            // Offset 8 skips "cmd len=" and lands on the five length digits.
            readString = new string(Encoding.UTF8.GetChars(startTagBuffer, sizeOffset, sizeLength));

            //<cmd len=00032>
            //         -----
            //EX: '00032' size value to string and convert to int
            cmdLength = Int32.Parse(readString);

            //remove start tag length and the '<' char that has been read already
            cmdBytesLength = cmdLength - (startTagLength + 1);

            //the rest of the command must hold at least the close tag
            if (cmdBytesLength < closeTagLength)
            {
                throw new Exception("Invalid command length: " + readString);
            }

            //alloc memory for the cmd size including the close tag
            cmdBytesBuffer = new byte[cmdBytesLength];

            // Loop until full length of the command is in receive buffer
            while (_serialPortWraper.BytesToRead() < cmdBytesLength)
            {
                Thread.Sleep(2);
            }

            // Read command
            _serialPortWraper.Read(cmdBytesBuffer, 0, cmdBytesLength);
            // The close tag is read off the port but left out of the returned text.
            readString = new string(Encoding.UTF8.GetChars(cmdBytesBuffer, 0, cmdBytesLength - closeTagLength));
            return readString;
        }

        /// <summary>
        /// Method writes command to underlying serial port stream in a synchronized way.
        /// </summary>
        /// <param name="command"></param>
        public void WriteXmlCommand(string command)
        {
            // Writing does not wait for the peer. The envelope is sent as soon as it is built.
            if (!_serialPortWraper.IsOpen())
            {
                _serialPortWraper.Open();
            }
            string cmd = _commandHelper.CreateEnvelope(command);
            _serialPortWraper.Write(cmd);
        }

        /// <summary>
        /// Closes the underlying serial port; a later read or write opens it again.
        /// </summary>
        public void Close()
        {
            _serialPortWraper.Close();
        }





    }
}
