using System.Threading;

namespace NetduinoHappyHour.Asynchronous
{
    /// <summary>
    /// Runs ThreadProc on a thread of its own, so Execute returns at once.
    /// </summary>
    public abstract class BaseAsyncHandler : IExecutable
    {
        public abstract void ThreadProc();

        public void Execute()
        {
            new Thread(ThreadProc).Start();
        }
    }
}
