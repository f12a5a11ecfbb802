using System;
using System.Threading;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// Calls back after the interval, and every interval after that when repeating; Dispose stops
    /// it for good.
    /// </summary>
    public class SOLNOTECTimer : IDisposable
    {
        private readonly Timer _Timer;

        public SOLNOTECTimer(Action callback, int interval, bool repeat, bool start)
        {
            _Timer = new Timer(state => callback(), null, start ? interval : Timeout.Infinite, repeat ? interval : Timeout.Infinite);
        }

        public void Dispose()
        {
            _Timer.Dispose();
        }
    }
}
