/*
 * Two single-method contracts: one runs an action, one returns a response message.
 */
namespace NetduinoHappyHour
{
    public interface IInteractionResponseMessage
    {
        string ResponseMessage();
    }

    public interface IExecutable
    {
        void Execute();
    }
}
