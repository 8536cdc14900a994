/*
 * Creates range sensors: by default an HC_SR04 on D2 and D3; otherwise a class named at runtime,
 * built by ObjectFactory and then initialised with one read pin, or with a read pin and a trigger
 * pin.
 */
using Microsoft.SPOT.Hardware;
using NetduinoHappyHour.Util;
using NetduinoRobot.Common;

using SecretLabs.NETMF.Hardware.Netduino;
using JohnWilson;

namespace NetduinoHappyHour.Hardware
{
    class SensorFactory
    {
        public static ISensor Instance()
        {
           return new HC_SR04 (Pins.GPIO_PIN_D2, Pins.GPIO_PIN_D3);
		}

		public static ISensor Instance(string ClassName, Cpu.Pin PinToRead)
		{
			ISensor sensor;
			NetduinoHappyHour.Util.ObjectFactory objFactory = new ObjectFactory ();
			// A class that is not an ISensor makes this cast throw InvalidCastException.
			sensor = (ISensor)objFactory.CreateObjectByNameAndParam (ClassName);
			sensor.Init (PinToRead);

			return sensor;
		}

		public static ISensor Instance(string ClassName, Cpu.Pin PinToRead, Cpu.Pin PinToTrigger)
		{
			ISensor sensor;
			NetduinoHappyHour.Util.ObjectFactory objFactory = new ObjectFactory ();
			sensor = (ISensor)objFactory.CreateObjectByNameAndParam (ClassName);
			// Sharp2d120x rejects this two-pin Init with NotSupportedException.
			sensor.Init (PinToRead, PinToTrigger);

			return sensor;
		}
    }
}
