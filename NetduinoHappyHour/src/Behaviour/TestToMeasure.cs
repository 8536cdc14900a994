/*
 * Holds hardware test routines for serial reading, serial command exchange, drive commands, the
 * LCD transfer providers, battery calibration and I2C address probing. Execute runs only
 * TestExceptionHandling, which logs a message and then always throws, so the exception leaves
 * Execute before the sleep loop is reached. The serial tests open COM1 at 115200 baud and time
 * their readers with DateTime ticks, which are 100 ns units. Timing results are kept only in
 * locals.
 */
using System;
using System.Threading;
using Microsoft.SPOT.Hardware;
using NetduinoHappyHour.Hardware;
using NetduinoHappyHour.Asynchronous;
using NetduinoHappyHour.Util;
using SecretLabs.NETMF.Hardware.Netduino;
using System.IO.Ports;
using System.Text;
using MicroLiquidCrystal;


namespace NetduinoHappyHour.Behaviour
{
    public class TestToMeasure : BaseBehaviour, IExecutable
    {
        public void Execute()
        {
            // Throws every time, so the loop below is never reached and the caller receives the
            // exception.
            TestExceptionHandling();
            while (true)
            {
                Thread.Sleep(1000);
            }
        }

        private void TestExceptionHandling()
        {
            SystemStatus.Instance().AddMessage("Hallo test exception!");
            throw new Exception("Hallo test exception!");
        }

        /// <summary>
        /// Consumes the first nonempty line with ReadLine, then times ReadCommandLine over and
        /// over, forever.
        /// </summary>
        private void TestReadCommandLine()
        {
            int COM_SPEED = 115200;
            byte[] IOBuffer = new byte[50];
            string theString;

            SerialPort port = new SerialPort("COM1", COM_SPEED);
            port.Open();

            theString = ReadLine(port);

            while (true)
            {
                long startTicks = DateTime.Now.Ticks;
                theString = ReadCommandLine(port);
                long endTicks = DateTime.Now.Ticks;
                // A difference of 20000 ticks, for example, is 2 ms.
                long readCommandLineTicks = endTicks - startTicks;
            }

        }

        /// <summary>
        /// Polls BytesToRead, sleeps 2 ms while nothing waits, and appends each chunk at offset
        /// all. It stops when the last byte received so far is LF (10) or CR (13). The buffer
        /// starts zeroed, so the first check always enters the loop. For example, "go\r" arriving
        /// in one chunk gives all = 3 and max = 2, and IOBuffer[2] = 13 ends the loop.
        /// </summary>
        private string ReadCommandLine(SerialPort port)
        {
            byte[] IOBuffer = new byte[100];
            string theString;
            char[] trimChars = { '\n', '\r' };

            int received = 0;
            int all = 0;
            int max = 0;
            while ((IOBuffer[max] != 10) && (IOBuffer[max] != 13))
            {
                received = port.BytesToRead;
                if (received == 0)
                {
                    Thread.Sleep(2);
                }
                else
                {
                    port.Read(IOBuffer, all, received);
                    all = all + received;
                    max = all - 1;
                }
            }
            // A total of one byte that ends the line is a lone CR or LF, such as the LF after a
            // CR, so the method reads the next line instead.
            if (all == 1) { return  ReadCommandLine(port); };
            theString = new string(System.Text.Encoding.UTF8.GetChars(IOBuffer, 0, all));
            // Removes CR and LF from both ends, so "go\r" becomes "go".
            return theString.Trim(trimChars);
        }


        /// <summary>
        /// Reads from one open port, once per method: a raw 50-byte Read, then ReadLine,
        /// ReadLineNew and ReadCommandLine, timing each. Each reader consumes input that follows
        /// what the previous one took.
        /// </summary>
        private void TestComReading()
        {

            int COM_SPEED = 115200;
            byte[] IOBuffer = new byte[50];
            string theString;
            SerialPort port = new SerialPort("COM1", COM_SPEED);
            port.Open();

            theString = ReadLine(port);


            long startTicks = DateTime.Now.Ticks;

            port.Read(IOBuffer, 0, IOBuffer.Length);
            // Decodes all 50 bytes, including any zero bytes that Read did not fill.
            theString = new string(System.Text.Encoding.UTF8.GetChars(IOBuffer));

            long endTicks = DateTime.Now.Ticks;
            long readTicks = endTicks - startTicks;

            startTicks = DateTime.Now.Ticks;

            theString = ReadLine(port);
            endTicks = DateTime.Now.Ticks;
            long readLineTicks = endTicks - startTicks;

            startTicks = DateTime.Now.Ticks;
            theString = ReadLineNew(port);
            endTicks = DateTime.Now.Ticks;
            long readLineNewTicks = endTicks - startTicks;

            startTicks = DateTime.Now.Ticks;
            theString = ReadCommandLine(port);
            endTicks = DateTime.Now.Ticks;
            long readCommandLineTicks = endTicks - startTicks;
            port.Close();
        }

        /// <summary>
        /// Reads the first byte with Read, then one byte at a time with ReadByte until CR or LF.
        /// The terminator sits at index i and is left out of the result. For "ok\r", i = 2 and the
        /// method returns "ok". When i == 0, the line was empty and the next line is read.
        /// </summary>
        private string ReadLineNew(SerialPort port)
        {
            byte[] IOBuffer = new byte[100];
            int i = 0;

            port.Read(IOBuffer, i, 1);

            while ((IOBuffer[i] != 10) && (IOBuffer[i] != 13))
            {
                ++i; IOBuffer[i] = (byte)port.ReadByte();
            }
            if (i == 0) { return ReadLineNew(port); };
            return new string(System.Text.Encoding.UTF8.GetChars(IOBuffer, 0, i));
        }

        /// <summary>
        /// Uses a one-byte buffer and adds each byte as one char through Convert.ToChar, so a
        /// multi-byte UTF-8 character becomes several chars. Empty lines, such as the LF after a
        /// CR, are skipped by the recursion.
        /// </summary>
        private string ReadLine(SerialPort port)
        {
            string res = "";
            byte[] IOBuffer = new byte[1];

            port.Read(IOBuffer, 0, IOBuffer.Length);
            while ((IOBuffer[0] != 10) && (IOBuffer[0] != 13))
            {
                res = res + Convert.ToChar(IOBuffer[0]);
                port.Read(IOBuffer, 0, IOBuffer.Length);
            }
            if (res.Length == 0) { return ReadLine(port); };
            return res;
        }




        /// <summary>
        /// Sends two command strings, each followed by a CR byte (13), and reads the replies into a
        /// 50-byte buffer: three reads after the first string, two after the second. The decoded
        /// replies are only held in theString, and the method then sleeps forever.
        /// </summary>
        private void TestBtm222()
        {
            int COM_SPEED = 115200;
            string SET_BTM_NAME = "ATL5";
            byte[] OutBuffer;
            byte[] IOBuffer = new byte[50];
            string theString;
            SerialPort port = new SerialPort("COM1", COM_SPEED);
            port.Open();

            bool canWrite = port.CanWrite;
            //TXD
            OutBuffer = System.Text.Encoding.UTF8.GetBytes("ATL?");
            port.Write(OutBuffer, 0, OutBuffer.Length);

            port.WriteByte(13);
            port.Flush();
            port.Read(IOBuffer, 0, IOBuffer.Length);
            theString = new string(System.Text.Encoding.UTF8.GetChars(IOBuffer));
            port.Read(IOBuffer, 0, IOBuffer.Length);
            theString = new string(System.Text.Encoding.UTF8.GetChars(IOBuffer));
            port.Read(IOBuffer, 0, IOBuffer.Length);
            theString = new string(System.Text.Encoding.UTF8.GetChars(IOBuffer));

            OutBuffer = System.Text.Encoding.UTF8.GetBytes(SET_BTM_NAME);
            port.Write(OutBuffer, 0, OutBuffer.Length);

            port.WriteByte(13);
            port.Flush();
            port.Read(IOBuffer, 0, IOBuffer.Length);
            theString = new string(System.Text.Encoding.UTF8.GetChars(IOBuffer));
            port.Read(IOBuffer, 0, IOBuffer.Length);
            theString = new string(System.Text.Encoding.UTF8.GetChars(IOBuffer));

            while (true)
            {
                Thread.Sleep(1000);
            }

        }

        /// <summary>
        /// Builds a DriveCommandDualAsync with arguments 100, 100 and 9 and executes it on this
        /// thread.
        /// </summary>
        private void TestConstruction()
        {
            const int delay = 9;
            DriveCommandDualAsync distForward = new DriveCommandDualAsync(100, 100, delay);
            distForward.Execute();
        }


        /// <summary>
        /// Starts a left and a right command through separate ExecuteAsync wrappers, with 200 and
        /// delay / 4 = 5 for the left and 100 and delay / 2 = 10 for the right, then waits 500 ms.
        /// </summary>
        private void TestAsyncDrive()
        {
            const int delay = 20;
            DriveCommandLeft distLeft = new DriveCommandLeft(200, delay / 4);
            DriveCommandRight distRight = new DriveCommandRight(100, delay / 2);
            ExecuteAsync ClockLeft = new ExecuteAsync(distLeft);
            ExecuteAsync ClockRight = new ExecuteAsync(distRight);
            ClockLeft.Execute();
            ClockRight.Execute();
            Thread.Sleep(500);
        }

        /// <summary>
        /// Runs CheckBattery(true) once a second, forever.
        /// </summary>
        private void CalibrateCheckBattery()
        {
            var cb = new CheckBattery(true);
            while (true)
            {
                cb.Execute();
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Sends byte 1, with mode and backlight true, through a GPIO transfer provider on D8, D9
        /// and D4–D7 and through an I2C provider.
        /// </summary>
        private void TestTransferProvider()
        {
            MicroLiquidCrystal.ILcdTransferProvider gtp = new MicroLiquidCrystal.GpioLcdTransferProvider(
                        Pins.GPIO_PIN_D8, //RS
                        Pins.GPIO_PIN_D9, //Enable 
                        Pins.GPIO_PIN_D4, //D4
                        Pins.GPIO_PIN_D5, //D5
                        Pins.GPIO_PIN_D6, //D6
                        Pins.GPIO_PIN_D7); //D7

            MicroLiquidCrystal.ILcdTransferProvider I2Ctp = new MicroLiquidCrystal.I2CLcdTransferProvider();
            gtp.Send(1, true, true);
            I2Ctp.Send(1, true, true);
        }

        private void TestDisplayMessage()
        {
            (new DisplayMessage("Hallo Robin")).Execute();
        }

        /// <summary>
        /// Probes I2C addresses upward from the current value at 100 kHz. Each address gets a
        /// one-byte write of 0x80 and a two-byte read, each with a 1000 ms timeout. The first
        /// address whose read moves a nonzero byte count is returned. The outer loop always returns
        /// on its first pass.
        /// </summary>
        public ushort CheckAdress()
        {
            ushort adress = 0x00;
            I2CDevice.Configuration cS;
            I2CDevice i2cS;
            I2CDevice.I2CTransaction[] xactionSendAdress;
            I2CDevice.I2CTransaction[] xactionGetAdress;

            byte[] write = new byte[] { 0x80 };

            byte[] read = new byte[2];
            int resultS = 0;
            int resultQ = 0;
            while(true)
            { 
                for (; adress < 0xffff; adress++)
                { 
                    cS = new Microsoft.SPOT.Hardware.I2CDevice.Configuration(adress, 100);
                    i2cS = new Microsoft.SPOT.Hardware.I2CDevice(cS);
                    xactionSendAdress = new I2CDevice.I2CTransaction[] { I2CDevice.CreateWriteTransaction(write) };
                    xactionGetAdress = new I2CDevice.I2CTransaction[] { I2CDevice.CreateReadTransaction(read) };

                    resultS = i2cS.Execute(xactionSendAdress, 1000);
                    resultQ = i2cS.Execute(xactionGetAdress, 1000);
                    // Execute returns the number of bytes transferred, so nonzero means a device
                    // answered the read.
                    if (resultQ != 0)
                    {
                        i2cS.Dispose();
                        break;
                    }
                    i2cS.Dispose();
                }
            
                // Also reached when the for loop runs out, which returns 0xffff without probing
                // that address.
                return adress; 
            }
        }
    }
}
