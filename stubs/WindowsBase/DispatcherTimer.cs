// Stands in for System.Windows.Threading.DispatcherTimer (WindowsBase): Mono's never ticks inside a
// WinForms message loop, so this one runs on System.Windows.Forms.Timer.
using System.Windows.Forms;

namespace System.Windows.Threading
{
    public enum DispatcherPriority
    {
        ApplicationIdle = 2
    }

    public class DispatcherTimer
    {
        private readonly Timer timer = new Timer();
        private TimeSpan interval = TimeSpan.Zero;

        public DispatcherTimer()
        {
            timer.Interval = 1;
            timer.Tick += (s, e) => Tick?.Invoke(this, e);
        }

        public DispatcherTimer(DispatcherPriority priority) : this()
        {
        }

        public event EventHandler Tick;

        /// <summary>Zero ticks as soon as the loop is free (a WinForms timer needs at least 1 ms).</summary>
        public TimeSpan Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                timer.Interval = (int)Math.Max(1, Math.Min(int.MaxValue, value.TotalMilliseconds));
            }
        }

        public bool IsEnabled
        {
            get { return timer.Enabled; }
            set
            {
                if (value)
                    Start();
                else
                    Stop();
            }
        }

        /// <summary>Starting a running timer starts its interval over.</summary>
        public void Start()
        {
            timer.Stop();
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }
    }
}
