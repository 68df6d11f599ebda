/*
 * Turns agent events (rule status changes, aug reports and log records) into protobuf messages and
 * hands them to AgentCom. Each kind goes through its own TokenBucket, so sends beyond the
 * configured rate are dropped and the bucket's callback reports the drop. A closing flag, set by
 * Close and cleared by StartSendingMessages, gates every public send method. When AgentCom reports
 * a full queue, the aug id is remembered in a locked set. After that, only one warning is sent per
 * aug until a later send succeeds or the rule is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using Com.Solleto;
using Google.Protobuf;
using ZalviTro.Processor;
using ZalviTro.Processor.Namespaces;
using static ZalviTro.Exceptions;
using Exception = System.Exception;

namespace ZalviTro.Com
{
    internal class Output
    {
        protected AgentCom agentCom;
        private bool agentComInitialized = false;
        private string agentId = "";
        private Dictionary<string, string> labels = new Dictionary<string, string>();
        private List<string> tags = null;
        private bool closing = false;
        private bool logSerializationErrors = false;

        /// <summary>
        /// Aug ids that have already been warned about a full queue. It is read and written from
        /// the send paths, so it uses a lock-guarded set.
        /// </summary>
        private readonly SynchronizedSet _skippedAugIds = new SynchronizedSet();

        /// <summary>
        /// Maps logger verbosity values to protobuf log levels. Levels missing from this map are
        /// sent as Warning.
        /// </summary>
        private Dictionary<int, LogMessage.Types.LogLevel> logLevels = new Dictionary<int, LogMessage.Types.LogLevel>
        {
            { (int)RookLogger.Verbosity.DEBUG, LogMessage.Types.LogLevel.Debug },
            { (int)RookLogger.Verbosity.INFO, LogMessage.Types.LogLevel.Info },
            { (int)RookLogger.Verbosity.WARNING, LogMessage.Types.LogLevel.Warning },
            { (int)RookLogger.Verbosity.ERROR, LogMessage.Types.LogLevel.Error }
        };

        private TokenBucket ruleStatusUpdatesBucket;
        private TokenBucket userMessageBucket;
        private TokenBucket logMessageBucket;

        public Output(bool logError)
        {
            logSerializationErrors = logError;
            ruleStatusUpdatesBucket = new TokenBucket(Consts.OutputWsConfiguration_MAX_STATUS_UPDATES, Consts.OutputWsConfiguration_BUCKET_REFRESH_RATE, () =>
            {
                RookLogger.Instance().Error("Limit reached, dropping status updates");
            });
            userMessageBucket = new TokenBucket(Consts.OutputWsConfiguration_MAX_AUG_MESSAGES, Consts.OutputWsConfiguration_BUCKET_REFRESH_RATE, () =>
            {
                RookLogger.Instance().Error("Limit reached, dropping aug report messages");
            });
            // Debug mode raises the log item limit to 2000. When the limit is hit, the callback
            // calls internalSendLogMessage directly, which bypasses this bucket, so the drop
            // notice itself is not counted against the limit. Its timestamp is computed from the
            // local DateTime.Now.
            logMessageBucket = new TokenBucket(Configuration.Debug ? 2000 : Consts.OutputWsConfiguration_MAX_LOG_ITEMS, Consts.OutputWsConfiguration_BUCKET_REFRESH_RATE, () =>
            {
                internalSendLogMessage((int)RookLogger.Verbosity.Warning, (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds, "", "", "Limit reached, dropping log messages", "Limit reached, dropping log messages", null);
            });

            // Paired with RemoveOutput in Close.
            RookLogger.RegisterOutput(this);
        }

        public void Close()
        {
            closing = true;
            RookLogger.RemoveOutput(this);
        }
        
        public bool IsAgentComInitialized()
        {
            return agentComInitialized;
        }

        public void setAgentComInitialized()
        {
            agentComInitialized = true;
        }

        public void setAgentCom(AgentCom agentCom)
        {
            this.agentCom = agentCom;
        }

        public void setAgentId(string agentId)
        {
            this.agentId = agentId;
        }

        public virtual void SendWarning(string ruleId, RookError error)
        {
            SendRuleStatus(ruleId, "Warning", error);
        }

        /// <summary>
        /// Sends nothing while closing or when the status bucket is empty. A Deleted status removes
        /// the id from the skipped set, so a later full queue for the same id warns again. If the
        /// error fails to serialize, the message is sent without an error instead of being dropped.
        /// A full queue drops the message silently.
        /// </summary>
        public virtual void SendRuleStatus(string ruleId, string active, RookError error)
        {
            if (closing)
            {
                return;
            }

            ruleStatusUpdatesBucket.doIfAvailable(() =>
            {
                if (active.Equals("Deleted"))
                {
                    _skippedAugIds.Remove(ruleId);
                }
                
                var message = new RuleStatusMessage();
                message.AgentId = agentId;
                message.RuleId = ruleId;
                message.Active = active;
                if (error != null)
                {
                    try
                    {
                        var errorPiece = new Error();
                        error.dumps(ref errorPiece, new NamespaceSerializer(false));

                        message.Error = errorPiece;
                    }
                    catch (Exception)
                    {
                    }
                }

                try
                {
                    agentCom.Add(message);
                }
                catch (SolleToputQueueFull) { }
            });
           
        }

        public virtual void SendUserMessage(string augId, string messageId, Namespace arguments)
        {
            if (closing || arguments == null)
            {
                return;
            }

            userMessageBucket.doIfAvailable(() =>
            {
                EnvelopeWrapperBase envelope;
                // With protobuf version 2, serialization is deferred to the wrapper. The older
                // path serializes now and re-parses the dumped bytes as a Variant. If that fails,
                // it sends an empty Variant instead of dropping the report.
                if (Configuration.Protobuf_Version2)
                {
                    envelope = new Variant2EnvelopeWrapper(agentId, augId, messageId, arguments);
                }
                else
                {
                    var message = new AugReportMessage();
                    message.AgentId = agentId;
                    message.AugId = augId;
                    message.ReportId = messageId;

                    var serializer = new NamespaceSerializer(Configuration.StringCache_UserMessage);
                    
                    try
                    {
                        message.Arguments = Variant.Parser
                            .ParseFrom(serializer.Dump(arguments, true).ToByteArray());
                    }
                    catch (Exception exp)
                    {
                        if(logSerializationErrors)
                        {
                            RookLogger.Instance().Error("Error while sending rule status", exp);
                        }

                        message.Arguments = new Variant();
                    }

                    message.StringsCache.Add(serializer.GetStringCache());
                    envelope = new EnvelopeWrapper(message);
                }

                try
                {
                    agentCom.Add(envelope);
                    // A successful add clears the skipped mark, so a later full queue warns again
                    // for this aug.
                    _skippedAugIds.Remove(augId);
                }
                catch (SolleToputQueueFull)
                {
                    SendOutputQueueFullWarning(augId);
                }
            });
        }

        public void SendLogMessage(int level, long timeInMillis, string className, string methodName, string text, string formattedMessage, ContainerNamespace arguments)
        {
            if (closing)
            {
                return;
            }

            logMessageBucket.doIfAvailable(() =>
            {
                internalSendLogMessage(level, timeInMillis, className, methodName, text, formattedMessage, arguments);
            });
        }

        private void internalSendLogMessage(int level, long timeInMillis, string className, string methodName, string text, string formattedMessage, ContainerNamespace arguments)
        {
            // Log messages that arrive before AgentCom is set are discarded.
            if (agentCom == null)
            {
                return;
            }

            var message = new LogMessage();
            // Rebuilds a DateTime from the epoch offset in milliseconds before converting it to a
            // protobuf Timestamp.
            DateTime datetime = new DateTime(1970, 1, 1);
            datetime = datetime.AddMilliseconds(timeInMillis);
            message.Timestamp = Timestamp.FromDateTime(datetime.ToUniversalTime());
            message.AgentId = agentId;
            if (logLevels.ContainsKey(level))
            {
                message.Level = logLevels[level];
            }
            else
            {
                message.Level = LogMessage.Types.LogLevel.Warning;
            }
            message.ClassName = className;
            message.MethodName = methodName;
            message.Text = text;
            message.FormattedMessage = formattedMessage;

            if (arguments != null)
            {
                var serializer = new NamespaceSerializer(false);
                try
                {
                    // If the arguments fail to serialize, the error is swallowed and
                    // LegacyArguments is left unset, so the log line is still sent.
                    message.LegacyArguments = serializer.DumpT(arguments, this.logSerializationErrors);
                }
                catch (Exception) { }
            }

            try
            {
                agentCom.Add(message);
            }
            catch (SolleToputQueueFull) { }
        }

        public void StartSendingMessages()
        {
            this.closing = false;
        }


        public void setTags(List<string> tags, Dictionary<string, string> labels)
        {
            this.tags = tags;
            this.labels = labels;
        }

        public bool isUserMessageQueueFull()
        {
            // True when the user-message bucket is exhausted, or when AgentCom has been set and
            // its queue reports full.
            return userMessageBucket.isExhausted() || (agentCom != null && agentCom.isQueueFull());
        }

        public void SendOutputQueueFullWarning(string augId)
        {
            // Only the first full-queue event for an aug id sends a warning status and a log line.
            // The id stays marked until a successful send or a Deleted status removes it. The
            // warning status itself still passes through the status bucket and can be dropped
            // there.
            if (_skippedAugIds.Contains(augId))
            {
                return;
            }
            
            _skippedAugIds.Add(augId);

            var error = new RookError(new SolleToputQueueFull());
            SendRuleStatus(augId, "Warning", error);

            RookLogger.Instance().Warning("Skipping aug (" + augId + ") execution because the queue is full");
        }
    }

    /// <summary>
    /// A minimal HashSet wrapper in which every operation takes the same lock.
    /// </summary>
    internal class SynchronizedSet
    {
        private readonly HashSet<string> _set = new HashSet<string>();
        private readonly object _mutex = new object();

        public void Add(string value)
        {
            lock (_mutex)
            {
                _set.Add(value);
            }
        }

        public void Remove(string value)
        {
            lock (_mutex)
            {
                _set.Remove(value);
            }
        }

        public bool Contains(string value)
        {
            lock (_mutex)
            {
                return _set.Contains(value);
            }
        }
    }
}
