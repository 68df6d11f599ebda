/*
 * Wraps outgoing protobuf messages so the send queue can ask each one for a size and for its final
 * serialized envelope bytes. CreateEnvelope packs any message into an Envelope stamped with the
 * current local time and returns its bytes. EnvelopeWrapper serializes when it is constructed, so
 * its size is exact. Variant2EnvelopeWrapper dumps the arguments when it is constructed, builds
 * the bytes only on the first GetEnvelopeBuffer call, and reports a fixed estimate as its size.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Com.Solleto;
using ZalviTro.Processor;
using ZalviTro.Processor.Namespaces;

namespace ZalviTro.Com
{
    public abstract class EnvelopeWrapperBase
    {
        /// <summary>
        /// Holds the serialized envelope. Subclasses fill it either in their constructor or on
        /// first use, and once it is set it is returned unchanged on every later call.
        /// </summary>
        protected byte[] EnvelopeBuffer;

        public abstract byte[] GetEnvelopeBuffer();

        public abstract int CalculateSize();

        public static byte[] CreateEnvelope(IMessage msg)
        {
            var envelope = new Envelope
            {
                Timestamp = Utils.dateToTimestamp(DateTime.Now),
                Msg = Any.Pack(msg)
            };
            return envelope.ToByteArray();
        }
    }

    internal class Variant2EnvelopeWrapper : EnvelopeWrapperBase
    {
        private readonly AugReportMessage _augReportMessage;

        private NamespaceSerializer2 _serializer;
        private readonly int _estimatedLength;

        public Variant2EnvelopeWrapper(string agentId, string augId, string messageId, Namespace arguments)
        {
            _augReportMessage = new AugReportMessage
            {
                AgentId = agentId,
                AugId = augId,
                ReportId = messageId,
            };
            _serializer = new NamespaceSerializer2();
            _augReportMessage.Arguments2 = _serializer.Dump(arguments, true) as Variant2;
            // The estimate adds the serialized variant size to the bytes still held in the
            // serializer's caches, which are attached to the message only in GetEnvelopeBuffer. It
            // is computed once here and never recomputed, so the queue sees the same size whenever
            // it asks.
            _estimatedLength = _augReportMessage.Arguments2.CalculateSize() + _serializer.EstimatedPendingBytes;
        }

        public override byte[] GetEnvelopeBuffer()
        {
            // The null check makes the build happen only once. This matters because the serializer
            // is released after the first build, so later calls must return the cached bytes.
            if (EnvelopeBuffer == null)
            {
                // Seal the serializer and inject its internal cache in the message
                _serializer.FinalizeBufferCache();

                _augReportMessage.StringsCache.Add(_serializer.GetStringCache());
                _augReportMessage.BufferCacheIndexes.Add(_serializer.BufferIndexes);
                _augReportMessage.BufferCacheBuffers.Add(_serializer.Buffers);

                EnvelopeBuffer = EnvelopeWrapperBase.CreateEnvelope(_augReportMessage);

                // Drops the serializer once its caches have been copied into the message.
                _serializer = null;
            }

            return EnvelopeBuffer;
        }

        public override int CalculateSize()
        {
            return _estimatedLength;
        }
    }

    internal class EnvelopeWrapper : EnvelopeWrapperBase
    {
        public EnvelopeWrapper(IMessage message)
        {
            EnvelopeBuffer = CreateEnvelope(message);
        }

        public override byte[] GetEnvelopeBuffer()
        {
            return EnvelopeBuffer;
        }

        public override int CalculateSize()
        {
            // The exact length of the envelope built in the constructor.
            return EnvelopeBuffer.Length;
        }
    }
}
