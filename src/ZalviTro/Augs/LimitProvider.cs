/*
 * Decides which rate limiter each aug gets. A single global limiter, built from
 * Configuration.Global_Rate_Limit, is shared by every aug created afterwards and overrides
 * per-rule settings. Without it, each aug gets its own limiter from its rateLimit and
 * rateLimitModifier keys, or the defaults of 200 ms per 5000 ms. A limit spec has the form
 * quota/window in milliseconds.
 */
using System;
using System.Collections.Generic;
using static ZalviTro.Exceptions;
using ZalviTro.Processor;

namespace ZalviTro.Augs
{
    public class LimitProvider
    {
        internal AugRateLimiter GlobalRateLimiter;

        /// <summary>
        /// The process-wide instance; the private constructor keeps it the only one.
        /// </summary>
        internal static readonly LimitProvider Instance = new LimitProvider();

        private LimitProvider() {}

        internal void DeleteGlobalRateLimiter()
        {
            GlobalRateLimiter = null;
        }

        internal LimitManager GetLimitManager(Dictionary<string, object> configuration)
        {
            List<AugRateLimiter> limiters = new List<AugRateLimiter>();
            AugRateLimiter augRateLimiter = GetRateLimiter(configuration);
            if (augRateLimiter != null) {
                limiters.Add(augRateLimiter);
            }
            // A null limiter leaves the list empty, so the resulting LimitManager admits every
            // run.
            return new LimitManager(limiters);
        }

        /// <summary>
        /// The global spec gets zero defaults, so a missing or malformed spec yields quota 0 and no
        /// limiter; that raises RookInvalidRateLimitConfiguration, which is logged and reported. A
        /// quota that is not below its window ends the same way. Using_Global_Rate_Limiter is set
        /// only on success.
        /// </summary>
        internal void TryToCreateGlobalRateLimiter()
        {
            AugRateLimiter limiter = null;

            try {
                limiter = CreateRateLimiter(Configuration.Global_Rate_Limit, 0, 0, 0);
                if (limiter == null) {
                    throw new RookInvalidRateLimitConfiguration(Configuration.Global_Rate_Limit);
                }
                Configuration.Using_Global_Rate_Limiter = true;
            } catch (RookInvalidRateLimitConfiguration e) {
                RookLogger.Instance().Warning("Failed to create global rate limiter: " + e.Message);
                UserWarnings.SendError(new RookError(e, "Failed to create global rate limiter"));
            }

            // Assigned after the try, so a failure also clears any earlier global limiter.
            GlobalRateLimiter = limiter;
        }

        private AugRateLimiter GetRateLimiter(Dictionary<string, object> configuration) {
            // Since we only support a single global rate limiter ignore other settings
            if (GlobalRateLimiter != null)
            {
                return GlobalRateLimiter;
            }

            string limitsSpec = null;
            long defaultQuota = Utils.MillisecondsToMicroseconds(200);
            long defaultWindowSize = Utils.MillisecondsToMicroseconds(5000);

            if (configuration.TryGetValue("rateLimit", out var limitConfig))
            {
                // The cast throws when rateLimit holds a value that is not a string.
                limitsSpec = (string) limitConfig;
            }

            int rateLimitModifier = 0;
            if (configuration.TryGetValue("rateLimitModifier", out var rateLimitModifierConfig))
            {
                try {
                    // A number or a numeric string; anything else keeps the modifier at 0,
                    // which the limiter treats as the default.
                    rateLimitModifier = Convert.ToInt32(rateLimitModifierConfig);
                } catch (Exception e) {
                    RookLogger.Instance().Error("Failed to parse rate limit modifier configuration: " + e);
                }
            }
            
            return CreateRateLimiter(limitsSpec, defaultQuota, defaultWindowSize, rateLimitModifier);
        }

        private AugRateLimiter CreateRateLimiter(string limitsSpec, long defaultQuota, long defaultWindowSize,
            int rateLimitModifier)
        {
            long quota = defaultQuota;
            long window = defaultWindowSize;

            // A spec that does not split into exactly two parts, or whose parts do not parse as
            // long, falls back to the defaults. For example, 100/1000 means 100 ms of run time per
            // 1000 ms window.
            if (limitsSpec != null)
            {
                string[] quotaWindow = limitsSpec.Split('/');
                if (quotaWindow.Length == 2)
                {
                    try
                    {
                        //limits are defined in milliseconds, but internal representation is microseconds
                        quota = Utils.MillisecondsToMicroseconds(long.Parse(quotaWindow[0]));
                        window = Utils.MillisecondsToMicroseconds(long.Parse(quotaWindow[1]));
                    }
                    catch (Exception)
                    {
                        quota = defaultQuota;
                        window = defaultWindowSize;
                    }
                }
            }

            // A zero quota means no limiter at all, while a quota equal to or larger than the
            // window throws.
            if (quota == 0)
            {
                return null;
            }

            if (quota >= window)
            {
                throw new RookInvalidRateLimitConfiguration(limitsSpec);
            }

            return new AugRateLimiter(quota, window, rateLimitModifier);
        }
    }
}
