using System;
using System.Collections.Generic;

namespace ZalviTro.Augs
{
    public class LimitManager
    {
        private readonly List<AugRateLimiter> limiters = new List<AugRateLimiter>();

        internal LimitManager() {}

        internal LimitManager(List<AugRateLimiter> limiters) {
            if (limiters != null) {
                this.limiters.AddRange(limiters);
            }
        }

        /// <summary>
        /// Every limiter's BeforeRun is called, even after one refuses, so each one sees the
        /// request.
        /// </summary>
        public void TryWithLimits(DateTime startTime, bool skipLimiters, Action augCore)
        {
            bool originalOutcome = true;
            List<Action> recorders = new List<Action>();
            try
            {
                foreach (AugRateLimiter limiter in limiters)
                {
                    // With skipLimiters set, BeforeRun still runs, counts the request and may send
                    // a warning, but the run is admitted anyway. A refusal has already undone its
                    // count, so only admitted runs are recorded.
                    if (limiter.BeforeRun(startTime)) {
                        recorders.Add(delegate {
                            limiter.AfterRun(startTime);
                        });
                    } else if (!skipLimiters) {
                        originalOutcome = false;
                    }
                }

                if (originalOutcome) {
                    augCore();
                }
            } finally {
                // Runs in finally, so activeCount is balanced even when augCore throws.
                foreach (Action recorder in recorders) {
                    recorder();
                }
            }
        }
    }
}
