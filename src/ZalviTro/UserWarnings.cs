/*
 * Routes warnings and errors to a reporter chosen per thread: constructing a UserWarnings installs
 * a reporter for the current thread and Dispose restores the previous one, so nested scopes unwind
 * in order.
 */
using ZalviTro.Processor;
using System;
using System.Threading;
using Solleto;

namespace ZalviTro
{
    internal class UserWarnings : IDisposable
    {
        private static ThreadLocal<WarningReporter> threadReporter = new ThreadLocal<WarningReporter>();

        private WarningReporter oldReporter;

        public UserWarnings(WarningReporter reporter)
        {
            // Save the local thread old reporter
            this.oldReporter = UserWarnings.threadReporter.Value;
            // Set the new reporter for the local thread
            UserWarnings.threadReporter.Value = reporter;
        }

        public void Dispose()
        {
            // Restoring the original reporter
            UserWarnings.threadReporter.Value = oldReporter;
        }

        private bool disposed = false;
        // Protected dispose method
        protected virtual void Dispose(bool disposing)
        {
            // This path restores at most once, but the public Dispose does not set disposed.
            if (disposed)
                return;

            if (disposing)
            {
                this.Dispose();
            }

            disposed = true;
        }


        /// <summary>
        /// With no reporter on the calling thread the warning is dropped; SendError behaves the
        /// same way.
        /// </summary>
        public static void SendWarning(RookError error)
        {
            var reporter = UserWarnings.threadReporter.Value;
            if (reporter != null)
                reporter.SendWarning(error);
        }

        public static void SendError(RookError error)
        {
            var reporter = UserWarnings.threadReporter.Value;
            if (reporter != null)
                reporter.SendError(error);
        }
    }
}
