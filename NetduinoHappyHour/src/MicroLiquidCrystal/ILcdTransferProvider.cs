/*
 * Sends a byte to an LCD with mode and backlight flags, and reports through FourBitMode whether
 * four-bit mode is in use.
 */
using Microsoft.SPOT.Hardware; 


namespace MicroLiquidCrystal
{
    public interface ILcdTransferProvider
    {
        void Send(byte data, bool mode , bool backlight);
        bool FourBitMode { get; }

    }
}
