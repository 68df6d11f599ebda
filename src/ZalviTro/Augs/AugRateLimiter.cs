/*
 * A sliding-window limiter that caps how much run time, in microseconds, runs may spend per
 * window. BeforeRun admits or refuses a run by weighting the previous window's recorded time by
 * how much of it still overlaps, then adding the current window's time and a reservation for each
 * in-flight run. AfterRun adds the run's measured duration to the window in which it started.
 * activeCount counts admitted runs still in flight, so every admitted BeforeRun needs a matching
 * AfterRun or Record. Old windows are pruned once more than ten are stored.
 */
using ZalviTro.Processor;
using System;
using System.Collections.Concurrent;

namespace ZalviTro.Augs
{
    class AugRateLimiter
    {
        public long windowSizeMicroSec;
        public long windowQuotaMicroSec;
        private int modifier;
        internal int activeCount;
        private readonly ConcurrentDictionary<long, long> windows = new ConcurrentDictionary<long, long>();

        /// <summary>
        /// A modifier of 0 selects Consts.RateLimiter_MODIFIER. Each in-flight run reserves
        /// windowQuotaMicroSec divided by the modifier.
        /// </summary>
        internal AugRateLimiter(long windowQuotaMicroSec, long windowSizeMicroSec, int rateLimitModifier)
        {
            activeCount = 0;
            this.windowQuotaMicroSec = windowQuotaMicroSec;
            this.windowSizeMicroSec = windowSizeMicroSec;
            if (rateLimitModifier == 0) {
                modifier = Consts.RateLimiter_MODIFIER;
            } else {
                modifier = rateLimitModifier;
            }
        }

        /// <summary>
        /// Division that rounds toward negative infinity, unlike C#'s truncating /. For
        /// floorDiv(-7, 2), -7/2 is -3; the signs differ and -3*2 != -7, so the result is -4.
        /// floorDiv(7, 2) stays 3.
        /// </summary>
        private static long floorDiv(long x, long y)
        {
            var r = x / y;
            // if the signs are different and modulo not zero, round down
            if ((x ^ y) < 0 && (r * y != x)) {
                r--;
            }
            return r;
        }

        internal virtual bool BeforeRun(DateTime timeNow)
        {
            // A window size of 0 turns limiting off. Record also returns early in that case, so
            // activeCount stays untouched.
            if (windowSizeMicroSec == 0)
            {
                return true;
            }

            // Ticks are 100 ns units, so dividing by 10000 gives milliseconds since the DateTime
            // epoch.
            long microSecNow = Utils.MillisecondsToMicroseconds(timeNow.Ticks / 10000d);
            // Aligns the time to window boundaries. With a 5,000,000 µs window, a time of
            // 12,300,000 µs falls in the window that starts at 10,000,000, and the previous window
            // starts at 5,000,000.
            long currentWindowStart = floorDiv(microSecNow, windowSizeMicroSec) * windowSizeMicroSec;
            long previousWindowStart = currentWindowStart - windowSizeMicroSec;

            long previousWindowQuota;
            long currentWindowQuota;

            lock (this)
            {
                // Incremented before the check so that the reservation includes this run; a
                // refusal decrements it again.
                activeCount++;
                cleanup(microSecNow);
                currentWindowQuota = windows.GetOrAdd(currentWindowStart, delegate (long k) { return 0; });
                // With no previous window stored, only the current window's recorded time plus the
                // reservations is compared with the quota.
                if (!windows.TryGetValue(previousWindowStart, out previousWindowQuota)) {
                    // If no previous window found then use normal logic
                    if (currentWindowQuota + (activeCount * ((double)windowQuotaMicroSec / modifier)) > windowQuotaMicroSec) {
                        UserWarnings.SendWarning(new RookError(Exceptions.RookRuleRateLimited()));
                        activeCount--;
                        return false;
                    }
                    return true;
                }

                // Else check current time over two window logic
                var currentWindowPortion = 1 - (((double)(microSecNow - currentWindowStart)) / windowSizeMicroSec);
                // The previous window counts in proportion to the part of the current window still
                // ahead. With a quota of 200,000 µs and a modifier of 10, each in-flight run
                // reserves 20,000. At 30% into the window the portion is 0.7, so 100,000 previous,
                // 50,000 current and one active run give 70,000 + 50,000 + 20,000 = 140,000, which
                // is admitted.
                if ((previousWindowQuota * currentWindowPortion) + currentWindowQuota + (activeCount * ((double)windowQuotaMicroSec / modifier)) > windowQuotaMicroSec) {
                    UserWarnings.SendWarning(new RookError(Exceptions.RookRuleRateLimited()));
                    activeCount--;
                    return false;
                }
            }

            return true;
        }

        internal virtual void AfterRun(DateTime startTime)
        {
            // The duration goes to the window in which the run started, even if it ended in a
            // later one.
            long windowStart = floorDiv(Utils.MillisecondsToMicroseconds((startTime.Ticks / 10000d)), windowSizeMicroSec) * windowSizeMicroSec;
            // minimum quota to record is the smallest measurable unit
            long elapsedMicroSec = Math.Max(Utils.MillisecondsToMicroseconds((DateTime.Now - startTime).TotalMilliseconds), Utils.NanosecondsToMicroseconds(16000d));
            Record(windowStart, elapsedMicroSec);
        }

        /// <summary>
        /// Releases this run's reservation and adds its duration; if the window has already been
        /// pruned, nothing is added. All changes to windows happen under this lock, so TryUpdate
        /// sees the value it just read.
        /// </summary>
        internal void Record(long key, long duration)
        {
            if (windowSizeMicroSec == 0)
            {
                return;
            }
            
            lock (this)
            {
                activeCount--;

                long current;
                if (windows.TryGetValue(key, out current))
                {
                    windows.TryUpdate(key, current + duration, current);
                }
            }
        }

        private void cleanup(long now)
        {
            // Pruning starts only when more than ten windows are stored. It then drops windows
            // that started more than five window lengths before now.
            if (windows.Count > 10)
            {
                foreach (long key in windows.Keys)
                {
                    if (key < now - (windowSizeMicroSec * 5))
                    {
                        long val;
                        windows.TryRemove(key, out val);
                    }
                }
            }
        }
    }
}
