using System;
using System.Collections.Generic;
using System.Threading;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Switches the loaded project data (GCache.Future) to the data in use (GCache.Current), and polls registered
    /// listeners: each listener's check runs every PollInterval ms and its action runs when the check's result changes.
    /// </summary>
    public static class GNotifyManager
    {
        class Listener
        {
            public Func<int> Check;
            public Action Changed;
            public int Last;
        }

        static readonly object locker = new object();
        static readonly Dictionary<string, Listener> listeners = new Dictionary<string, Listener>();
        static Timer timer;

        const int PollInterval = 500;

        /// <summary>
        /// True once the loaded data has been made current.
        /// </summary>
        public static bool IsFutureEnabled { get; private set; }

        public static void Init()
        {
            lock (locker)
            {
                IsFutureEnabled = false;
                GCache.Current = GCache.Future;
                IsFutureEnabled = true;
            }
        }

        /// <summary>
        /// Registers a check; with runAtOnce the action also runs right away. Returns the key for UnRegistListener.
        /// </summary>
        public static string RegistListener(Func<int> check, Action changed, bool runAtOnce)
        {
            var key = GuidHelper.GetGuid();
            var listener = new Listener { Check = check, Changed = changed, Last = check() };
            lock (locker)
            {
                listeners[key] = listener;
                if (timer == null) timer = new Timer(Poll, null, PollInterval, PollInterval);
            }
            if (runAtOnce) changed();
            return key;
        }

        public static void UnRegistListener(string key)
        {
            lock (locker)
            {
                if (!string.IsNullOrEmpty(key)) listeners.Remove(key);
                if (listeners.Count == 0 && timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        static void Poll(object state)
        {
            List<Listener> items;
            lock (locker) items = new List<Listener>(listeners.Values);
            foreach (var item in items)
            {
                try
                {
                    var value = item.Check();
                    if (value == item.Last) continue;
                    item.Last = value;
                    item.Changed();
                }
                catch (Exception ex)
                {
                    ServiceManager.LogError(ex);
                }
            }
        }
    }
}
