/*
 * Fills a buffer from a stream by calling Read until count bytes arrive or Read returns 0 at end
 * of stream. It returns the number of bytes read, which is below count only when the stream ended
 * early.
 */
using System.IO;

namespace ZalviTro.Services.Instrumentation.HashCheck
{
    internal static class StreamExtensions
    {
        public static int TryReadAll(this Stream stream, byte[] buffer, int offset, int count)
        {
            int totalRead;
            int bytesRead = 0;
            totalRead = 0;
            while (totalRead < count)
            {
                bytesRead = stream.Read(buffer, offset + totalRead, count - totalRead);
                if (bytesRead == 0)
                {
                    break;
                }
                totalRead += bytesRead;
            }
            return totalRead;
        }
    }
}
