/*
 * Produces a repeating tick of roughly one millisecond on Windows by chaining one-shot native
 * multimedia timer events. The constructor arms the first event, and each callback raises Elapsed
 * and then arms the next one. Stop and Dispose only set a flag, which the next callback checks
 * before doing anything else.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace QuataTix.Models.BusinessLogic.Communication
{
    public sealed class MultimediaTimer : IDisposable
    {
        private bool disposed;

        [DllImport("Winmm.dll", CharSet = CharSet.Auto)]
        private static extern uint timeSetEvent(uint uDelay, uint uResolution,
            TimerCallback lpTimeProc, UIntPtr dwUser, uint fuEvent);

        [Flags]
        private enum fuEvent : uint
        {
            TIME_ONESHOT = 0,
            TIME_PERIODIC = 1,
            TIME_CALLBACK_FUNCTION = 0x0000,
            TIME_CALLBACK_EVENT_SET = 0x10,
            TIME_CALLBACK_EVENT_PULSE = 0x20

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
                if (disposing)
                {
                    Stop();
                }
            disposed = true;
        }

        ~MultimediaTimer()
        {
            Dispose(false);
        }

        private delegate void TimerCallback(uint uTimerID, uint uMsg, UIntPtr dwUser, UIntPtr dw1, UIntPtr dw2);

        private uint _id;
        private bool _isStopped = false;

        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable for as long as
        /// this instance lives.
        /// </summary>
        private readonly TimerCallback _thisCallback;
        public event Action Elapsed;

        private void OnTimer()
        {
            Elapsed?.Invoke();
        }

        public MultimediaTimer()
        {
            _thisCallback =
                new TimerCallback(CallbackFunc);

            Start();
        }

        public void Stop()
        {
            if (_id == 0)
            {
                return;
            }
            // The one-shot callback that is already scheduled still arrives. It sees this flag and
            // returns without re-arming, which ends the chain.
            _isStopped = true;
        }

        private void Start()
        {
            // Delay 1 ms, resolution 0 and flags 0, meaning TIME_ONESHOT with a function callback,
            // so each call schedules exactly one callback.
            _id = timeSetEvent(1, 0,
                _thisCallback, UIntPtr.Zero, 0);

            if (_id == 0)
            {
                // Can also be thrown on the callback thread, because CallbackFunc re-arms through
                // Start.
                throw new Exception("timeSetEvent error");
            }
        }

        private void CallbackFunc(uint uTimerID, uint uMsg,
            UIntPtr dwUser, UIntPtr dw1, UIntPtr dw2)
        {
            if (_isStopped)
            {
                return;
            }

            if (Thread.CurrentThread.Priority != ThreadPriority.AboveNormal)
            {
                Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
            }


            OnTimer();
            // Re-arming only after the Elapsed handlers return makes each interval 1 ms plus the
            // time those handlers take.
            Start();
        }
    }
}
