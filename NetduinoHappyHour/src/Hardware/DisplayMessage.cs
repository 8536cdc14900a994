/*
 * Shows up to two lines of text on a 16x2 character LCD, reached either over I2C or over a
 * parallel GPIO bus as SystemConfig chooses. The first construction builds one static Lcd that
 * every later instance shares, and claims its pins in SystemConfig's pin table. If that setup
 * fails, the display type is set to None for the rest of the run. Execute clears the screen and
 * writes both stored lines, each cut to fit; with a display type of None or no Lcd it does
 * nothing. Clear blanks the screen and leaves the stored text as it is.
 */
using System;
using MicroLiquidCrystal;
using NetduinoHappyHour.Util;
using SecretLabs.NETMF.Hardware.Netduino;

namespace NetduinoHappyHour.Hardware
{
    public class DisplayMessage : IExecutable
    {
        /// <summary>
        /// Number of rows; Begin gets COLUMN_SIZE first and this second, which sets up 16 columns
        /// by 2 rows.
        /// </summary>
        private const int LINE_SIZE = 2;
        private const int COLUMN_SIZE = 16;
        /// <summary>
        /// Static, so the provider and Lcd are built once and shared by all instances.
        /// </summary>
        private static ILcdTransferProvider _lcdProvider = null;
        private static Lcd _lcd = null;
        public string TextLine1 { get; set; }
        public string TextLine2 { get; set; }

        /// <summary>
        /// A null single line shows "NoMessage", and a line longer than the display goes on over
        /// the second line.
        /// </summary>
        public DisplayMessage(string line1)
            : this(line1, "")
        {
            // The chained two-argument constructor has already run with the null text, so hardware
            // setup never depends on the text.
            if (line1 == null)
            {
                TextLine1 = line1 = "NoMessage";
            }

            // With a 20-character line1, TextLine1 gets the first 16 characters and TextLine2 the
            // last 4; Execute shortens a still longer TextLine2 to its first 14 plus "..".
            if (line1.Length > COLUMN_SIZE)
            {
                TextLine1 = line1.Substring(0, COLUMN_SIZE);
                TextLine2 = line1.Substring(COLUMN_SIZE);
            }
        }

        public DisplayMessage(string line1, string line2)
        {
            TextLine1 = line1;
            TextLine2 = line2;

            // Setup runs once per program run: an existing _lcd or a display type of None skips
            // it, and a failure below sets None, so setup is not retried.
            if (_lcd == null && SystemConfig.Instance().DisplayType != SystemConfig.Display.None)
            {
                try
                {
                    if (SystemConfig.Instance().DisplayType == SystemConfig.Display.I2C)
                    {
                        // RegisterPin throws InvalidOperationException when another class already
                        // holds the pin, and that lands in the catch below.
                        SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_A4, GetType().Name);
                        SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_A5, GetType().Name);
                        _lcdProvider = new I2CLcdTransferProvider();
                    }

                    if (SystemConfig.Instance().DisplayType == SystemConfig.Display.Parallel)
                    {
                        SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_D4, GetType().Name);
                        SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_D5, GetType().Name);
                        SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_D6, GetType().Name);
                        SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_D7, GetType().Name);
                        SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_D8, GetType().Name);
                        SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_D9, GetType().Name);
                        _lcdProvider = new GpioLcdTransferProvider(Pins.GPIO_PIN_D8, Pins.GPIO_PIN_D9, Pins.GPIO_PIN_D4,
                            Pins.GPIO_PIN_D5, Pins.GPIO_PIN_D6, Pins.GPIO_PIN_D7);
                    }
                    _lcd = new Lcd(_lcdProvider);
                    // Begin takes the column count first and then the row count.
                    _lcd.Begin(COLUMN_SIZE, LINE_SIZE);
                }
                catch (Exception ex)
                {
                    // On any failure the pins this display holds for the configured type are
                    // released and the display is switched off for good, so later messages are
                    // silently dropped.
                    SystemStatus.Instance().AddMessage("Error initializing Display, set Display.None" + ex);
                    if (SystemConfig.Instance().DisplayType == SystemConfig.Display.I2C)
                    {
                        // This DeregisterPin removes a pin only while this class owns it, so a pin
                        // that made RegisterPin throw stays with its first owner.
                        SystemConfig.Instance().DeregisterPin(Pins.GPIO_PIN_A4, GetType().Name);
                        SystemConfig.Instance().DeregisterPin(Pins.GPIO_PIN_A5, GetType().Name);
                    }

                    if (SystemConfig.Instance().DisplayType == SystemConfig.Display.Parallel)
                    {
                        SystemConfig.Instance().DeregisterPin(Pins.GPIO_PIN_D4, GetType().Name);
                        SystemConfig.Instance().DeregisterPin(Pins.GPIO_PIN_D5, GetType().Name);
                        SystemConfig.Instance().DeregisterPin(Pins.GPIO_PIN_D6, GetType().Name);
                        SystemConfig.Instance().DeregisterPin(Pins.GPIO_PIN_D7, GetType().Name);
                        SystemConfig.Instance().DeregisterPin(Pins.GPIO_PIN_D8, GetType().Name);
                        SystemConfig.Instance().DeregisterPin(Pins.GPIO_PIN_D9, GetType().Name);
                    }
                    // From here on every constructor skips setup and every Execute returns at
                    // once.
                    SystemConfig.Instance().DisplayType = SystemConfig.Display.None;
                }
            }
        }

		public void Execute ()
		{
			if (SystemConfig.Instance().DisplayType == SystemConfig.Display.None || _lcd == null)
			{
				return;
			}


            // Clearing first keeps a shorter new text from leaving old characters behind.
            _lcd.Clear();
            _lcd.SetCursorPosition(0, 0);
            _lcd.Write(PrepareDisplayValue(TextLine1));
            _lcd.SetCursorPosition(0, 1);
            _lcd.Write(PrepareDisplayValue(TextLine2));
		}

        /// <summary>
        /// Fits a value to one row: null gives an empty string, up to 16 characters pass unchanged,
        /// and longer values become their first 14 characters plus "..", so 17 or 40 characters
        /// both show as 16.
        /// </summary>
        private string PrepareDisplayValue(string value)
        {
            if (value == null)
            {
                return "";
            }

            if (value.Length > COLUMN_SIZE)
            {
                return value.Substring(0, COLUMN_SIZE - 2) + "..";
            }

            return value;
        }

        /// <summary>
        /// Works whatever DisplayType says, as long as an Lcd was built, and leaves TextLine1 and
        /// TextLine2 untouched.
        /// </summary>
        public void Clear()
        {
            if (_lcd != null)
            {
                _lcd.Clear();
            }
        }
    }
}
