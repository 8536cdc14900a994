// Stand-in for the tablet's tilt sensor (Windows.Devices.Sensors.Inclinometer): reads the angles
// "x y z" in degrees from the text file named by the environment variable TILT_SENSOR_FILE, anew at
// each reading. With the variable unset or the file missing there is no sensor.
using System;
using System.Globalization;
using System.IO;

namespace Windows.Devices.Sensors
{
    public class Inclinometer
    {
        private readonly string _file;

        private Inclinometer(string file)
        {
            _file = file;
        }

        /// <summary>
        /// The tablet's tilt sensor, or null when it has none.
        /// </summary>
        public static Inclinometer GetDefault()
        {
            string file = Environment.GetEnvironmentVariable("TILT_SENSOR_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return null;
            }
            return new Inclinometer(file);
        }

        public InclinometerReading GetCurrentReading()
        {
            string[] angles = File.ReadAllText(_file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            return new InclinometerReading(float.Parse(angles[0], CultureInfo.InvariantCulture),
                float.Parse(angles[1], CultureInfo.InvariantCulture),
                float.Parse(angles[2], CultureInfo.InvariantCulture));
        }
    }

    public class InclinometerReading
    {
        public float PitchDegrees { get; private set; }
        public float RollDegrees { get; private set; }
        public float YawDegrees { get; private set; }

        public InclinometerReading(float pitchDegrees, float rollDegrees, float yawDegrees)
        {
            PitchDegrees = pitchDegrees;
            RollDegrees = rollDegrees;
            YawDegrees = yawDegrees;
        }
    }
}
