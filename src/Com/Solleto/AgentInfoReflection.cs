/*
 * Builds, once per process, the protobuf file descriptor for the agent information schema and
 * links it to the generated C# message classes. The static constructor decodes a Base64-encoded
 * serialized descriptor. It then passes those bytes, with a table of CLR types, parsers and
 * property names, to the protobuf runtime. The result is exposed through the Descriptor property,
 * which the message classes rely on for reflection. The table covers seven top-level message
 * classes, one of which has a nested SourceInfo type.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Com.Solleto {

  /// <summary>Holder for reflection information generated from agent_info.proto</summary>
  public static class AgentInfoReflection {

    #region Descriptor
    /// <summary>File descriptor for agent_info.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // C# runs the static constructor before this first access, so callers receive the built
      // descriptor rather than null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and never changed afterwards.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once, on first use of the class; an exception thrown here resurfaces as a
    /// TypeInitializationException on every later access to the class.
    /// </summary>
    static AgentInfoReflection() {
      // The serialized descriptor is stored as Base64 pieces that are concatenated and then
      // decoded into the raw bytes the runtime parses.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChBhZ2VudF9pbmZvLnByb3RvEgtjb20ucm9va291dCKmAQoOU0NNSW5mb3Jt",
            "YXRpb24SDgoGY29tbWl0GAEgASgJEg4KBm9yaWdpbhgCIAEoCRI3Cgdzb3Vy",
            "Y2VzGAQgAygLMiYuY29tLnJvb2tvdXQuU0NNSW5mb3JtYXRpb24uU291cmNl",
            "SW5mbxo1CgpTb3VyY2VJbmZvEhcKD3JlbW90ZU9yaWdpblVybBgBIAEoCRIO",
            "CgZjb21taXQYAiABKAlKBAgDEAQiSwoSTmV0d29ya0luZm9ybWF0aW9uEg8K",
            "B2lwX2FkZHIYASABKAkSDwoHbmV0d29yaxgCIAEoCRITCgtleHRlcm5hbF9p",
            "cBgDIAEoCSJjChFTeXN0ZW1JbmZvcm1hdGlvbhIQCghob3N0bmFtZRgBIAEo",
            "CRIKCgJvcxgCIAEoCRISCgpvc192ZXJzaW9uGAMgASgJEg4KBmRpc3RybxgE",
            "IAEoCRIMCgRhcmNoGAUgASgJIjUKElZlcnNpb25JbmZvcm1hdGlvbhIPCgd2",
            "ZXJzaW9uGAEgASgJEg4KBmNvbW1pdBgCIAEoCSJJChNQbGF0Zm9ybUluZm9y",
            "bWF0aW9uEhAKCHBsYXRmb3JtGAEgASgJEg8KB3ZlcnNpb24YAiABKAkSDwoH",
            "dmFyaWFudBgDIAEoCSLRAwoQQWdlbnRJbmZvcm1hdGlvbhIQCghhZ2VudF9p",
            "ZBgBIAEoCRIwCgd2ZXJzaW9uGAIgASgLMh8uY29tLnJvb2tvdXQuVmVyc2lv",
            "bkluZm9ybWF0aW9uEjAKB25ldHdvcmsYAyABKAsyHy5jb20ucm9va291dC5O",
            "ZXR3b3JrSW5mb3JtYXRpb24SLgoGc3lzdGVtGAQgASgLMh4uY29tLnJvb2tv",
            "dXQuU3lzdGVtSW5mb3JtYXRpb24SMgoIcGxhdGZvcm0YBSABKAsyIC5jb20u",
            "cm9va291dC5QbGF0Zm9ybUluZm9ybWF0aW9uEhIKCmV4ZWN1dGFibGUYBiAB",
            "KAkSGQoRY29tbWFuZF9hcmd1bWVudHMYByADKAkSEgoKcHJvY2Vzc19pZBgI",
            "IAEoDRI5CgZsYWJlbHMYCSADKAsyKS5jb20ucm9va291dC5BZ2VudEluZm9y",
            "bWF0aW9uLkxhYmVsc0VudHJ5EigKA3NjbRgKIAEoCzIbLmNvbS5yb29rb3V0",
            "LlNDTUluZm9ybWF0aW9uEgwKBHRhZ3MYCyADKAkaLQoLTGFiZWxzRW50cnkS",
            "CwoDa2V5GAEgASgJEg0KBXZhbHVlGAIgASgJOgI4ASJGChVBZ2VudEluZm9y",
            "bWF0aW9uQXJyYXkSLQoGYWdlbnRzGAEgAygLMh0uY29tLnJvb2tvdXQuQWdl",
            "bnRJbmZvcm1hdGlvbkJPChljb20ucm9va291dC5yb29rLnByb3RvYnVmWjJn",
            "aXRodWIuY29tL1Jvb2tvdXQvbWFuYWdlbWVudC9wa2cvcHJvdG9zL3Byb3Rv",
            "YnVmMmIGcHJvdG8z"));
      // The empty dependency array means this schema imports no other proto files. The runtime
      // matches each GeneratedClrTypeInfo to the message at the same position in the descriptor
      // data, and each name array to that message's fields in order. Reordering entries or names
      // therefore breaks the mapping between classes and schema. The single null nested entry
      // under AgentInformation marks a nested type that has no generated class of its own.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.SCMInformation), global::Com.Solleto.SCMInformation.Parser, new[]{ "Commit", "Origin", "Sources" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.SCMInformation.Types.SourceInfo), global::Com.Solleto.SCMInformation.Types.SourceInfo.Parser, new[]{ "RemoteOriginUrl", "Commit" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.NetworkInformation), global::Com.Solleto.NetworkInformation.Parser, new[]{ "IpAddr", "Network", "ExternalIp" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.SystemInformation), global::Com.Solleto.SystemInformation.Parser, new[]{ "Hostname", "Os", "OsVersion", "Distro", "Arch" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.VersionInformation), global::Com.Solleto.VersionInformation.Parser, new[]{ "Version", "Commit" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.PlatformInformation), global::Com.Solleto.PlatformInformation.Parser, new[]{ "Platform", "Version", "Variant" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.AgentInformation), global::Com.Solleto.AgentInformation.Parser, new[]{ "AgentId", "Version", "Network", "System", "Platform", "Executable", "CommandArguments", "ProcessId", "Labels", "Scm", "Tags" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.AgentInformationArray), global::Com.Solleto.AgentInformationArray.Parser, new[]{ "Agents" }, null, null, null, null)
          }));
    }
    #endregion
    
  }
}

#endregion Designer generated code
