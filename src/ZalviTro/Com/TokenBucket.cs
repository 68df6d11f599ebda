using System;

namespace ZalviTro.Com
{
    class TokenBucket
    {
        private long lastReset;
        private int initialValue;
        private int remaining;
        private int intervalInSeconds;
        private ExhaustedFunc doOnceWhenExhausted;
        private bool doOnceWhenExhaustedPerformed;
        public delegate void ExhaustedFunc();

        public TokenBucket(int limit, int intervalInSeconds, ExhaustedFunc doOnceWhenExhausted)
        {
            remaining = limit;
            initialValue = limit;
            this.intervalInSeconds = intervalInSeconds;
            this.doOnceWhenExhausted = doOnceWhenExhausted;
            this.doOnceWhenExhaustedPerformed = false;
            lastReset = DateTime.Now.Ticks;
        }

        public bool isExhausted()
        {
            lock (this)
            {
                // Ticks are 100 ns units, so one second is 10,000,000 ticks; a 60-second interval
                // refills once 600,000,000 ticks have passed. The product is computed in long.
                if (DateTime.Now.Ticks - lastReset >= intervalInSeconds * 10L * 1000 * 1000)
                {
                    lastReset = DateTime.Now.Ticks;
                    remaining = initialValue;
                    doOnceWhenExhaustedPerformed = false;
                }

                // Exhausted only below zero, so a limit of 3 lets three calls through and the
                // fourth, which takes remaining to -1, is refused.
                return remaining < 0;
            }
        }

        public void doIfAvailable(ExhaustedFunc func)
        {
            lock (this)
            {
                // A due refill happens before the token is taken, so the refill does not wipe out
                // this call's token. Refused calls keep driving remaining further negative until
                // the next refill.
                isExhausted();
                remaining--;
                
                if (isExhausted())
                {
                    if (doOnceWhenExhausted != null && !doOnceWhenExhaustedPerformed)
                    {
                        doOnceWhenExhaustedPerformed = true;
                        // Runs once per refill interval, and it runs inside the lock.
                        doOnceWhenExhausted();
                    }
                    return;
                }
            }

            // Called outside the lock so a slow action does not block other callers.
            func();
        }
    }
}
