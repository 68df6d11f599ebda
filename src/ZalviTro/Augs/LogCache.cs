/*
 * A fixed-size, append-only set of strings: once full it accepts nothing more and never evicts.
 * Every access locks on the instance.
 */
using System;

namespace ZalviTro.Augs
{
    class LogCache
    {
        private string[] cache;
        private int nextFreeItem;
        
        public LogCache(int cacheSize)
        {
            cache = new string[cacheSize];
            nextFreeItem = 0;
        }

        public bool contains(string elem)
        {
            lock (this)
            {
                // Only filled slots are scanned, and Math.Min keeps the bound within the array
                // even if nextFreeItem has run past it.
                for (int i = 0; i < Math.Min(cache.Length, nextFreeItem); i++)
                {
                    if (cache[i] != null && cache[i].Equals(elem))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool isFull()
        {
            lock (this)
            {
                return (nextFreeItem >= cache.Length);
            }
        }
        
        /// <summary>
        /// isFull is checked outside the lock, so the index is checked again inside it. A late
        /// writer still advances nextFreeItem but stores nothing. A size of 0 makes the cache full
        /// from the start.
        /// </summary>
        public void put(string elem)
        {
            if (!isFull())
            {
                lock (this)
                {
                    int newEntryIndex = nextFreeItem;
                    nextFreeItem++;
                    if (newEntryIndex >= cache.Length)
                    {
                        return;
                    }
                    
                    cache[newEntryIndex] = elem;
                }
            }
        }
    }
}
