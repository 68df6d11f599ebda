/*
 * Represents one instrumentation rule: its location, action, optional condition, limits and
 * reporting state. Execute is the per-hit path. It returns early when the rule is disabled or the
 * output queue is full, runs the condition and the action inside the limit manager, and disables
 * the rule when a run exceeds the time budget. Status is sent to output only when it changes, and
 * warnings and logged exceptions are deduplicated by two bounded message caches. AddAug hands the
 * rule to its location for installation and turns any failure into an Error status.
 */
using System;
using System.Collections.Concurrent;
using ZalviTro.Augs.Actions;
using Action = ZalviTro.Augs.Actions.Action;
using ZalviTro.Augs.Locations;
using ZalviTro.Com;
using static ZalviTro.Exceptions;
using ZalviTro.Processor;
using ZalviTro.Processor.Namespaces;
using ZalviTro.Services;

namespace ZalviTro.Augs
{
    class Aug : WarningReporter
    {
        public string augId;
        private Location location;
        protected Action action;
        internal Output output;
        private LimitManager limitManager;
        private long maxAugTimeMicroSec;
        private Condition condition;
        private LogCache warningCache;
        private LogCache logCache;
        private bool executed = false;

        /// <summary>
        /// The copy shares location, action, output and condition but not the original's limiter.
        /// It starts with an empty LimitManager, which is replaced by one holding the global
        /// limiter when that exists; executed and status start over.
        /// </summary>
        public Aug(Aug aug) : this(aug.augId, aug.location, aug.action, aug.output, aug.maxAugTimeMicroSec, aug.condition, new LimitManager())
        {
            if (LimitProvider.Instance.GlobalRateLimiter != null)
            {
                limitManager = LimitProvider.Instance.GetLimitManager(null);
            }
        }

        protected string status = "None";

        protected bool enabled;

        /// <summary>
        /// maxAugTimeMicroSec is truncated to long, and 0 or less turns the time check off. A null
        /// limitManager becomes an empty one, which admits every run.
        /// </summary>
        public Aug(string augId, Location location, Action action, Output output, double maxAugTimeMicroSec, Condition condition, LimitManager limitManager)
        {
            this.augId = augId;
            this.location = location;
            this.output = output;
            this.action = action;
            this.maxAugTimeMicroSec = (long)maxAugTimeMicroSec;
            warningCache = new LogCache(10);
            logCache = new LogCache(10);
            this.condition = condition;
            this.enabled = true;
            if (limitManager == null)
            {
                this.limitManager = new LimitManager();
            }
            else
            {
                this.limitManager = limitManager;
            }
        }

        public virtual void Execute(Frame frame, Namespace extracted)
        {
            if (!enabled)
            {
                return;
            }
            
            // Checked before any limiter or condition work, so a full queue costs only a warning
            // and the hit is dropped.
            if (output.isUserMessageQueueFull())
            {
                output.SendOutputQueueFullWarning(augId);
                return;
            }

            // The same start time feeds the limiters and the elapsed-time measurement.
            DateTime now = DateTime.Now;
            
            try
            {
                using (new UserWarnings(this))
                {
                    // The first run of an unconditional rule is admitted even if a limiter refuses
                    // it. Once the rule has executed, or whenever a condition exists, refusals
                    // apply.
                    bool skipLimiters = !executed && condition == null; //we should execute at least once
                    limitManager.TryWithLimits(
                        now,
                        skipLimiters,
                        delegate
                        {
                            try
                            {
                                ContainerNamespace augNamespace = createAugNamespace(frame);
                                // The namespace is built before the condition is evaluated, so a
                                // condition can read frame, stack and the other attributes.
                                if (condition == null || condition.evaluate(augNamespace))
                                {
                                    // A GUID with its dashes removed, 32 hex characters,
                                    // identifies this report.
                                    string reportId = Guid.NewGuid().ToString().Replace("-", "");
                                    if (executed)
                                    {
                                        RookLogger.Instance().Debug("Executing aug - " + augId + " (msg ID " + reportId + ")");
                                    }
                                    else
                                    {
                                        RookLogger.Instance().Info("Executing aug for the first time " + augId + " (msg ID " + reportId + ")");
                                        executed = true;
                                    }
                                    
                                    action.Execute(augId, reportId, augNamespace, output);
                                }

                                // Covers namespace creation, the condition and the action, and is
                                // measured even when the condition was false. For example, with a
                                // limit of 5000 µs, a run measured at 5200 µs disables the rule.
                                long elapsedMicroSec = Utils.MillisecondsToMicroseconds((DateTime.Now - now).TotalMilliseconds);
                                // The floor of 1 µs keeps the value positive when the clock
                                // reports no elapsed time.
                                elapsedMicroSec = Math.Max(elapsedMicroSec, 1); //just in case it's too small
                                
                                if (maxAugTimeMicroSec > 0 && elapsedMicroSec > maxAugTimeMicroSec)
                                {
                                    RookLogger.Instance().Warning("Removing rule because max execution time was reached - " + augId);
                                    //No need to send any output, that will happen in SendRuleStatus
                                    enabled = false;
                                    // SendError sets the status to Error, and enabled stays false,
                                    // so later hits return at once.
                                    SendError(new RookError(new Exceptions.RookRuleMaxExecutionTimeReached()));
                                }
                            }
                            catch (Exception ex)
                            {
                                // Condition and action failures are caught inside the limiter
                                // callback, so they become a warning and do not reach
                                // TryWithLimits.
                                string message = "Exception while processing Aug: " + ex.GetType() + " : " + ex.Message;
                                RookError rookError = new RookError(ex, message);
                                // Logging is deduplicated by logCache, but the warning still goes
                                // to SendWarning, which applies its own cache.
                                if (!ShouldSilenceLog(rookError, logCache))
                                {
                                    RookLogger.Instance().Error(message, ex);
                                }

                                SendWarning(rookError);
                            }
                        });
                }
            }
            catch (ToolException t)
            {
                // A ToolException from anything inside the using block, limiters included, is
                // turned into a warning.
                SendWarning(new RookError(t));
            }
        }

        public void AddAug(TriggerServices triggerServices)
        {
            try
            {
                location.AddAug(triggerServices, this);
            }
            catch (Exception ex)
            {
                string message = "Exception when adding aug";
                RookLogger.Instance().Error(message + " - " + ex.Message, ex);
                SendError(new RookError(ex, message));
            }
        }

        public virtual bool IsActive()
        {
            return status.Equals("Active");
        }

        /// <summary>
        /// Repeating the current status sends nothing, so calling SetActive twice reports only
        /// once.
        /// </summary>
        public virtual void SendRuleStatus(string status, RookError error)
        {
            if (this.status.Equals(status))
            {
                return;
            }
            
            RookLogger.Instance().Info("Updating rule status for: " + augId + " to " + status);
            this.status = status;
            output.SendRuleStatus(augId, status, error);
        }
        public void SetActive() => SendRuleStatus("Active", null);
        public void SetPending() => SendRuleStatus("Pending", null);
        public void SetRemoved() => SendRuleStatus("Deleted", null);

        /// <summary>
        /// Once ten distinct messages have been seen, every further warning is dropped, including
        /// repeats of earlier ones.
        /// </summary>
        public virtual void SendWarning(RookError error)
        {
            if (ShouldSilenceLog(error, warningCache))
            {
                return;
            }

            RookLogger.Instance().Warning(error.getMessage());
            output.SendWarning(augId, error);
        }

        /// <summary>
        /// Always logs, but if the rule is already in Error the status update is skipped, so a
        /// second error is not sent.
        /// </summary>
        public void SendError(RookError error)
        {
            RookLogger.Instance().Error(error.getMessage());
            SendRuleStatus("Error", error);
        }
        /// <summary>
        /// Each hit gets a fresh namespace, so store and temp start empty and nothing carries over
        /// between hits.
        /// </summary>
        private ContainerNamespace createAugNamespace(Frame frame)
        {
            ContainerNamespace ns = new ContainerNamespace();
            ns.WriteAttribute("frame", new FrameNamespace(frame));
            ns.WriteAttribute("stack", new StackNamespace(frame));
            ns.WriteAttribute("store", new ContainerNamespace());
            ns.WriteAttribute("temp", new ContainerNamespace());
            ns.WriteAttribute("utils", new DotNetUtilsNamespace());
            ns.WriteAttribute("trace", new TracingNamespace());
            ns.WriteAttribute("state", new ProcessStateNamespace());
            return ns;
        }

        /// <summary>
        /// Returns true for a message already cached or when the cache is full; otherwise it
        /// records the message and lets it through. With a size of ten, the first ten distinct
        /// messages each pass once.
        /// </summary>
        private bool ShouldSilenceLog(RookError error, LogCache logCache)
        {
            string message = error.getMessage();
            if (logCache.isFull() || logCache.contains(message))
            {
                return true;
            }

            logCache.put(message);
            return false;
        }
    }
}
