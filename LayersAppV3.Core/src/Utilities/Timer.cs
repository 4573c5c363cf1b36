/*
 * One-shot timer that raises OnPassed once after a delay and can be restarted with Reset. Reset
 * creates the underlying threading timer on first use and otherwise reschedules it. On expiry the
 * timer is disposed and cleared before the event fires, so the next Reset starts a fresh one.
 */
using System;
using System.Threading;

namespace LayersAppV3.Core.Utilities
{
    public class Timer
    {
        public event EventHandler OnPassed;
        
        private bool _isActive = false;
        private System.Threading.Timer _timer;

        public bool IsActive() => _isActive;

        public void Reset(int delay)
        {
            _isActive = true;

            var timer = _timer;
            if (timer == null)
            {
                StartTimer(delay);
            }
            else
            {
                lock (timer)
                {
                    ResetTimer(delay);
                }
            }
        }

        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            _isActive = false;
        }

        private void ResetTimer(int delay)
        {
            if (_timer == null) return;
            
            // For example, a delay of 500 fires once after 500 ms, and the -1 ms period means it
            // never repeats.
            var time = new TimeSpan(0, 0, 0, 0, delay);
            var infinite = new TimeSpan(0, 0, 0, 0, -1);
            _timer.Change(time, infinite);
            _isActive = true;
        }

        private void StartTimer(int delay)
        {
            // This constructor gives no due time, so the timer stays idle until ResetTimer
            // schedules it.
            _timer = new System.Threading.Timer(_ => TimerExpired());
            
            ResetTimer(delay);
            _isActive = true;
        }

        private void TimerExpired() 
        {
           var timer = _timer;
           if (timer == null) return;
            
            lock (timer)
            {
                // Checked again inside the lock because another call may have cleared the field
                // after the first check.
                if(_timer == null) return;
                
                _timer.Dispose();
                _timer = null;
                OnPassed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
