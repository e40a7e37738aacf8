// Stand-in for Silverlight's System.Windows.Threading types: the one UI dispatcher and its timers.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        internal static readonly Dispatcher Ui = new Dispatcher();

        readonly Queue<Action> queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();

        public void BeginInvoke(Action action)
        {
            queue.Enqueue(action);
        }

        /// <summary>
        /// Runs every queued action, and those they queue, and ticks each started timer once.
        /// </summary>
        internal void Run()
        {
            var ticked = new HashSet<DispatcherTimer>();
            while (true)
            {
                if (queue.Count > 0)
                {
                    Application.Guard(queue.Dequeue());
                    continue;
                }
                // Each started timer ticks once per Run, whatever its Interval, unlike a real
                // DispatcherTimer, which ticks each time its interval elapses.
                DispatcherTimer timer = Timers.FirstOrDefault(t => !ticked.Contains(t));
                if (timer == null) return;
                ticked.Add(timer);
                Application.Guard(timer.RaiseTick);
            }
        }

        internal void Clear()
        {
            queue.Clear();
            Timers.Clear();
        }
    }

    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            if (!Dispatcher.Ui.Timers.Contains(this)) Dispatcher.Ui.Timers.Add(this);
        }

        public void Stop()
        {
            Dispatcher.Ui.Timers.Remove(this);
        }

        internal void RaiseTick()
        {
            if (Tick != null) Tick(this, EventArgs.Empty);
        }
    }
}
