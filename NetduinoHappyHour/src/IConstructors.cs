/*
 * Lets a type report its constructor signatures as text.
 */
namespace NetduinoHappyHour
{
    public interface IConstructors
    {
        string[] GetConstructors();
    }
}
