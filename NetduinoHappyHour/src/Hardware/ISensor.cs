/*
 * Declares a distance sensor contract: initialize with a read pin and optional trigger pin,
 * describe itself, read distance, dispose.
 */
using Microsoft.SPOT.Hardware;

namespace NetduinoHappyHour.Hardware
{
    public interface ISensor
    {
        void Init(Cpu.Pin PinToRead);
        void Init(Cpu.Pin PinToRead, Cpu.Pin PinToTrigger);
        string GetSensorType();
        string GetDescription();
        double GetDistance();
        void Dispose();
    }
}
