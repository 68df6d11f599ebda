/*
 * Holds one lazily created process-wide instance that starts the agent. start fills each unset
 * option from environment variables, validates the token and labels, creates the logger, stores
 * the options in a static field and then calls Connect. Connect starts the trigger services and
 * aug manager, builds the AgentCom around the shared Output and blocks until the connection task
 * completes or times out. The constructor hooks process exit to Close, which closes AgentCom
 * before StopServices tears down the services and closes the logger last. Flush and FlushAsync
 * forward to AgentCom once it exists, and servicesStarted makes a second start throw.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using ZalviTro.Com;
using Solleto;

namespace ZalviTro
{
    /// <summary>
    /// Outside code reaches the instance only through Instance, because the constructor is private;
    /// each construction would hook the exit and task handlers again.
    /// </summary>
    class Singleton
    {
        public static Singleton Instance
        {
            get
            {
                // Creates the instance on first access; IsInitialized reports whether that has
                // happened without creating it.
                if (Singleton.instance == null)
                {
                    Singleton.instance = new Singleton();
                }
                return Singleton.instance;
            }
        }



        /// <summary>
        /// Passes the assembly together with its symbol and image bytes straight to
        /// AssemblyWrapper.LoadAssembly; it does not touch the instance.
        /// </summary>
        public static void LoadAssembly(System.Reflection.Assembly a, byte[] pdb, byte[] assembly)
        {
            Services.Instrumentation.AssemblyWrapper.LoadAssembly(a, pdb, assembly);
        }

        public static bool IsInitialized()
        {
            return Singleton.instance != null;
        }

        /// <summary>
        /// Each option left null or empty is filled from its environment variable, with a
        /// hard-coded default when the variable is unset, so an explicit value in opts wins. Quiet
        /// and Debug are applied to Configuration before the repeated-start check, so a second call
        /// still changes them before it throws.
        /// </summary>
        public static void start(Rook.RookOptions opts)
        {
            if (!opts.debug.HasValue)
            {
                opts.debug = (Solleto.Sanitizer.GetSanitizedEnvironmentVariableAsBoolean("SOLLETO_DEBUG", false));
            }
            if (!opts.quiet.HasValue)
            {
                opts.quiet = (Solleto.Sanitizer.GetSanitizedEnvironmentVariableAsBoolean("SOLLETO_QUIET", false));
            }
            Configuration.Quiet = opts.quiet.Value;
            if (!opts.debug_instrumentation.HasValue)
            {
                opts.debug_instrumentation = (Solleto.Sanitizer.GetSanitizedEnvironmentVariableAsBoolean("SOLLETO_DEBUG_INST", false));
            }
            Configuration.Debug = opts.debug.Value;

            Singleton instance = Singleton.Instance;
            // This check sits outside the try, so the repeated-start exception escapes without any
            // of the console or log messages below.
            if (instance.servicesStarted)
            {
                throw new SystemException("Rook started multiple times");
            }
            try
            {
                // Unlike the other flags, the monitor defaults to disabled when the variable is
                // unset.
                if (!opts.disableMonitor.HasValue)
                {
                    opts.disableMonitor = (Solleto.Sanitizer.GetSanitizedEnvironmentVariableAsBoolean("SOLLETO_DISABLE_MONITOR", true));
                }
                if (!opts.log_to_stderr.HasValue)
                {
                    opts.log_to_stderr = (Solleto.Sanitizer.GetSanitizedEnvironmentVariableAsBoolean("SOLLETO_LOG_TO_STDERR", false));
                }
                if (!opts.log_to_file.HasValue)
                {
                    opts.log_to_file = (Solleto.Sanitizer.GetSanitizedEnvironmentVariableAsBoolean("SOLLETO_LOG_TO_FILE", false));
                }
                if (opts.log_file.Equals(string.Empty))
                {
                    opts.log_file = (Solleto.Sanitizer.GetSanitizedEnvironmentVariable("SOLLETO_LOG_FILE"));
                }
                if (opts.log_level.Equals(string.Empty))
                {
                    opts.log_level = (Solleto.Sanitizer.GetSanitizedEnvironmentVariable("SOLLETO_LOG_LEVEL"));
                }
                // An empty host and empty SOLLETO_CONTROLLER_HOST means the default controller,
                // which then demands a token. A host given in any way counts as cloud and lets the
                // token stay empty.
                bool isRunningInCloud = true;
                if (opts.host == null || opts.host.Equals(string.Empty))
                {
                    opts.host = (Solleto.Sanitizer.GetSanitizedEnvironmentVariable("SOLLETO_CONTROLLER_HOST"));
                    if (opts.host.Equals(string.Empty))
                    {
                        isRunningInCloud = false;
                        opts.host = "wss://control.sdk-service.example";
                    }
                }

                if (opts.host.Equals("staging.control.sdk-service.example") || opts.host.Equals("control.sdk-service.example"))
                {
                    opts.host = string.Concat("wss://", opts.host);
                }
                if (!opts.port.HasValue)
                {
                    string portAsString = (Solleto.Sanitizer.GetSanitizedEnvironmentVariable("SOLLETO_CONTROLLER_PORT"));
                    // An empty variable selects Consts.ControllerAddress_PORT; otherwise the text
                    // must parse as an integer, so "8443" gives 8443, while a non-numeric value
                    // makes Int32.Parse throw a FormatException that reaches the general catch
                    // below.
                    opts.port = portAsString.Equals(string.Empty) ? Consts.ControllerAddress_PORT : Int32.Parse(portAsString);
                }
                if (opts.token.Equals(string.Empty))
                {
                    opts.token = (Solleto.Sanitizer.GetSanitizedEnvironmentVariable("SOLLETO_TOKEN"));
                }
                // The token is required only when no host came from opts or the environment; the
                // check runs after the environment fallback, so either source satisfies it.
                if (opts.token.Equals(string.Empty) && !isRunningInCloud)
                {
                    throw new Exceptions.RookMissingToken();
                }
                if(opts.token != String.Empty)  //Token can be empty while in the cloud - might be set later.
                {
                    // A token that is not exactly 64 letters or digits throws RookInvalidOptions,
                    // which the catch below reports and rethrows.
                    validateToken(opts.token);
                }

                if (opts.proxy.Equals(string.Empty))
                {
                    opts.proxy = (Solleto.Sanitizer.GetSanitizedEnvironmentVariable("SOLLETO_PROXY"));
                }
                if (opts.tags.Count == 0)
                {
                    string rookTags = (Solleto.Sanitizer.GetSanitizedEnvironmentVariable("SOLLETO_ROOK_TAGS"));
                    if (!rookTags.Equals(string.Empty))
                    {
                        // Quotes are stripped before splitting on semicolons, so "a";'b' becomes
                        // the tags a and b, while empty segments such as the middle of a;;b stay
                        // in the list.
                        opts.tags = Regex.Replace(rookTags, "['\"]", "").Split(';').ToList();
                    }
                }
                if (opts.labels.Count == 0)
                {
                    string labels = (Solleto.Sanitizer.GetSanitizedEnvironmentVariable("SOLLETO_LABELS"));
                    if (!labels.Equals(string.Empty))
                    {
                        // Quotes are stripped, pairs split on commas and each pair on colons:
                        // 'env':prod, team : x, bad, :y, a:b:c yields env=prod and team=x, while
                        // bad and a:b:c do not split into exactly two parts and :y has an empty
                        // key, so those three are skipped.
                        List<String> labelsList = Regex.Replace(labels, "['\"]", "").Split(',').ToList();
                        for (int i = 0; i < labelsList.Count; i++)
                        {
                            string[] entry = labelsList[i].Split(':');
                            if (entry.Length == 2)
                            {
                                string key = entry[0].Trim();
                                string val = entry[1].Trim();
                                if (!key.Equals(string.Empty))
                                {
                                    opts.labels.Add(key, val);
                                }
                            }
                        }
                    }
                }
                // Labels from opts and from the environment are both checked here; any key
                // beginning with $ throws RookInvalidLabel.
                foreach (var key in opts.labels.Keys)
                {
                    validateLabel(key);
                }

                if (opts.debug.Value)
                {
                    // Prints opts through its ToString only when debug is on.
                    Console.WriteLine(opts);
                }

                // Each git setting overwrites the static Consts value only when given; an empty
                // source list leaves the existing Consts value in place.
                if (opts.git_commit != null)
                {
                    Consts.GitConfiguration_COMMIT = opts.git_commit;
                }

                if (opts.git_origin != null)
                {
                    Consts.GitConfiguration_ORIGIN = opts.git_origin;
                }

                if (opts.git_sources != null && opts.git_sources.Count > 0)
                {
                    Consts.GitConfiguration_SOURCES = opts.git_sources;
                }

                // The logger is created only after all validation, which is why the validation
                // failures are reported through the console in the catch below rather than through
                // RookLogger.
                RookLogger.CreateLogger(opts);

                // The reported version is read from the assembly that contains RookLogger.
                Consts.VersionConfiguration_VERSION = typeof(RookLogger).Assembly.GetName().Version.ToString();
                RookLogger.Instance().Debug("Solleto SDK for dotnet: {0}", Consts.VersionConfiguration_VERSION);
                RookLogger.Instance().Debug("Dotnet Version: {0}", Environment.Version.ToString());
                instance.output = new ZalviTro.Com.Output(opts.debug.Value);

                // Must be assigned before Connect, which reads host, port, proxy, token, tags and
                // labels from this static field rather than from a parameter.
                Singleton.opts = opts;
              
                instance.Connect(opts.disableMonitor.Value);
            }
            catch (Exceptions.RookUnSupportedEnvironment x)
            {
                // Every handler ends in throw, so start never swallows a failure; throw_errors
                // only decides whether a message is printed first.
                if (!opts.throw_errors)
                {
                    Console.WriteLine("[Solleto] Unsupported DotNet. Solleto supports Dot net framework 4.5 or above");
                    Console.WriteLine("[Solleto] " + x.Message);
                    Console.WriteLine("[Solleto] For further information visit: https://docs.sdk-service.example/docs/sdk-setup.html#supported-versions-1");
                }
                throw;
            }
            
            catch (Exception e)
            {
                // Configuration and websocket errors get a console line; anything else, such as
                // the IOException from the connection timeout in Connect, is logged as a warning
                // instead, and both paths rethrow.
                if (e is Exceptions.RookMissingToken || e is Exceptions.RookInvalidOptions || e is Exceptions.RookInvalidLabel || e is Exceptions.RookWebSocketError)
                {
                    if (!opts.throw_errors)
                    {
                        Console.WriteLine("[Solleto] Failed to start Solleto: " + e.Message);
                    }
                    throw;
                }
                if (!opts.throw_errors)
                {
                    RookLogger.Instance().Warning("[Solleto] Failed to connect to the controller - will continue attempting in the background: " + e.Message);

                }
                throw;
            }
        }

        /// <summary>
        /// Blocks the calling thread on FlushAsync; since FlushAsync logs a failed flush instead of
        /// throwing it, this normally returns even when the flush fails.
        /// </summary>
        public static void Flush(TimeSpan timeout)
        {
            Singleton.FlushAsync(timeout).Wait();
        }

        public static async Task FlushAsync(TimeSpan timeout)
        {
            // Before Connect has created it, agentCom is null and the flush does nothing.
            var agentCom = Singleton.Instance.agentCom;
            if (agentCom != null)
            {
                try
                {
                    await agentCom.Flush(timeout);
                }
                catch (Exception e)
                {
                    RookLogger.SafeLog(RookLogger.Verbosity.LOG_VERBOSITY_ERROR, $"FlushAsync error: {e}", e);
                }
            }
        }

        /// <summary>
        /// Length is checked first, then characters: a 64-character string of letters and digits
        /// passes, while a 63-character one or one containing a dash throws RookInvalidOptions.
        /// </summary>
        public static void validateToken(string token)
        {
            if (token.Length != 64)
            {
                throw new Exceptions.RookInvalidOptions("Solleto token should be 64 characters");
            }

            Regex rgx = new Regex("^[0-9a-zA-Z]+$");
            if (!rgx.IsMatch(token))
            {
                throw new Exceptions.RookInvalidOptions("Solleto token must consist of only hexadecimal characters");
            }
        }
        /// <summary>
        /// Only the leading character is checked, so a key like $env is rejected while env$ passes.
        /// </summary>
        public static void validateLabel(string label)
        {
            if (label.StartsWith("$"))
            {
                throw new Exceptions.RookInvalidLabel(label);
            }
        }
        /// <summary>
        /// Runs once, from the first Instance access; it registers the static unobserved-task
        /// handler and this instance's exit handler, and nothing here unregisters them.
        /// </summary>
        private Singleton()
        {
            this.output = new ZalviTro.Com.Output(false);
            this.servicesStarted = false;
            this.triggerServices = null;
            this.augManager = null;
            this.agentCom = null;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                RookLogger.Instance().Error("Unobserved task exception: \n" + e.Exception.Message);
                // Log (inner) exception
                if (e.Exception.InnerException != null)
                {
                    RookLogger.Instance().Error("Unobserved task exception: \n" + e.Exception.InnerException.Message + " " + e.Exception.InnerException.StackTrace);
                }
                // Only exceptions whose stack trace or message mention ZalviTro are marked
                // observed; host application exceptions keep their default escalation.
                if ((e.Exception.StackTrace != null && e.Exception.StackTrace.Contains("ZalviTro")) || (e.Exception.Message != null && e.Exception.Message.Contains("ZalviTro")))
                {
                    e.SetObserved(); // Unobserved task exception - may terminate the process.
                                     // Observing it suppresses the exception in our SDK and allows the host application to keep running.
                }
            }
            catch (Exception ee)
            {
                // A failure while handling the event is logged and swallowed, so the handler does
                // not throw back into the event source.
                RookLogger.Instance().Error($"Unobserved task exception" + ee.Message);
            }
        }

        /// <summary>
        /// Closes the agent and services when the process exits; the inner catch logs a failed
        /// Close and still lets the finish line be logged.
        /// </summary>
        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    RookLogger.Instance().Info($"Exit handler called - closing");
                    Close();
                }
                catch (Exception ee)
                {
                    RookLogger.Instance().Warning($"Close failed", ee);
                }
                RookLogger.Instance().Info($"Exit handler finished");
            }
            catch
            {
                // It is dangerous to just rethrow an exception in exit handler - the .net framework might crash later on.
                // Therefore we do not rethrow! https://github.com/dotnet/coreclr/issues/22145
            }
        }

        /// <summary>
        /// A second call while started returns without creating new TriggerServices or AugManager;
        /// the aug manager is built on the trigger services and the shared Output, so those must
        /// exist first.
        /// </summary>
        public void StartServices(bool disableMonitor = false)
        {
            if (this.servicesStarted)
                return;

            this.triggerServices = new TriggerServices(disableMonitor);
            this.augManager = new AugManager(this.triggerServices, this.output);
            this.servicesStarted = true;
        }

        /// <summary>
        /// Clearing the flag and references lets a later StartServices build fresh ones; the
        /// services are closed before the logger.
        /// </summary>
        public void StopServices()
        {
            if (!this.servicesStarted)
                return; // Services are presumably stopped already by other thread.

            this.augManager = null;
            this.triggerServices.Close();
            this.triggerServices = null;
            this.servicesStarted = false;
            RookLogger.Close();
        }

        /// <summary>
        /// Returns null before services start and after StopServices.
        /// </summary>
        public TriggerServices GetTriggerServices()
        {
            return this.triggerServices;
        }

        /// <summary>
        /// start passes only the first argument, so this always waits for the connection.
        /// </summary>
        private void Connect(bool disableMonitor = false, bool shouldWaitForConnection = true)
        {
            this.StartServices(disableMonitor);
            RookLogger.Instance().Info("Connecting to controller");
            // Tags and labels go to Output before AgentCom exists; AgentCom then receives Output
            // and is wired back into it, so each holds the other.
            this.output.setTags(Singleton.opts.tags, Singleton.opts.labels);
            // Controller commands reach augManager through the CommandHandler, so StartServices
            // must have run first or the handler would be given null.
            this.agentCom = new ZalviTro.Com.AgentCom(this.output, Singleton.opts.host, Singleton.opts.port.Value, Singleton.opts.proxy, Singleton.opts.token, Singleton.opts.labels, Singleton.opts.tags, Singleton.opts.debug.Value, !opts.throw_errors, new CommandHandler(this.augManager));
            this.output.setAgentCom(this.agentCom);
            var taskCompletionSource = shouldWaitForConnection ? new TaskCompletionSource<Object>() : null;
            this.agentCom.ConnectToAgent(taskCompletionSource);
            // There is a requirement to always throw when failing to connect to the controller.
            // Given sync connect operation with a timeout, we make sure we throw on failures

            if (taskCompletionSource != null)
            {
                try
                {
                    // Wait returns false when Consts.AgentCom_CONNECTION_TIMEOUT passes with the
                    // task still pending, which becomes an IOException; a faulted task makes Wait
                    // throw AggregateException, unwrapped below so start sees the original type,
                    // such as RookWebSocketError.
                    if (!taskCompletionSource.Task.Wait(Consts.AgentCom_CONNECTION_TIMEOUT))
                    {
                        throw new System.IO.IOException("Failed to connect to the controller. Will keep trying");
                    }
                }
                catch (AggregateException e)
                {
                    throw e.InnerException;
                }
            }
        }

        /// <summary>
        /// AgentCom is closed before StopServices, so the connection is down before the services
        /// and the logger are torn down.
        /// </summary>
        private void Close()
        {
            RookLogger.Instance().Info("Shutting down");
            if (this.agentCom != null)
            {
                this.agentCom.Close();
            }
            this.StopServices();
        }

        /// <summary>
        /// Set by Instance and never reset here, so IsInitialized stays true after Close.
        /// </summary>
        private static Singleton instance = null;
        private ZalviTro.Com.Output output;
        /// <summary>
        /// Guards StartServices and StopServices against repeat calls and makes a second start
        /// throw.
        /// </summary>
        private bool servicesStarted;

        private TriggerServices triggerServices;

        private AugManager augManager;

       
        private ZalviTro.Com.AgentCom agentCom;

        /// <summary>
        /// Filled-in options from start; Connect reads them, so this is null until start reaches
        /// its assignment.
        /// </summary>
        private static Rook.RookOptions opts;
 
    }
}
