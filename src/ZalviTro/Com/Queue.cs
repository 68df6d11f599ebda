/*
 * A bounded FIFO of outgoing envelopes, consumed through Peek and RemoveFirst. The linked list
 * holds both envelopes and flush markers. A counting semaphore is released once per added entry,
 * so Peek can wait asynchronously, and pendingMessagesSize tracks the sum of CalculateSize over
 * queued envelopes against the byte limit. Peek leaves an envelope in place, and the consumer must
 * call RemoveFirst after handling it, which subtracts its size. Flush enqueues a marker that Peek
 * releases when the marker reaches the front, so Flush completes once every earlier envelope has
 * been removed.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using ZalviTro.Processor;

namespace ZalviTro.Com
{
    public class Queue
    {
        /// <summary>
        /// An entry is either an envelope or a flush marker, and exactly one of the two properties
        /// is set.
        /// </summary>
        private class EnvelopeOrEvent
        {
            public EnvelopeOrEvent(EnvelopeWrapperBase env)
            {
                Envelope = env;
            }
            public EnvelopeOrEvent(SemaphoreSlim @event)
            {
                Event = @event;
            }

            public EnvelopeWrapperBase Envelope { get; }
            public SemaphoreSlim Event { get; }
        }

        private readonly LinkedList<EnvelopeOrEvent> _list = new LinkedList<EnvelopeOrEvent>();
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(0);

        private readonly int maxMessageSize;
        private readonly int maxQueueLength;
        private readonly int maxQueueSize;
        /// <summary>
        /// Each wrapper reports a fixed size, so RemoveFirst subtracts exactly what Add added. For
        /// Variant2 wrappers that size is an estimate.
        /// </summary>
        private int pendingMessagesSize;
        /// <summary>
        /// Limits the full-queue warning to a single log line. Nothing in this class ever resets
        /// it.
        /// </summary>
        private bool shouldLog;

        public Queue()
        {
            maxMessageSize = getMaxMessageSize();
            maxQueueLength = getMaxQueueLength();
            maxQueueSize = getMaxQueueSize();
            pendingMessagesSize = 0;
            shouldLog = true;
        }

        /// <summary>
        /// The environment values can only raise each limit. A value that is not above the default,
        /// or that fails to parse, keeps the default. For example, with a default of 100, "50" and
        /// "abc" give 100 while "200" gives 200.
        /// </summary>
        private int getMaxMessageSize()
        {
            const int defaultMaxMessageSize = Consts.MAX_MESSAGE_SIZE;

            var maxMessageSizeString = Environment.GetEnvironmentVariable("SOLLETO_MAX_MESSAGE_SIZE");
            if (maxMessageSizeString != null)
            {
                try
                {
                    int value = Int32.Parse(maxMessageSizeString);
                    if (value > defaultMaxMessageSize)
                        return value;
                }
                catch
                {

                }
            }

            return defaultMaxMessageSize;
        }

        private int getMaxQueueLength()
        {
            // Debug mode uses 5000 as the default entry count.
            int defaultMaxQueueLength = Configuration.Debug ? 5_000 : Consts.MAX_QUEUE_LENGTH;

            var maxQueueLengthString = Environment.GetEnvironmentVariable("SOLLETO_MAX_QUEUE_LENGTH");
            if (maxQueueLengthString != null)
            {
                try
                {
                    int value = Int32.Parse(maxQueueLengthString);
                    if (value > defaultMaxQueueLength)
                        return value;
                }
                catch
                {

                }
            }
            
            return defaultMaxQueueLength;
        }

        private int getMaxQueueSize()
        {
            // Debug mode doubles the default byte limit.
            int defaultMaxQueueSize = Configuration.Debug ? Consts.MAX_QUEUE_SIZE * 2 : Consts.MAX_QUEUE_SIZE;

            var maxQueueSizeString = Environment.GetEnvironmentVariable("SOLLETO_MAX_QUEUE_SIZE");
            if (maxQueueSizeString != null)
            {
                try
                {
                    int value = Int32.Parse(maxQueueSizeString);
                    if (value > defaultMaxQueueSize)
                        return value;
                }
                catch
                {

                }
            }

            return defaultMaxQueueSize;
        }

        private void Add(EnvelopeOrEvent envOrEvent)
        {
            lock (_list)
            {
                // The limits are checked before this entry is counted, using strict comparisons.
                // So an entry is still accepted when the count equals the limit, and flush markers
                // count toward the length. A rejected add throws SolleToputQueueFull, which the
                // callers catch.
                if (_list.Count > maxQueueLength || pendingMessagesSize > maxQueueSize)
                {
                    if(shouldLog)
                    {
                        shouldLog = false;
                        RookLogger.Instance().Warning(string.Format("Max queue limits were reached ({0}/{1}, {2}/{3}) - Dumping message", _list.Count, maxQueueLength, pendingMessagesSize, maxQueueSize));
                    }
                    throw new Exceptions.SolleToputQueueFull();
                }

                _list.AddLast(envOrEvent);
                pendingMessagesSize += (envOrEvent.Envelope != null) ? envOrEvent.Envelope.CalculateSize() : 0;
                // One release per added entry, markers included, so each wait in Peek corresponds
                // to exactly one list entry.
                _semaphore.Release();
            }
        }

        public void Add(EnvelopeWrapperBase envelopeWrapper)
        {
            // Oversized envelopes are dropped here with a user warning and a log line. No
            // exception is thrown, so the caller sees no error.
            int envelopeSize = envelopeWrapper.CalculateSize();
            if (envelopeSize > maxMessageSize)
            {
                UserWarnings.SendWarning(new RookError(new Exceptions.RookMessageSizeExceeded(envelopeSize, maxMessageSize)));
                RookLogger.Instance().Warning(string.Format("Dropping message, size was {0} which is over the message size limit", envelopeSize));
                return;
            }

            Add(new EnvelopeOrEvent(envelopeWrapper));
        }
                
        public bool isFull()
        {
            return _list.Count >= maxQueueLength || pendingMessagesSize >= maxQueueSize;
        }

        public async Task<bool> Flush(TimeSpan timeout)
        {
            try
            {
                var flushEvent = new SemaphoreSlim(0, 1);
                Add(new EnvelopeOrEvent(flushEvent));

                // True if the marker was reached within the timeout. A failed add, such as one
                // rejected by a full queue, is logged and returns false.
                return await flushEvent.WaitAsync(timeout);
            } 
            catch (Exception e)
            {
                RookLogger.SafeLog(RookLogger.Verbosity.Error, "FlushAsync error: " + e, e);
                return false;
            }
        }

        public async Task<EnvelopeWrapperBase> Peek(CancellationToken cancel)
        {
            EnvelopeOrEvent value;
            while (true)
            {
                // Each wait consumes one count. A marker at the front is released and removed
                // here, and the loop waits again. An envelope is returned without being removed
                // and without restoring the count, which keeps counts and entries matched once
                // RemoveFirst runs.
                await _semaphore.WaitAsync(cancel);
                lock (_list)
                {
                    value = _list.First.Value;

                    if (value.Event != null)
                    {
                        value.Event.Release();
                        _list.RemoveFirst();
                        continue;
                    }
                }
                break;
            }
            // The front entry, read under the lock. It stays queued until RemoveFirst is called.
            return value.Envelope;
        }

        public void RemoveFirst()
        {
            lock (_list)
            {
                var first = _list.First.Value;
                // Flush markers contribute zero to the byte total.
                pendingMessagesSize -= (first.Envelope != null) ? first.Envelope.CalculateSize() : 0;
                _list.RemoveFirst();
            }
        }

        /// <summary>
        /// Adds a semaphore count without adding an entry, which lets a waiting Peek continue.
        /// </summary>
        public void Release()
        {
            _semaphore.Release();
        }
    }
}
