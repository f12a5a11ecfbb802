using System;
using System.Threading;
using System.Timers;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// An analog value that is driven by digital raise / lower presses or ramped to a target.
    /// </summary>
    public class SOLNOTECAnalog : IDisposable
    {
        #region Analog 16 Bit Constants
        /// <summary>
        /// The zero percent value when using Crestron's definition
        /// </summary>
        public const ushort Crestron0Percent = 0;

        /// <summary>
        /// The one percent value when using Crestron's definition
        /// </summary>
        public const ushort Crestron1Percent = 658;

        /// <summary>
        /// The 99 percent value when using Crestron's definition
        /// </summary>
        public const ushort Crestron99Percent = 65142;

        /// <summary>
        /// The 100 percent value when using Crestron's definition
        /// </summary>
        public const ushort Crestron100Percent = 65535;
        #endregion Analog 16 Bit Constants

        #region Variables
        /// <summary>
        /// The onAnalog event is raised when the final analog value is changed.
        /// </summary>
        public event SOLNOTECAnalogChanged onAnalog;

        /// <summary>
        /// The onException event is raised when the driver has an exception
        /// </summary>
        public Action<string, Exception> onException;

        /// <summary>
        /// The constructed lowest value that ushortValue can take.  This defaults to 0.
        /// </summary>
        public ushort Min { get; set; }

        /// <summary>
        /// The constructed highest value that ushortValue can take.  This defaults to 100.
        /// </summary>
        public ushort Max { get; set; }

        /// <summary>
        /// The analog channel increment timer that is used as rake the analog from Lower to Raise.
        /// This defaults to 100.
        /// </summary>
        public ushort incrementTimer { get; set; }

        /// <summary>
        /// The analog channel start timer that is used as rake the analog from Lower to Raise.
        /// This defaults to 250.
        /// </summary>
        public ushort startTimer { get; set; }

        /// <summary>
        /// A thread safe property that wraps the _ushortValue
        /// </summary>
        public ushort uShortValue
        {
            get
            {
                lock (dataLocker)
                    return _ushortValue;
            }
            set
            {
                lock (dataLocker)
                    _ushortValue = value;
            }
        }

        private ushort _ushortValue;
        private System.Timers.Timer _Timer;
        private int _Action;
        private int _Counter;
        private int _Previous;
        private int _Publish;
        private readonly object dataLocker = new object();
        #endregion Variables

        #region Housekeeping
        /// <summary>
        /// Defaults are a 0..100 percent scale, a 250 ms delay before repeating, and then one step
        /// every 100 ms.
        /// </summary>
        public SOLNOTECAnalog()
        {
            Min = 0;
            Max = 100;
            incrementTimer = 100;
            startTimer = 250;
        }

        /// <summary>
        /// Return a nice read for the current state
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}.{1}", base.ToString(), uShortValue);
        }
        #endregion Housekeeping

        #region Digital driven methods
        /// <summary>
        /// Ramps up to the maximum value - turned on by the digital press, turned off by a digital release.
        /// </summary>
        /// <param name="press">true / false</param>
        public void Raise(bool press)
        {
            if (press)
            {
                incrementDriver(true);
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Ramps down to the minimum value - turned on by the digital press, turned off by a digital release.
        /// </summary>
        /// <param name="press">true / false</param>
        public void Lower(bool press)
        {
            if (press)
            {
                incrementDriver(false);
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Updates the current value, sets the analog channel so that Raise / Changed continue to increment from the update point - event raised.
        /// </summary>
        /// <param name="analog">New value to seed the analog point</param>
        public void updateAnalog(ushort analog)
        {
            // lock - set the analog
            lock (dataLocker)
            {
                updateAnalogDriver(analog);
            }

            // raise the event
            invokeOnAnalog();
        }

        /// <summary>
        /// Stops all ramps by updating the next analog channel
        /// </summary>
        public void Stop()
        {
            // lock - set the analog
            lock (dataLocker)
            {
                stopDriver();
            }
        }

        public void Dispose()
        {
            Stop();
        }
        #endregion Digital driven methods

        #region Analog driven methods
        /// <summary>
        /// Ramps to the target value by estimating the value that is required - useful for user interface devices
        /// </summary>
        /// <param name="target">Analog is the target</param>
        public void Ramp(ushort target)
        {
            // Every path goes through stopDriver, so any previous ramp or repeat is invalidated
            // before a new one starts.
            bool wSame = false;

            // lock - set the analog
            lock (dataLocker)
            {
                // stop existing
                stopDriver();

                // Do we have a ramp - there will always be corresponding changes
                ushort wCurrent = _ushortValue;
                if (target == wCurrent)
                {
                    updateAnalogDriver(target);
                    wSame = true;
                }
                else
                {
                    // we adjust the overall to be about 2 seconds, then adjust accordingly if under 150 msecs interval
                    double wTimer = 2000D / Math.Abs(target - wCurrent);
                    int wSkip = 1;
                    if (wTimer < 150D)
                    {
                        wSkip = ((int)Math.Round(150 / wTimer)) + 1;
                        wTimer = 150D;
                    }

                    // we can ramp
                    bool wUp = target > wCurrent;
                    // The ramp captures the action id; any later stopDriver bumps _Action, and
                    // ticks from the stale timer then return without acting.
                    int wIndex = _Action;

                    // create the ticker methodology, always auto reset
                    _Timer = new System.Timers.Timer(wTimer) { AutoReset = true };
                    _Timer.Elapsed += (object source, ElapsedEventArgs e) =>
                    {
                        int wSequence = 0;
                        lock (dataLocker)
                        {
                            // ok, we are continuing - is there a change
                            if (_Action != wIndex)
                            {
                                return;
                            }

                            // do we need to increase
                            for (int b = 0; b < wSkip; b++)
                            {
                                // last one?
                                ushort wValue = _ushortValue;
                                // Stops at the target without overshooting; the timer keeps
                                // ticking idly until the next stop or new action.
                                if (wValue == target)
                                {
                                    break;
                                }
                                // more
                                updateAnalogDriver(wUp ? (ushort)(wValue + 1) : (ushort)(wValue - 1));
                                wSequence++;
                            }
                        }

                        // any target events?
                        if (wSequence != 0)
                            invokeOnAnalog();
                    };
                    // all set
                    _Timer.Start();
                }
            }

            // already at the target - raise the event
            if (wSame)
            {
                invokeOnAnalog();
            }
        }
        #endregion Analog driven methods

        #region Methodology
        /// <summary>
        /// Convert from 0 .. 100 to Crestron's 0 .. 65535
        /// </summary>
        /// <param name="percentage">0 .. 100</param>
        /// <returns>0 .. 65535</returns>
        public static ushort ToCrestron(int percentage)
        {
            // anything under 1 is 0, at or over 100 is high
            if (percentage <= 0)
            {
                return Crestron0Percent;
            }
            if (percentage >= 100)
            {
                return Crestron100Percent;
            }
            return (ushort)(percentage * Crestron1Percent); // ok
        }

        /// <summary>
        /// Convert from 0 .. 65535 to 0 .. 100
        /// </summary>
        /// <param name="percentage">0 .. 65535 to convert</param>
        /// <returns>0 .. 100</returns>
        public static ushort FromCrestron(ushort percentage)
        {
            // force high to 100
            if (percentage == Crestron100Percent)
            {
                return 100;
            }
            return (ushort)((percentage / (float)Crestron1Percent) + 0.5f); // ok
        }

        /// <summary>
        /// A simple scaler method that also allows the full value to be relatively 0 value.
        /// </summary>
        /// <param name="value">The value to transform to a new scale</param>
        /// <param name="inLow">in the lowest bound - May be &gt; inHigh (reversed)</param>
        /// <param name="inHigh">in the highest bound - May be = inLow (zero range) - Divide by zero protection</param>
        /// <param name="outLow">May be &gt; outHigh (reversed)</param>
        /// <param name="outHigh">out the highest bound</param>
        /// <returns></returns>
        public static short Scale(short value, short inLow, short inHigh, short outLow, short outHigh)
        {
            // do we have a zero bound - no need to calculate
            if (inHigh == inLow)
            {
                return outLow;
            }
            // well calculate
            return (short)((((float)(value - inLow) / (inHigh - inLow)) * (outHigh - outLow)) + outLow); // ok
        }

        /// <summary>
        /// Increases the percentage value by one without going over the maximum.
        /// </summary>
        /// <param name="percentage">0 .. 65535 to increment</param>
        /// <returns>0 .. 65535 incremented appropriately</returns>
        public ushort IncrementCrestron(ushort percentage)
        {
            if (percentage < this.Max)
            {
                percentage++;
            }
            return percentage;
        }

        /// <summary>
        /// Decreases the percentage by one without going under the minimum
        /// </summary>
        /// <param name="percentage">0 .. 65535 to decrement</param>
        /// <returns>0 .. 65535 decremented accordingly</returns>
        public ushort DecrementCrestron(ushort percentage)
        {
            if (percentage > this.Min)
            {
                percentage--;
            }
            return percentage;
        }
        #endregion Methodology

        #region Core driver
        /// <summary>
        /// Used to manage a change issued by the digital channel
        /// </summary>
        /// <param name="up">true increment / false decrement</param>
        private void incrementDriver(bool up)
        {
            // lock - set the analog
            lock (dataLocker)
            {
                // stop existing
                stopDriver();

                // we can ramp
                if (calculateAnalog(up))
                {
                    int wID = _Action;
                    _Timer = new System.Timers.Timer(Math.Max((int)startTimer, 1)) { AutoReset = false };
                    _Timer.Elapsed += (object source, ElapsedEventArgs e) =>
                    {
                        lock (dataLocker)
                        {
                            if (wID != _Action)
                                return;
                            // The periods are clamped to at least 1 ms, because a zero interval
                            // would make the timer throw.
                            _Timer = new System.Timers.Timer(Math.Max((int)incrementTimer, 1)) { AutoReset = true };
                            _Timer.Elapsed += (object source2, ElapsedEventArgs e2) =>
                            {
                                lock (dataLocker)
                                {
                                    if (wID != _Action)
                                        return;
                                    // Reaching Min or Max stops the repeat; the final value is
                                    // still published.
                                    if (!calculateAnalog(up))
                                    {
                                        stopDriver();
                                    }
                                }
                                invokeOnAnalog();
                            };
                            _Timer.Start();
                        }
                    };
                    _Timer.Start();
                }
            }

            // raise the event
            invokeOnAnalog();
        }

        /// <summary>
        /// Calculates the new raw value for digital inputs
        /// </summary>
        /// <param name="up">true increment / false decrement</param>
        /// <returns></returns>
        private bool calculateAnalog(bool up)
        {
            // update the counter
            ushort wAct = _ushortValue;
            ushort wNew;
            if (up)
            {
                wNew = wAct < Max ? (ushort)(wAct + 1) : Max;
            }
            else
            {
                wNew = wAct > Min ? (ushort)(wAct - 1) : Min;
            }

            // update the value
            updateAnalogDriver(wNew);

            // over or under
            return up ? wNew < Max : wNew > Min;
        }

        /// <summary>
        /// Stop digital the old fashioned way, which also resets the timer used to raise events
        /// </summary>
        private void stopDriver()
        {
            // update the counter and also release the timer
            _Action++;
            if (_Timer != null)
            {
                _Timer.Stop();
                _Timer.Dispose();
                _Timer = null;
            }
        }

        /// <summary>
        /// Updates the analog - requries lock
        /// </summary>
        /// <param name="value">New updated analog value</param>
        private void updateAnalogDriver(ushort value)
        {
            // update and raise the event
            _ushortValue = value;
            // The counter marks a pending change for invokeOnAnalog, which compares it with
            // _Previous.
            _Counter++;
        }

        /// <summary>
        /// Raise the analog events by posting the latest event to the queue
        /// </summary>
        private void invokeOnAnalog()
        {
            // deadlock prevention as first line of defense
            while (0 == Interlocked.CompareExchange(ref _Publish, 1, 0))
            {
                // process
                try
                {
                    while (true)
                    {
                        // do we have one to post
                        ushort wAnalog;
                        lock (dataLocker)
                        {
                            // Intermediate values can be skipped; only the latest value is sent
                            // each pass.
                            if (_Counter == _Previous)
                                break;
                            _Previous = _Counter;
                            wAnalog = _ushortValue;
                        }

                        // iterate and post - do not lock
                        try
                        {
                            onAnalog?.Invoke(wAnalog);
                        }
                        catch (Exception ex)
                        {
                            onException?.Invoke("invokeOnAnalog", ex);
                        }
                    }
                }
                finally
                {
                    // set the flag, see if there are anymore events to process
                    Volatile.Write(ref _Publish, 0);
                }

                // did another change arrive after releasing the flag
                lock (dataLocker)
                {
                    if (_Counter == _Previous)
                    {
                        break;
                    }
                }
            }
        }
        #endregion Core driver
    }
}
