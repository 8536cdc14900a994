/*
 * Holds the robot's settings in one instance that is created on first use. These cover timing and
 * distance numbers, drive and display choices, serial port settings and fixed pin assignments. It
 * also keeps a table of claimed pins, keyed by pin with the claiming class name as the value,
 * which the hardware classes use to keep a pin from being used twice. ReadSystemConfig lists the
 * property getters through reflection.
 */
using System;
using Microsoft.SPOT.Hardware;
using SecretLabs.NETMF.Hardware.Netduino;

namespace NetduinoHappyHour.Hardware
{
    public class SystemConfig
    {
        private static SystemConfig _instance = null;

        public enum Display
        {
            None,
            I2C,
            Parallel,
            All
        }

        //
        //value field
        //
        public int MinDelayStepper { get; set; }
        /// <summary>
        /// The default step duration in milliseconds for DriveCommandSingle.
        /// </summary>
        public int DelayStepper { get; set; }
        public int Turn90 { get; set; }
        public int Rotate90 { get; set; }
        public int WheelRotation { get; set; }
        /// <summary>
        /// While true, each DriveCommandDC construction tries the shield setup.
        /// </summary>
        public bool UseAdaFruitForDcMotorDriving { get; set; }
        public bool UseStepperDriving { get; set; }
        /// <summary>
        /// Starts as I2C; DisplayMessage sets it to None when display setup fails.
        /// </summary>
        public Display DisplayType { get; set; } 
        public string ComPortName { get; set; }
        public int ComPortSpeed { get; set; }
        /// <summary>
        /// Maps each pin to the name of the class that registered it.
        /// </summary>
        private System.Collections.Hashtable _pinTable = new System.Collections.Hashtable();

        //
        // Pin settings
        //
        public readonly Cpu.Pin StepperClockLeft = Pins.GPIO_PIN_D11;
        /// <summary>
        /// Being readonly, these pins cannot be reassigned at runtime, unlike the properties above.
        /// </summary>
        public readonly Cpu.Pin StepperDirectionLeft = Pins.GPIO_PIN_D10;
        public readonly Cpu.Pin StepperClockRight = Pins.GPIO_PIN_D13;
        public readonly Cpu.Pin StepperDirectionRight = Pins.GPIO_PIN_D12;
        public readonly Cpu.Pin DCMotorPwmLeft = Pins.GPIO_PIN_D6;
        public readonly Cpu.Pin DCMotorPwmRight = Pins.GPIO_PIN_D5;

        private SystemConfig()
        {
            MinDelayStepper = 1;
            DelayStepper = 10;
            Turn90 = 1218;
            Rotate90 = 112;
            WheelRotation = 200;
            UseAdaFruitForDcMotorDriving = true;
            UseStepperDriving = true;
            DisplayType = Display.I2C;
            ComPortName = "COM1";
            ComPortSpeed = 9600;
        }

        public static SystemConfig Instance()
        {
            if (_instance == null)
            {
                _instance = new SystemConfig();
            }
            return _instance;
        }

        /// <summary>
        /// Throws InvalidOperationException whenever the pin is already taken, naming both classes,
        /// even when the same class registers it twice.
        /// </summary>
        public void RegisterPin(Cpu.Pin pin, string registrator)
        {
            if (!_pinTable.Contains(pin))
            {
                _pinTable.Add(pin, registrator);
            }
            else
            {
                throw new InvalidOperationException(registrator + " tried to register pin " +
                                                    pin.ToString() + " already in use by " + _pinTable[pin] + " !");
            }
        }

        /// <summary>
        /// Removes the pin whoever owns it; a pin that was never registered is ignored.
        /// </summary>
        public void DeregisterPin(Cpu.Pin pin)
        {
            _pinTable.Remove(pin);
        }

        /// <summary>
        /// Removes the pin only while it is registered by registrator.
        /// </summary>
        public void DeregisterPin(Cpu.Pin pin, string registrator)
        {
            // For an unregistered pin the lookup gives null, Equals returns false, and nothing is
            // removed.
            if (registrator.Equals(_pinTable[pin]))
            {
                _pinTable.Remove(pin);
            }
        }

        public bool IsPinRegistered(Cpu.Pin pin)
        {
            return _pinTable.Contains(pin);
        }
    }
	}
