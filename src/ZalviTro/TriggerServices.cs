/*
 * Owns the instrumentation service and, unless disabled, the monitor for one run; Singleton
 * creates it in StartServices and closes it in StopServices.
 */
using System;
using ZalviTro.Services.Monitor;
using ZalviTro.Services.Instrumentation;

namespace ZalviTro
{
    internal class TriggerServices
    {
        private InstrumentationService instrumentation;
        /// <summary>
        /// Any exception is logged and swallowed; if the InstrumentationService constructor throws,
        /// instrumentation stays null and the aug methods below do nothing.
        /// </summary>
        public TriggerServices(bool disableMonitor)
        {
            try
            {
                this.instrumentation = new InstrumentationService();

                if (!disableMonitor)
                {
                    MonitorService.Start();
                }
            }
            catch (Exception e)
            {
                RookLogger.Instance().Error("Error in initializing InstrumentationService", e);
            }
        }

        public InstrumentationService getInstrumentation()
        {
            if (this.instrumentation != null)
            {
                return this.instrumentation;
            }
            else
            {
                throw new Exceptions.RookInstrumentationUnavailable();
            }
        }

        public void RemoveAug(string augId)
        {
            if(this.instrumentation != null)
            {
                this.instrumentation.RemoveAug(augId);
            }
        }

        public void ClearAugs()
        {
            if (this.instrumentation != null)
            {
                this.instrumentation.ClearAugs();
            }
        }

        /// <summary>
        /// Augs are cleared before instrumentation closes, and the monitor is stopped whether or
        /// not it was started.
        /// </summary>
        public void Close()
        {
            ClearAugs();
            if (this.instrumentation != null)
            {
                this.instrumentation.Close();
            }
            MonitorService.Stop();
        }
    }
}
