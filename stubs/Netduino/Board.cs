// Stand-in for the Netduino board's .NET Micro Framework: the simulated board's one table of pin levels.
using System.Collections.Concurrent;
using Microsoft.SPOT.Hardware;

namespace Microsoft.SPOT
{
    /// <summary>
    /// Pin levels of the simulated board: 1 or 0 for a digital pin, 0 to 1023 for an analog one.
    /// A digital pin nobody drove reads high, as a pull-up does; an analog pin reads 0 unless set.
    /// </summary>
    public static class Board
    {
        private static readonly ConcurrentDictionary<Cpu.Pin, int> Levels = new ConcurrentDictionary<Cpu.Pin, int>();

        /// <summary>
        /// Sets the level of a pin. Output ports drive their pins through it, and a test sets an
        /// input level with it.
        /// </summary>
        public static void SetLevel(Cpu.Pin pin, int level)
        {
            Levels[pin] = level;
        }

        internal static bool IsHigh(Cpu.Pin pin)
        {
            return !Levels.TryGetValue(pin, out int level) || level != 0;
        }

        internal static int AnalogLevel(Cpu.Pin pin)
        {
            return Levels.TryGetValue(pin, out int level) ? level : 0;
        }
    }
}
