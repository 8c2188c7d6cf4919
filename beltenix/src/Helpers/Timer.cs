using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace beltenix.Helpers
{
    /// <summary>
    /// Counts down a second at a time: OnTicked gets the seconds left after each second, an action
    /// set with InvokeAt runs when that many are left, and OnCompleted follows the tick of 0.
    /// </summary>
    public class Timer
    {
        private readonly Dictionary<int, Action> actions = new Dictionary<int, Action>();
        private int remaining;
        private int run;

        public event Action<int> OnTicked;
        public event Action OnCompleted;

        public void InvokeAt(int second, Action action)
        {
            if (action != null)
            {
                actions[second] = action;
            }
        }

        /// <summary>
        /// A second call starts the count again from its own number of seconds.
        /// </summary>
        public void Start(int seconds)
        {
            var current = ++run;
            remaining = seconds;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (current != run)
                {
                    return false;
                }
                remaining--;
                OnTicked?.Invoke(remaining);
                if (actions.TryGetValue(remaining, out var action))
                {
                    action();
                }
                if (remaining > 0)
                {
                    return true;
                }
                OnCompleted?.Invoke();
                return false;
            });
        }

        /// <summary>
        /// Ends the count: no more ticks, actions or OnCompleted.
        /// </summary>
        public void Stop()
        {
            run++;
        }
    }
}
