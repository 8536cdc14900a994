using System;
using NetduinoRobot.Common;
using Windows.Devices.Sensors;

namespace ControlCenter.Sensors
{
    /// <summary>
    /// Reads the tablet's tilt sensor and keeps the last angles, in degrees, each passed through
    /// a filter of its own.
    /// </summary>
    public class DeviceReader
    {
        private Inclinometer _sensor;
        private Filter _filterX;
        private Filter _filterY;
        private Filter _filterZ;

        public float XValue { get; private set; }
        public float YValue { get; private set; }
        public float ZValue { get; private set; }

        /// <summary>
        /// Throws when the device has no tilt sensor.
        /// </summary>
        public DeviceReader(Filter.FilterType Type)
        {
            _sensor = Inclinometer.GetDefault();
            if (_sensor == null)
            {
                throw new InvalidOperationException("No tilt sensor found");
            }
            _filterX = new Filter(Type);
            _filterY = new Filter(Type);
            _filterZ = new Filter(Type);
        }

        /// <summary>
        /// Takes one sample of the three angles.
        /// </summary>
        public void DoReading()
        {
            InclinometerReading reading = _sensor.GetCurrentReading();
            XValue = _filterX.DoFiltering(reading.PitchDegrees);
            YValue = _filterY.DoFiltering(reading.RollDegrees);
            ZValue = _filterZ.DoFiltering(reading.YawDegrees);
        }
    }
}
