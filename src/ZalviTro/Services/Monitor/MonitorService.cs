/*
 * Runs a timer that logs the current process's CPU time, working set and thread count at INFO
 * every 10 seconds. Start and Stop share one lock, so repeated Start calls keep a single timer,
 * and Stop may be followed by a new Start.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace ZalviTro.Services.Monitor
{
    /// <summary>
    /// While started, logs the process's CPU time, working set and thread count at a fixed interval.
    /// </summary>
    static class MonitorService
    {
        private static readonly TimeSpan Interval = TimeSpan.FromSeconds(10);
        private static Timer timer;

        public static void Start()
        {
            lock (typeof(MonitorService))
            {
                if (timer == null)
                {
                    // A due time of zero takes the first sample right away, then one every
                    // Interval.
                    timer = new Timer(_ => LogProcessInfo(), null, TimeSpan.Zero, Interval);
                }
            }
        }

        public static void Stop()
        {
            lock (typeof(MonitorService))
            {
                timer?.Dispose();
                timer = null;
            }
        }

        private static void LogProcessInfo()
        {
            try
            {
                // The Process object is disposed after each sample, and any failure is logged at
                // DEBUG so the timer callback does not throw.
                using (Process p = Process.GetCurrentProcess())
                {
                    RookLogger.Instance().Info("Process monitor: cpu time {0} ms, working set {1} bytes, threads {2}",
                        (long)p.TotalProcessorTime.TotalMilliseconds, p.WorkingSet64, p.Threads.Count);
                }
            }
            catch (Exception e)
            {
                RookLogger.Instance().Debug("Process monitor failed", e);
            }
        }
    }
}
