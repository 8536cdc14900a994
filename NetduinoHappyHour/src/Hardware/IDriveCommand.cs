namespace NetduinoHappyHour.Hardware
{
    /// <summary>
    /// A command that drives the motors; it runs like any other executable command.
    /// </summary>
    public interface IDriveCommand : IExecutable
    {
    }
}
