/*
 * Reads an analog distance sensor on one pin and turns the raw reading into a distance through a
 * stepwise lookup table. Init builds the table and the input once. GetDistance walks the table
 * from the nearest entry outward and returns the first distance whose threshold the reading
 * exceeds.
 */
using System;
using Microsoft.SPOT.Hardware;
using NetduinoRobot.Common;

namespace NetduinoHappyHour.Hardware
{
    class Sharp2d120x : ISensor
    {
        private SecretLabs.NETMF.Hardware.AnalogInput _inputPort;
        private int[][] _distanceValues =new int[2][];

        /// <summary>
        /// Leaves the input unset, so Init must run before GetDistance, GetDigitalValue or Dispose.
        /// </summary>
        public Sharp2d120x()
        {
        }

        public Sharp2d120x(Cpu.Pin PinToRead)
        {
            Init(PinToRead);
        }

        public void Init(Cpu.Pin PinToRead)
        {
            if (_inputPort == null)
            {
                // Readings fall as the distance grows. A reading of 350 does not exceed 740, 530
                // or 400 but does exceed 340, so GetDistance returns 10; a reading of 175 or lower
                // returns -1.
                _distanceValues[0] = new int[] {740, 530, 400, 340, 300, 260, 230, 210, 190, 180, 175};
                _distanceValues[1] = new int[] { 4, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24 };
                _inputPort = new SecretLabs.NETMF.Hardware.AnalogInput(PinToRead);
            }
        }

		public void Init(Cpu.Pin PinToRead, Cpu.Pin PinToTrigger)
		{
            throw new NotSupportedException();
		}
		
		public string GetSensorType ()
		{
            return "range";
		}
		
		public string GetDescription ()
		{
            return "Sharp 2d 120x triangulation range detector";
		}
		
		public double GetDistance ()
		{
		    var value = GetDigitalValue();

            for (int i = 0; i < _distanceValues[0].Length; i++)
            {
                if (_distanceValues[0][i] < value)
                {
                    return _distanceValues[1][i];
                }
            }
			return -1.0;
		}
		
		public int GetDigitalValue ()
		{
			return _inputPort.Read();
		}
		
		public void Dispose()
		{
            _inputPort.Dispose();		
		}
    }
}
