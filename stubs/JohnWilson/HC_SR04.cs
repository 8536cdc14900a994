// Stand-in for the HC-SR04 ultrasonic sensor driver: pulses the trigger pin and times the echo pin
// on the board; with no echo in time it gives -1.
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.SPOT.Hardware;
using NetduinoHappyHour.Hardware;

namespace JohnWilson
{
    public class HC_SR04 : ISensor
    {
        // The sensor's echo lasts at most 38 ms; sound takes 58 microseconds per centimetre there and back.
        private const int ECHO_TIMEOUT_MS = 40;
        private const double MICROSECONDS_PER_CM = 58.0;

        private OutputPort _trigger;
        private InputPort _echo;

        public HC_SR04(Cpu.Pin triggerPin, Cpu.Pin echoPin)
        {
            Init(echoPin, triggerPin);
        }

        public void Init(Cpu.Pin PinToRead)
        {
            throw new NotSupportedException();
        }

        public void Init(Cpu.Pin PinToRead, Cpu.Pin PinToTrigger)
        {
            _trigger = new OutputPort(PinToTrigger, false);
            _echo = new InputPort(PinToRead, false, Port.ResistorMode.Disabled);
        }

        public string GetSensorType()
        {
            return "range";
        }

        public string GetDescription()
        {
            return "HC-SR04 ultrasonic range finder";
        }

        /// <summary>
        /// The distance in centimetres from the length of the echo pulse, -1 when the echo does not
        /// start or end in time.
        /// </summary>
        public double GetDistance()
        {
            _trigger.Write(true);
            Thread.Sleep(1);
            _trigger.Write(false);

            Stopwatch watch = Stopwatch.StartNew();
            if (!WaitForEcho(true, watch))
            {
                return -1.0;
            }
            watch.Restart();
            if (!WaitForEcho(false, watch))
            {
                return -1.0;
            }
            return watch.Elapsed.TotalMilliseconds * 1000 / MICROSECONDS_PER_CM;
        }

        private bool WaitForEcho(bool level, Stopwatch watch)
        {
            while (_echo.Read() != level)
            {
                if (watch.ElapsedMilliseconds > ECHO_TIMEOUT_MS)
                {
                    return false;
                }
            }
            return true;
        }

        public void Dispose()
        {
            _trigger.Dispose();
            _echo.Dispose();
        }
    }
}
