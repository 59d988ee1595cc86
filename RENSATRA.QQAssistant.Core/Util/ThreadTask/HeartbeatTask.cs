using System;
using System.Threading;

namespace RENSATRA.QQAssistant.Core.Util.ThreadTask
{
    /// <summary>
    /// Calls beat on a background thread, at once and then every interval, until beat returns
    /// false or Stop is called. Stop does not wait for the thread, so beat may call it.
    /// </summary>
    public class HeartbeatTask
    {
        private readonly ManualResetEvent stopped = new ManualResetEvent(false);

        public HeartbeatTask(Func<bool> beat, int interval)
        {
            Thread thread = new Thread(() =>
            {
                while (!stopped.WaitOne(0) && beat() && !stopped.WaitOne(interval))
                {
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            stopped.Set();
        }
    }
}
