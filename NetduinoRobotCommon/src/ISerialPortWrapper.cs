namespace NetduinoRobot.Common
{
    /// <summary>
    /// Wraps serial port functionality to have better type setup
    /// for multi execution environments ie arm and laptop
    /// </summary>
    public interface ISerialPortWrapper
    {
        bool IsOpen();
        void Open();
        void Close();
        /// <summary>
        /// Returns the number of received bytes waiting to be read. The reader polls this before
        /// every read.
        /// </summary>
        int BytesToRead();
        /// <summary>
        /// Reads up to readLength bytes into cmdBuffer at the offset given.
        /// </summary>
        int Read(byte[] cmdBuffer, int cmdBufferOffset, int readLength);
        void Write(string s);
    }
}
