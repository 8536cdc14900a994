// Stand-in for the MicroLiquidCrystal display library: a 16x2 character display that sends each
// command and character through its transfer provider and prints its two lines after each Write.
using System;

namespace MicroLiquidCrystal
{
    public class Lcd
    {
        private const byte CLEAR = 0x01;
        private const byte ENTRY_MODE_LEFT_TO_RIGHT = 0x06;
        private const byte DISPLAY_ON = 0x0C;
        private const byte FUNCTION_SET_TWO_LINES = 0x28;
        private const byte EIGHT_BIT_MODE = 0x10;
        private const byte SET_ADDRESS = 0x80;
        private const byte SECOND_LINE_ADDRESS = 0x40;

        private readonly ILcdTransferProvider _provider;
        private char[][] _lines = new char[0][];
        private int _column;
        private int _row;

        public Lcd(ILcdTransferProvider provider)
        {
            _provider = provider;
        }

        public void Begin(int columns, int lines)
        {
            _lines = new char[lines][];
            for (int i = 0; i < lines; i++)
            {
                _lines[i] = new char[columns];
            }
            SendCommand((byte)(_provider.FourBitMode ? FUNCTION_SET_TWO_LINES : FUNCTION_SET_TWO_LINES | EIGHT_BIT_MODE));
            SendCommand(DISPLAY_ON);
            SendCommand(ENTRY_MODE_LEFT_TO_RIGHT);
            Clear();
        }

        public void Clear()
        {
            SendCommand(CLEAR);
            foreach (char[] line in _lines)
            {
                for (int i = 0; i < line.Length; i++)
                {
                    line[i] = ' ';
                }
            }
            _column = 0;
            _row = 0;
        }

        public void SetCursorPosition(int column, int row)
        {
            SendCommand((byte)(SET_ADDRESS | (column + row * SECOND_LINE_ADDRESS)));
            _column = column;
            _row = row;
        }

        /// <summary>
        /// Unlike the library's Lcd, which only sends the bytes to the display, this stub also
        /// keeps a copy of each line, dropping characters past its end, and prints every line to
        /// the console after each Write.
        /// </summary>
        public void Write(string text)
        {
            foreach (char c in text)
            {
                _provider.Send((byte)c, true, true);
                if (_row < _lines.Length && _column < _lines[_row].Length)
                {
                    _lines[_row][_column] = c;
                }
                _column++;
            }
            foreach (char[] line in _lines)
            {
                Console.WriteLine("LCD |" + new string(line) + "|");
            }
        }

        private void SendCommand(byte command)
        {
            _provider.Send(command, false, true);
        }
    }
}
