/*
 * Gathers a snapshot of the running process and its environment into an Information object, then
 * converts it into the AgentInformation protobuf message. Collect creates an empty object and
 * hands it to AgentInformation_.CollectInto. That method calls the nested collectors in a fixed
 * order, each writing its own fields into the shared instance, and then records the executable,
 * the arguments, the process id and the debug flag. Most collectors swallow their failures, so a
 * missing network, file or assembly only leaves a field at its default. PackAgentInfo then copies
 * the fields into nested protobuf messages and merges user labels, debug markers, tags, the
 * cluster namespace and serverless details into the label map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Versioning;

namespace ZalviTro.Com
{
    internal class Information
    {
        /// <summary>
        /// PackAgentInfo treats this value, like the empty string, as meaning there is no namespace
        /// when it decides whether to add the k8s_namespace label.
        /// </summary>
        private const string k8s_namespace_default = "unread_default";
        private const string k8sNamespaceFileName_default = "/var/run/secrets/kubernetes.io/serviceaccount/namespace";
        public string agentId = "";
        public string version = "";
        public string commit = "";
        public string ipAddr = "";
        public string network = "";

        public string hostName = "";
        public string os = "";
        public string osVersion = "";
        public string distro = "";
        public string arch = "";

        public string platform = "";
        public string platformVersion = "";
        public string platformVariant = "";

        public string scmCommit = "";
        public string origin = "";
        /// <summary>
        /// Each entry has the form "origin;commit". PackAgentInfo splits it on ';' and reads both
        /// parts.
        /// </summary>
        public List<string> sources = new List<string>();

        public string executable = "";
        public List<string> commandArguments = new List<string>();
        public uint processId;

        public Dictionary<string, string> labels = new Dictionary<string, string>();
        /// <summary>
        /// Null by default. PackAgentInfo adds tags only when this is non-null.
        /// </summary>
        public List<string> tags;
        public bool debug;

        /// <summary>
        /// ClusterInformation_ always overwrites this during Collect, either with the file contents
        /// or with an empty string.
        /// </summary>
        public string k8s_namespace = "k8s_namespace_default";
        public string k8sNamespaceFileName = k8sNamespaceFileName_default;

        public Dictionary<string, string> serverlessInfo = new Dictionary<string, string>();

        /// <summary>
        /// The path argument replaces the default namespace file location before any collector
        /// runs, because ClusterInformation_ reads the path from this object.
        /// </summary>
        public static Information Collect(bool debug, string k8sNamespaceFile = k8sNamespaceFileName_default)
        {
            Information info = new Information();

            info.k8sNamespaceFileName = k8sNamespaceFile;

            AgentInformation_.CollectInto(ref info, debug);

            return info;
        }

        private static class SCMInformation_
        {
            /// <summary>
            /// Uses the SOLLETO_GIT environment variable when it is set. Otherwise it asks
            /// Git.FindRoot, starting from the current working directory, and logs the result at
            /// debug level.
            /// </summary>
            private static string GetGitRoot()
            {
                string gitRoot = Utils.GetEnvironmentVariable("SOLLETO_GIT", "");
                if (string.IsNullOrEmpty(gitRoot))
                {
                    gitRoot = Git.FindRoot(Directory.GetCurrentDirectory());
                    RookLogger.Instance().Debug("Git root folder at {0}", gitRoot);
                }

                return gitRoot;
            }

            /// <summary>
            /// Looks for a custom attribute whose first constructor argument is the string
            /// "GitHash" and takes its second argument. That value is returned only if splitting it
            /// on ';' gives exactly two parts: "origin;abc" is returned, while "abc" yields null. A
            /// null assembly yields an empty string and then null, and so does any exception.
            /// </summary>
            private static string GetCommitFromManifest(Assembly a)
            {
                try
                {
                    var gitHash = a?.CustomAttributes
                    .Where(c => c.ConstructorArguments.Count >= 2 && c.ConstructorArguments[0].Value as string == "GitHash")
                    .Select(c => c.ConstructorArguments[1].Value as string).FirstOrDefault()
                    ?? "";

                    var gitHashParts = gitHash.Split(';');
                    if (gitHashParts.Length == 2)
                    {
                        return gitHash;
                    }
                }
                catch { }

                return null;
            }

            private static void InitSourcesList(ref Information info)
            {
                // Only assemblies with a non-empty Location ending in .dll or .exe (in any case)
                // are examined. Assemblies whose Location read throws are skipped by the empty
                // catch.
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                { //List All the Assemblies on the Current Domain.

                    try
                    {
                        string location = assembly.Location;
                        if (!location.Equals("")) 
                        {
                            string locationLower = location.ToLower();
                            if (locationLower.EndsWith(".dll") || locationLower.EndsWith(".exe"))
                            {
                                var commit = GetCommitFromManifest(assembly);
                                // Duplicates are skipped, so several assemblies built from the
                                // same commit add only one entry.
                                if (commit != null && !info.sources.Contains(commit))
                                {
                                    info.sources.Add(commit);
                                }
                            }
                        }
                    } 
                    catch { }
                }


                // Check for build configuration sources
                if (Consts.GitConfiguration_SOURCES.Count > 0)
                {
                    // Build-configured sources take precedence: when any exist, the environment
                    // variable is never read. These entries are added without a duplicate check.
                    foreach(KeyValuePair<string, string> gitSource in Consts.GitConfiguration_SOURCES)
                    {
                        info.sources.Add(gitSource.Key + ";" + gitSource.Value);
                    }
                }
                else
                {
                    // Check for compiled sources information
                    string sources = Utils.GetEnvironmentVariable("SOLLETO_SOURCES", "");

                    // The variable holds a ';'-separated list of "origin#commit" pairs. Entries
                    // that do not split into exactly two parts on '#' are ignored, so "a#1;b;c#3"
                    // adds "a;1" and "c;3".
                    if (sources != "")
                    {
                        foreach (var source in sources.Split(';'))
                        {
                            string[] split = source.Split('#');

                            if (split.Length == 2)
                            {
                                info.sources.Add(split[0] + ";" + split[1]);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Commit and origin are each taken first from the build configuration, then from an
            /// environment variable, then from the git repository. Only when both end up non-empty
            /// is the pair added, and it goes in as the first source, ahead of the assembly and
            /// configured sources.
            /// </summary>
            public static void CollectInto(ref Information info)
            {
                // scmCommit
                if (Consts.GitConfiguration_COMMIT != null && !Consts.GitConfiguration_COMMIT.Equals("")) info.scmCommit = Consts.GitConfiguration_COMMIT;
                else info.scmCommit = Utils.GetEnvironmentVariable("SOLLETO_COMMIT", "");

                if (info.scmCommit.Equals(""))
                    info.scmCommit = Git.GetRevision(GetGitRoot());

                // origin
                if (Consts.GitConfiguration_ORIGIN != null && !Consts.GitConfiguration_ORIGIN.Equals("")) info.origin = Consts.GitConfiguration_ORIGIN;
                else info.origin = Utils.GetEnvironmentVariable("SOLLETO_REMOTE_ORIGIN", "");

                if (info.origin.Equals(""))
                    info.origin = Git.GetRemoteOrigin(GetGitRoot());

                // Build sources
                if (!info.scmCommit.Equals("") && !info.origin.Equals(""))
                {
                    info.sources.Add(info.origin + ";" + info.scmCommit);
                }

                InitSourcesList(ref info);
            }
        }

        private static class NetworkInformation_
        {
            public static void CollectInto(ref Information info)
            {
                try
                {
                    // Takes the first IPv4 address resolved for the local host name and ignores
                    // IPv6 addresses. Any DNS failure leaves ipAddr empty.
                    IPAddress[] localIPs = Dns.GetHostEntry(Dns.GetHostName()).AddressList;

                    foreach (var localIp in localIPs)
                    {
                        if (localIp.AddressFamily == AddressFamily.InterNetwork)
                        {
                            info.ipAddr = localIp.ToString();
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private static class SystemInformation_
        {
            public static void CollectInto(ref Information info)
            {
                info.hostName = System.Environment.MachineName;
                var systemDetails = new Utils.SystemDetails();

                info.os = systemDetails.os.Platform.ToString();
                info.osVersion = systemDetails.os.VersionString;
                info.arch = systemDetails.arch;

                info.distro = "";
            }
        }

        private static class VersionInformation_
        {
            public static void CollectInto(ref Information info)
            {
                info.version = Consts.VersionConfiguration_VERSION;
                info.commit = Consts.VersionConfiguration_COMMIT;
            }
        }

        private static class PlatformInformation_
        {
            public static void CollectInto(ref Information info)
            {
                info.platform = "dotnet";

                var a = Assembly.GetEntryAssembly();
                var attr = a?.GetCustomAttribute<TargetFrameworkAttribute>();
                // Joins the entry assembly's target framework display name, the framework name and
                // the runtime version with " : ". If there is no entry assembly or no attribute,
                // the first two parts become empty strings and only the runtime version carries a
                // value.
                info.platformVersion = attr?.FrameworkDisplayName + " : " + attr?.FrameworkName + " : " + System.Environment.Version.ToString();
            }
        }

        private static class ClusterInformation_
        {
            public static void CollectInto(ref Information info)
            {
                // A missing file sets the namespace to empty, which PackAgentInfo treats as
                // meaning there is no namespace.
                if (!System.IO.File.Exists(info.k8sNamespaceFileName))
                {
                    info.k8s_namespace = "";
                    return;
                }

                string k8sNamespace = "";
                try
                {
                    // The contents are used exactly as read, including any trailing newline. A
                    // read failure is logged, and the namespace is left empty.
                    k8sNamespace = System.IO.File.ReadAllText(info.k8sNamespaceFileName);
                }
                catch(Exception exp)
                {
                    RookLogger.Instance().Warning("Failed to read Kubernates namespace information, check that '/var/run/secrets/kubernetes.io/serviceaccount/namespace' is valid", exp);
                }

                info.k8s_namespace = k8sNamespace;
            }
        }

        private static class ServerlessInformation_
        {
            private static bool IsAWSLambda()
            {
                return Utils.GetEnvironmentVariable("AWS_LAMBDA_FUNCTION_NAME", "") != "";
            }

            private static bool IsGoogleCloudFunction()
            {
                return Utils.GetEnvironmentVariable("FUNCTION_TARGET", "") != ""
                && Utils.GetEnvironmentVariable("FUNCTION_SIGNATURE_TYPE", "") != "";
            }

            private static bool IsCloudRunOrFireBase()
            {
                return Utils.GetEnvironmentVariable("K_SERVICE", "") != ""
                && Utils.GetEnvironmentVariable("K_REVISION", "") != ""
                && Utils.GetEnvironmentVariable("K_CONFIGURATION", "") != ""
                && Utils.GetEnvironmentVariable("PORT", "") != "";
            }

            private static bool IsAzureFunction()
            {
                return Utils.GetEnvironmentVariable("FUNCTIONS_WORKER_RUNTIME", "") != ""
                && Utils.GetEnvironmentVariable("WEBSITE_SITE_NAME", "") != "";
            }

            /// <summary>
            /// The checks run in order, and only the first platform that matches contributes
            /// entries. Cloud Functions and Cloud Run share one branch, in which FUNCTION_NAME wins
            /// over K_SERVICE. The serverless marker is added whenever a function_name entry was
            /// recorded, even if that entry's value is empty.
            /// </summary>
            public static void CollectInto(ref Information info)
            {
                if (IsAWSLambda())
                {
                    info.serverlessInfo.Add("function_name", Utils.GetEnvironmentVariable("AWS_LAMBDA_FUNCTION_NAME", ""));
                    info.serverlessInfo.Add("aws_region", Utils.GetEnvironmentVariable("AWS_REGION", ""));
                }
                else if (IsGoogleCloudFunction() || IsCloudRunOrFireBase())
                {
                    string functionName = Utils.GetEnvironmentVariable("FUNCTION_NAME", "");
                    if (functionName == "") functionName = Utils.GetEnvironmentVariable("K_SERVICE", "");

                    info.serverlessInfo.Add("function_name", functionName);
                }
                else if (IsAzureFunction())
                {
                    info.serverlessInfo.Add("function_name", Utils.GetEnvironmentVariable("WEBSITE_SITE_NAME", ""));
                    info.serverlessInfo.Add("azure_region", Utils.GetEnvironmentVariable("REGION_NAME", ""));
                }

                if (info.serverlessInfo.ContainsKey("function_name")) info.serverlessInfo.Add("solleto_serverless", "true");
            }
        }

        private static class AgentInformation_
        {
            public static void CollectInto(ref Information info, bool debug)
            {
                VersionInformation_.CollectInto(ref info);
                NetworkInformation_.CollectInto(ref info);
                SystemInformation_.CollectInto(ref info);
                PlatformInformation_.CollectInto(ref info);
                SCMInformation_.CollectInto(ref info);
                ClusterInformation_.CollectInto(ref info);

                ServerlessInformation_.CollectInto(ref info);

                try
                {
                    // If the process name cannot be read, executable stays empty.
                    info.executable = Process.GetCurrentProcess().ProcessName;
                }
                catch
                {
                }

                info.commandArguments = Environment.GetCommandLineArgs().ToList();
                // GetCommandLineArgs puts the program name first. Removing by value removes the
                // first matching element, which is that first entry, so only the real arguments
                // remain.
                info.commandArguments.Remove(info.commandArguments[0]);
                info.processId = (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
                info.debug = debug;
            }
        }

        public static global::Com.Solleto.AgentInformation PackAgentInfo(Information info)
        {
            var agentInfo = new global::Com.Solleto.AgentInformation();
            agentInfo.AgentId = info.agentId;

            var versionInfo = new global::Com.Solleto.VersionInformation();
            versionInfo.Version = info.version;
            versionInfo.Commit = info.commit;
            agentInfo.Version = versionInfo;

            var networkInfo = new global::Com.Solleto.NetworkInformation();
            networkInfo.IpAddr = info.ipAddr;
            networkInfo.Network = info.network;
            agentInfo.Network = networkInfo;

            var systemInfo = new global::Com.Solleto.SystemInformation();
            systemInfo.Hostname = info.hostName;
            systemInfo.Os = info.os;
            systemInfo.OsVersion = info.osVersion;
            systemInfo.Distro = info.distro;
            systemInfo.Arch = info.arch;
            agentInfo.System = systemInfo;

            var platformInfo = new global::Com.Solleto.PlatformInformation();
            platformInfo.Platform = info.platform;
            platformInfo.Version = info.platformVersion;
            platformInfo.Variant = info.platformVariant;
            agentInfo.Platform = platformInfo;

            var scmInfo = new global::Com.Solleto.SCMInformation();
            scmInfo.Commit = info.scmCommit;
            scmInfo.Origin = info.origin;
            foreach (var sourceStr in info.sources)
            {
                // The part before ';' becomes the remote origin URL and the part after it becomes
                // the commit, so "repo;abc" gives origin "repo" and commit "abc".
                string[] sourceSplit = sourceStr.Split(';');
                global::Com.Solleto.SCMInformation.Types.SourceInfo source = new global::Com.Solleto.SCMInformation.Types.SourceInfo()
                {
                    RemoteOriginUrl = sourceSplit[0],
                    Commit = sourceSplit[1]
                };
                scmInfo.Sources.Add(source);
            }
            agentInfo.Scm = scmInfo;
            
            agentInfo.Executable = info.executable;
            agentInfo.CommandArguments.AddRange(info.commandArguments.ToArray());
            agentInfo.ProcessId = info.processId;

            // User labels are copied first, so the checks below can give them priority over
            // derived labels.
            foreach (KeyValuePair<string, string> entry in info.labels)
            {
                agentInfo.Labels.Add(entry.Key, entry.Value);
            }

            if (info.debug)
            {
                agentInfo.Labels.Add("solleto_debug", "on");
                agentInfo.Labels.Add("solleto_runtime_build", GetRuntimeBuild());
            }

            if (info.tags != null)
            {
                agentInfo.Tags.AddRange(info.tags);
            }

            // Added only when a namespace was actually read and no label named k8s_namespace is
            // already present, so a user-supplied label takes precedence.
            if(info.k8s_namespace != "" && info.k8s_namespace != k8s_namespace_default && !agentInfo.Labels.ContainsKey("k8s_namespace"))
            {
                agentInfo.Labels.Add("k8s_namespace", info.k8s_namespace);
            }

            // A serverless entry becomes a label only when the user labels lack that key and the
            // entry's value is non-empty. A clash with a user label is logged at debug level and
            // the user's value is kept. Empty values are dropped without a log, for example
            // aws_region when AWS_REGION is unset.
            foreach (KeyValuePair<string, string> serverless in info.serverlessInfo)
            {
                if (!info.labels.ContainsKey(serverless.Key) && !String.IsNullOrEmpty(serverless.Value))
                {
                    agentInfo.Labels.Add(serverless.Key, serverless.Value);
                }
                else if (info.labels.ContainsKey(serverless.Key))
                {
                    RookLogger.Instance().Debug("Label " + serverless.Key + " already exists with value: " + serverless.Value);
                }
            }

            return agentInfo;
        }

        static string GetRuntimeBuild()
        {
            return ".NET Core 3.0";
        }
    }
}
