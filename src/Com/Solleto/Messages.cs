#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Com.Solleto {

  /// <summary>Holder for reflection information generated from messages.proto</summary>
  public static class MessagesReflection {
    #region Descriptor
    /// <summary>
    /// Assigned exactly once, by the static constructor; nothing else in the class writes it.
    /// </summary>
    static pbr::FileDescriptor descriptor;
    /// <summary>
    /// Reading this property runs the static constructor first if it has not run yet, so callers
    /// get the built descriptor rather than null.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// The work runs once per application domain, on first use of the class. The message classes
    /// reach it through their Descriptor properties.
    /// </summary>
    static MessagesReflection() {
      // The base64 text is the serialized descriptor of the schema. It is only decoded to bytes
      // and handed to the descriptor builder; no code here reads its contents.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg5tZXNzYWdlcy5wcm90bxILY29tLnJvb2tvdXQaDXZhcmlhbnQucHJvdG8a",
            "DnZhcmlhbnQyLnByb3RvGhBhZ2VudF9pbmZvLnByb3RvGhVjb250cm9sbGVy",
            "X2luZm8ucHJvdG8aGWdvb2dsZS9wcm90b2J1Zi9hbnkucHJvdG8aH2dvb2ds",
            "ZS9wcm90b2J1Zi90aW1lc3RhbXAucHJvdG8iRAoPTmV3QWdlbnRNZXNzYWdl",
            "EjEKCmFnZW50X2luZm8YASABKAsyHS5jb20ucm9va291dC5BZ2VudEluZm9y",
            "bWF0aW9uIj4KClN0YWNrRnJhbWUSEAoIZmlsZW5hbWUYASABKAkSDAoEbGlu",
            "ZRgCIAEoDRIQCghmdW5jdGlvbhgDIAEoCSI1CgpTdGFja1RyYWNlEicKBmZy",
            "YW1lcxgBIAMoCzIXLmNvbS5yb29rb3V0LlN0YWNrRnJhbWUifgoJRXhjZXB0",
            "aW9uEgwKBHR5cGUYASABKAkSDwoHbWVzc2FnZRgCIAEoCRImCghpbnN0YW5j",
            "ZRgDIAEoCzIULmNvbS5yb29rb3V0LlZhcmlhbnQSKgoJdHJhY2ViYWNrGAQg",
            "ASgLMhcuY29tLnJvb2tvdXQuU3RhY2tUcmFjZSLiAwoKTG9nTWVzc2FnZRIt",
            "Cgl0aW1lc3RhbXAYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1w",
            "EhAKCGFnZW50X2lkGAIgASgJEi8KBWxldmVsGAMgASgOMiAuY29tLnJvb2tv",
            "dXQuTG9nTWVzc2FnZS5Mb2dMZXZlbBIQCghmaWxlbmFtZRgEIAEoCRIMCgRs",
            "aW5lGAUgASgNEgwKBHRleHQYBiABKAkSJwoJYXJndW1lbnRzGAcgAygLMhQu",
            "Y29tLnJvb2tvdXQuVmFyaWFudBIpCglleGNlcHRpb24YCCABKAsyFi5jb20u",
            "cm9va291dC5FeGNlcHRpb24SHQoRZm9ybWF0dGVkX21lc3NhZ2UYCSABKAlC",
            "AhgBEjIKEGxlZ2FjeV9hcmd1bWVudHMYCiABKAsyFC5jb20ucm9va291dC5W",
            "YXJpYW50QgIYARISCgpjbGFzc19uYW1lGAsgASgJEhMKC21ldGhvZF9uYW1l",
            "GAwgASgJEhUKDWNvbnRyb2xsZXJfaWQYDSABKAkiTQoITG9nTGV2ZWwSCQoF",
            "VFJBQ0UQABIJCgVERUJVRxABEggKBElORk8QAhILCgdXQVJOSU5HEAMSCQoF",
            "RVJST1IQBBIJCgVGQVRBTBAFIqMFChRDb250cm9sbGVyTG9nTWVzc2FnZRIt",
            "Cgl0aW1lc3RhbXAYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1w",
            "EjkKBWxldmVsGAIgASgOMiouY29tLnJvb2tvdXQuQ29udHJvbGxlckxvZ01l",
            "c3NhZ2UuTG9nTGV2ZWwSEAoIZmlsZW5hbWUYAyABKAkSDAoEbGluZRgEIAEo",
            "DRIMCgR0ZXh0GAUgASgJEhIKCmNsYXNzX25hbWUYBiABKAkSEwoLbWV0aG9k",
            "X25hbWUYByABKAkSFQoNY29udHJvbGxlcl9pZBgIIAEoCRI2CgVlcnJvchgJ",
            "IAEoCzInLmNvbS5yb29rb3V0LkNvbnRyb2xsZXJMb2dNZXNzYWdlLkVycm9y",
            "EkEKCG1ldGFkYXRhGAogAygLMi8uY29tLnJvb2tvdXQuQ29udHJvbGxlckxv",
            "Z01lc3NhZ2UuTWV0YWRhdGFFbnRyeRJVChJtZXRhZGF0YUpTT05WYWx1ZXMY",
            "CyADKAsyOS5jb20ucm9va291dC5Db250cm9sbGVyTG9nTWVzc2FnZS5NZXRh",
            "ZGF0YUpTT05WYWx1ZXNFbnRyeRomCgVFcnJvchIMCgR0eXBlGAEgASgJEg8K",
            "B21lc3NhZ2UYAiABKAkaLwoNTWV0YWRhdGFFbnRyeRILCgNrZXkYASABKAkS",
            "DQoFdmFsdWUYAiABKAk6AjgBGjkKF01ldGFkYXRhSlNPTlZhbHVlc0VudHJ5",
            "EgsKA2tleRgBIAEoCRINCgV2YWx1ZRgCIAEoDDoCOAEiTQoITG9nTGV2ZWwS",
            "CQoFVFJBQ0UQABIJCgVERUJVRxABEggKBElORk8QAhILCgdXQVJOSU5HEAMS",
            "CQoFRVJST1IQBBIJCgVGQVRBTBAFIoABChFSdWxlU3RhdHVzTWVzc2FnZRIQ",
            "CghhZ2VudF9pZBgBIAEoCRIPCgdydWxlX2lkGAIgASgJEg4KBmFjdGl2ZRgD",
            "IAEoCRIhCgVlcnJvchgEIAEoCzISLmNvbS5yb29rb3V0LkVycm9yEhUKDWNv",
            "bnRyb2xsZXJfaWQYBSABKAki8AIKEEF1Z1JlcG9ydE1lc3NhZ2USEAoIYWdl",
            "bnRfaWQYASABKAkSDgoGYXVnX2lkGAIgASgJEicKCWFyZ3VtZW50cxgDIAEo",
            "CzIULmNvbS5yb29rb3V0LlZhcmlhbnQSEQoJcmVwb3J0X2lkGAQgASgJEkYK",
            "DXN0cmluZ3NfY2FjaGUYBSADKAsyLy5jb20ucm9va291dC5BdWdSZXBvcnRN",
            "ZXNzYWdlLlN0cmluZ3NDYWNoZUVudHJ5EhwKFGJ1ZmZlcl9jYWNoZV9idWZm",
            "ZXJzGAYgAygMEhwKFGJ1ZmZlcl9jYWNoZV9pbmRleGVzGAcgAygNEikKCmFy",
            "Z3VtZW50czIYCCABKAsyFS5jb20ucm9va291dC5WYXJpYW50MhIaChJyZXZl",
            "cnNlX2xpc3Rfb3JkZXIYCSABKAgaMwoRU3RyaW5nc0NhY2hlRW50cnkSCwoD",
            "a2V5GAEgASgJEg0KBXZhbHVlGAIgASgNOgI4ASJlCgdVc2VyTXNnEjEKCmF1",
            "Z19yZXBvcnQYASABKAsyHS5jb20ucm9va291dC5BdWdSZXBvcnRNZXNzYWdl",
            "EhEKCXJlcG9ydF9pZBgCIAEoCRIUCgx3b3Jrc3BhY2VfaWQYAyABKAkiIQoN",
            "QWRkQXVnQ29tbWFuZBIQCghhdWdfanNvbhgBIAEoCSKtAQoSSW5pdGlhbEF1",
            "Z3NDb21tYW5kEgwKBGF1Z3MYASADKAkSUAoRc2RrX2NvbmZpZ3VyYXRpb24Y",
            "AiADKAsyNS5jb20ucm9va291dC5Jbml0aWFsQXVnc0NvbW1hbmQuU2RrQ29u",
            "ZmlndXJhdGlvbkVudHJ5GjcKFVNka0NvbmZpZ3VyYXRpb25FbnRyeRILCgNr",
            "ZXkYASABKAkSDQoFdmFsdWUYAiABKAk6AjgBIiIKEFJlbW92ZUF1Z0NvbW1h",
            "bmQSDgoGYXVnX2lkGAEgASgJIhUKE0luaXRGaW5pc2hlZE1lc3NhZ2UiEgoQ",
            "Q2xlYXJBdWdzQ29tbWFuZCIcCgtQaW5nTWVzc2FnZRINCgV2YWx1ZRgBIAEo",
            "BSIfCgxFcnJvck1lc3NhZ2USDwoHbWVzc2FnZRgBIAEoCSJlCg5DMkNJbml0",
            "TWVzc2FnZRI6Cg5jb250cm9sbGVySW5mbxgBIAEoCzIiLmNvbS5yb29rb3V0",
            "LkNvbnRyb2xsZXJJbmZvcm1hdGlvbhIXCg9jb25uZWN0ZWRBZ2VudHMYAiAD",
            "KAkiVQoWRGF0YU9uUHJlbVRva2VuUmVxdWVzdBI7CgthY2Nlc3NfdHlwZRgB",
            "IAEoDjImLmNvbS5yb29rb3V0LkRhdGFPblByZW1Ub2tlbkFjY2Vzc1R5cGUi",
            "KAoXRGF0YU9uUHJlbVRva2VuUmVzcG9uc2USDQoFdG9rZW4YASABKAwiIAoK",
            "QWdlbnRzTGlzdBISCgphZ2VudHNfaWRzGAEgAygJIiEKDEFzc2VydEFnZW50",
            "cxIRCglhZ2VudF9pZHMYASADKAkiLQoXSW52YWxpZGF0ZUFnZW50c0NvbW1h",
            "bmQSEgoKYWdlbnRzX2lkcxgBIAMoCSIqChRDb25maXJtQWdlbnRzQ29tbWFu",
            "ZBISCgphZ2VudHNfaWRzGAEgAygJIjoKE0FnZW50SWRIaXRDb3VudFBhaXIS",
            "EAoIYWdlbnRfaWQYASABKAkSEQoJaGl0X2NvdW50GAIgASgNImYKFUhpdENv",
            "dW50VXBkYXRlTWVzc2FnZRIOCgZhdWdfaWQYASABKAkSPQoTaGl0Q291bnRJ",
            "bmZvcm1hdGlvbhgCIAMoCzIgLmNvbS5yb29rb3V0LkFnZW50SWRIaXRDb3Vu",
            "dFBhaXIiTAoNQzJjUnBjUmVxdWVzdBIUCgxyZXF1ZXN0X3V1aWQYASABKAkS",
            "JQoHbWVzc2FnZRgCIAEoCzIULmdvb2dsZS5wcm90b2J1Zi5BbnkiXAoOQzJj",
            "UnBjUmVzcG9uc2USFAoMcmVxdWVzdF91dWlkGAEgASgJEiUKB21lc3NhZ2UY",
            "AiABKAsyFC5nb29nbGUucHJvdG9idWYuQW55Eg0KBWVycm9yGAMgASgJIncK",
            "JVN0YXJ0RGF0YXN0b3JlQ29ubmVjdGl2aXR5VGVzdENvbW1hbmQSDQoFb3Jn",
            "SWQYASABKAkSFAoMY29udHJvbGxlcklkGAIgASgJEhQKDGRhdGFzdG9yZVVy",
            "bBgDIAEoCRITCgt3b3Jrc3BhY2VJZBgEIAEoCSJ7CiREYXRhc3RvcmVDb25u",
            "ZWN0aXZpdHlUZXN0QzJjUmVzcG9uc2USFAoMY29udHJvbGxlcklkGAEgASgJ",
            "EhUKDVRlc3RNZXNzYWdlSWQYAiABKAkSEQoJaXNTdWNjZXNzGAMgASgIEhMK",
            "C2Vycm9yU3RyaW5nGAQgASgJIiwKFFBpbmdEYXRhc3RvcmVDb21tYW5kEhQK",
            "DGRhdGFzdG9yZVVybBgBIAEoCSKzAQoURGF0YXN0b3JlSW5mb3JtYXRpb24S",
            "DwoHdmVyc2lvbhgBIAEoCRIQCghob3N0bmFtZRgCIAEoCRIUCgxtYWNoaW5l",
            "X3R5cGUYAyABKAkSDwoHbmV0d29yaxgEIAEoCRIKCgJpcBgFIAEoCRIKCgJv",
            "cxgGIAEoCRISCgpvc19yZWxlYXNlGAcgASgJEhIKCm9zX3ZlcnNpb24YCCAB",
            "KAkSEQoJb3Nfc3RyaW5nGAkgASgJKjAKGURhdGFPblByZW1Ub2tlbkFjY2Vz",
            "c1R5cGUSCQoFV1JJVEUQABIICgRSRUFEEAFCTwoZY29tLnJvb2tvdXQucm9v",
            "ay5wcm90b2J1ZloyZ2l0aHViLmNvbS9Sb29rb3V0L21hbmFnZW1lbnQvcGtn",
            "L3Byb3Rvcy9wcm90b2J1ZjJiBnByb3RvMw=="));
      // Reading each dependency's Descriptor property forces those classes to build their own
      // descriptors before this one, so types referenced across files can be resolved. The enum
      // list, then the message list, tie each schema type to its CLR type. For each message the
      // entries are the class, its parser, and the property names for its fields in field order.
      // Nested types follow, with null for nested types that have no class of their own.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Com.Solleto.VariantReflection.Descriptor, global::Com.Solleto.Variant2Reflection.Descriptor, global::Com.Solleto.AgentInfoReflection.Descriptor, global::Com.Solleto.ControllerInfoReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.AnyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Com.Solleto.DataOnPremTokenAccessType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.NewAgentMessage), global::Com.Solleto.NewAgentMessage.Parser, new[]{ "AgentInfo" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.StackFrame), global::Com.Solleto.StackFrame.Parser, new[]{ "Filename", "Line", "Function" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.StackTrace), global::Com.Solleto.StackTrace.Parser, new[]{ "Frames" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Exception), global::Com.Solleto.Exception.Parser, new[]{ "Type", "Message", "Instance", "Traceback" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.LogMessage), global::Com.Solleto.LogMessage.Parser, new[]{ "Timestamp", "AgentId", "Level", "Filename", "Line", "Text", "Arguments", "Exception", "FormattedMessage", "LegacyArguments", "ClassName", "MethodName", "ControllerId" }, null, new[]{ typeof(global::Com.Solleto.LogMessage.Types.LogLevel) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.ControllerLogMessage), global::Com.Solleto.ControllerLogMessage.Parser, new[]{ "Timestamp", "Level", "Filename", "Line", "Text", "ClassName", "MethodName", "ControllerId", "Error", "Metadata", "MetadataJSONValues" }, null, new[]{ typeof(global::Com.Solleto.ControllerLogMessage.Types.LogLevel) }, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.ControllerLogMessage.Types.Error), global::Com.Solleto.ControllerLogMessage.Types.Error.Parser, new[]{ "Type", "Message" }, null, null, null, null),
            null, null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.RuleStatusMessage), global::Com.Solleto.RuleStatusMessage.Parser, new[]{ "AgentId", "RuleId", "Active", "Error", "ControllerId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.AugReportMessage), global::Com.Solleto.AugReportMessage.Parser, new[]{ "AgentId", "AugId", "Arguments", "ReportId", "StringsCache", "BufferCacheBuffers", "BufferCacheIndexes", "Arguments2", "ReverseListOrder" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.UserMsg), global::Com.Solleto.UserMsg.Parser, new[]{ "AugReport", "ReportId", "WorkspaceId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.AddAugCommand), global::Com.Solleto.AddAugCommand.Parser, new[]{ "AugJson" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.InitialAugsCommand), global::Com.Solleto.InitialAugsCommand.Parser, new[]{ "Augs", "SdkConfiguration" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.RemoveAugCommand), global::Com.Solleto.RemoveAugCommand.Parser, new[]{ "AugId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.InitFinishedMessage), global::Com.Solleto.InitFinishedMessage.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.ClearAugsCommand), global::Com.Solleto.ClearAugsCommand.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.PingMessage), global::Com.Solleto.PingMessage.Parser, new[]{ "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.ErrorMessage), global::Com.Solleto.ErrorMessage.Parser, new[]{ "Message" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.C2CInitMessage), global::Com.Solleto.C2CInitMessage.Parser, new[]{ "ControllerInfo", "ConnectedAgents" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.DataOnPremTokenRequest), global::Com.Solleto.DataOnPremTokenRequest.Parser, new[]{ "AccessType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.DataOnPremTokenResponse), global::Com.Solleto.DataOnPremTokenResponse.Parser, new[]{ "Token" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.AgentsList), global::Com.Solleto.AgentsList.Parser, new[]{ "AgentsIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.AssertAgents), global::Com.Solleto.AssertAgents.Parser, new[]{ "AgentIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.InvalidateAgentsCommand), global::Com.Solleto.InvalidateAgentsCommand.Parser, new[]{ "AgentsIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.ConfirmAgentsCommand), global::Com.Solleto.ConfirmAgentsCommand.Parser, new[]{ "AgentsIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.AgentIdHitCountPair), global::Com.Solleto.AgentIdHitCountPair.Parser, new[]{ "AgentId", "HitCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.HitCountUpdateMessage), global::Com.Solleto.HitCountUpdateMessage.Parser, new[]{ "AugId", "HitCountInformation" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.C2cRpcRequest), global::Com.Solleto.C2cRpcRequest.Parser, new[]{ "RequestUuid", "Message" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.C2cRpcResponse), global::Com.Solleto.C2cRpcResponse.Parser, new[]{ "RequestUuid", "Message", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.StartDatastoreConnectivityTestCommand), global::Com.Solleto.StartDatastoreConnectivityTestCommand.Parser, new[]{ "OrgId", "ControllerId", "DatastoreUrl", "WorkspaceId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.DatastoreConnectivityTestC2cResponse), global::Com.Solleto.DatastoreConnectivityTestC2cResponse.Parser, new[]{ "ControllerId", "TestMessageId", "IsSuccess", "ErrorString" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.PingDatastoreCommand), global::Com.Solleto.PingDatastoreCommand.Parser, new[]{ "DatastoreUrl" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.DatastoreInformation), global::Com.Solleto.DatastoreInformation.Parser, new[]{ "Version", "Hostname", "MachineType", "Network", "Ip", "Os", "OsRelease", "OsVersion", "OsString" }, null, null, null, null)
          }));
    }
    #endregion
  }
  #region Messages
  public sealed class NewAgentMessage : pb::IMessage<NewAgentMessage> {
    /// <summary>
    /// The parser builds each result by calling this factory for a fresh empty message and then
    /// merging the input into it. Every parse therefore starts from default values.
    /// </summary>
    private static readonly pb::MessageParser<NewAgentMessage> _parser = new pb::MessageParser<NewAgentMessage>(() => new NewAgentMessage());
    /// <summary>
    /// Stays null until a parse or merge meets a field number this type does not define. Each
    /// member that reads it checks for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// Shared, stateless entry point for parsing. For example, Parser.ParseFrom(bytes) ends in
    /// MergeFrom(CodedInputStream) on a new instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NewAgentMessage> Parser { get { return _parser; } }

    /// <summary>
    /// Index 0 matches NewAgentMessage's position as the first message registered in
    /// MessagesReflection's static constructor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Com.Solleto.MessagesReflection.Descriptor.MessageTypes[0]; }
    }

    /// <summary>
    /// The interface member forwards to the static descriptor, so reflection on an instance and on
    /// the type give the same object.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NewAgentMessage() {
    }

    /// <summary>
    /// The copy calls Clone on the nested AgentInfo rather than sharing its reference. A null
    /// AgentInfo stays null, and unknown fields are copied through UnknownFieldSet.Clone.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NewAgentMessage(NewAgentMessage other) : this() {
      agentInfo_ = other.agentInfo_ != null ? other.agentInfo_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns a separate message through the copy constructor, so later changes to the copy's
    /// AgentInfo reference do not touch this instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NewAgentMessage Clone() {
      return new NewAgentMessage(this);
    }

    /// <summary>Field number for the "agent_info" field.</summary>
    public const int AgentInfoFieldNumber = 1;
    /// <summary>
    /// Null means the field is absent. WriteTo then writes nothing for it and CalculateSize counts
    /// nothing.
    /// </summary>
    private global::Com.Solleto.AgentInformation agentInfo_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Com.Solleto.AgentInformation AgentInfo {
      get { return agentInfo_; }
      // The setter has no null check. Assigning null clears the field, so it is left off the wire.
      set {
        agentInfo_ = value;
      }
    }

    /// <summary>
    /// A value of another type fails the "as" cast, turns into null and so compares unequal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NewAgentMessage);
    }

    /// <summary>
    /// Equality is by value. AgentInfo is compared with object.Equals, which treats two nulls as
    /// equal and a null against a non-null as unequal, and then the unknown fields must match too.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NewAgentMessage other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(AgentInfo, other.AgentInfo)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each part that is present. An empty message therefore
    /// hashes to 1, and messages that are Equal give the same hash.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (agentInfo_ != null) hash ^= AgentInfo.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Gives the JSON diagnostic form of the message, meant for logs and debugging rather than for
    /// a wire format.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Fields are written in field-number order, with any preserved unknown fields after them.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (agentInfo_ != null) {
        // Tag 10 is field number 1 shifted left by three bits, ORed with wire type 2
        // (length-delimited). MergeFrom matches the same value in case 10, and CalculateSize
        // counts it as one byte.
        output.WriteRawTag(10);
        // WriteMessage writes the nested message's length as a varint and then its bytes.
        output.WriteMessage(AgentInfo);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// The result must equal the byte count that WriteTo produces, since a length prefix written
    /// from it must agree with the bytes that follow.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (agentInfo_ != null) {
        // One byte for the tag plus the length-prefixed body. For example, if AgentInfo serializes
        // to 20 bytes, ComputeMessageSize gives 1 varint length byte plus 20, which is 21, and the
        // field totals 22.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AgentInfo);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merging a null source does nothing.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NewAgentMessage other) {
      if (other == null) {
        return;
      }
      // A set AgentInfo in other is merged into this message's existing instance, created empty if
      // missing, instead of replacing the reference. An absent one in other leaves this field
      // unchanged.
      if (other.agentInfo_ != null) {
        if (agentInfo_ == null) {
          AgentInfo = new global::Com.Solleto.AgentInformation();
        }
        AgentInfo.MergeFrom(other.AgentInfo);
      }
      // Unknown fields from both messages are combined, not replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tags until the input ends and can be called on a message that already holds data.
    /// Values read are merged into what is present.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag other than 10, including a known field sent with an unexpected wire type, is
            // kept as an unknown field so that WriteTo can write it out again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // If field 1 appears more than once in the input, each occurrence is read into the same
          // AgentInfo instance rather than replacing it.
          case 10: {
            if (agentInfo_ == null) {
              AgentInfo = new global::Com.Solleto.AgentInformation();
            }
            input.ReadMessage(AgentInfo);
            break;
          }
        }
      }
    }

  }
  #endregion
  #endregion Designer generated code
}
