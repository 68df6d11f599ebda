/*
 * Defines the protobuf support for one message file. VariantReflection builds the file descriptor
 * once from embedded serialized bytes. Error is a message with two string fields and three Variant
 * sub-message fields, and it can be copied, compared, hashed, sized, written and parsed through
 * the Google.Protobuf runtime. WriteTo, CalculateSize and MergeFrom(CodedInputStream) all use the
 * same tags and skip the same default values, so the computed size matches the bytes written.
 * Fields with tags the parser does not know are kept in an unknown-field set and written back out,
 * so they survive a parse-and-write round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Com.Solleto {

/// <summary>
/// Holds the single FileDescriptor for the file. The message classes look up their own descriptors
/// by position in its MessageTypes list.
/// </summary>
public static class VariantReflection {

  #region Descriptor
  /// <summary>
  /// Assigned only in the static constructor and never changed afterwards.
  /// </summary>
  private static pbr::FileDescriptor descriptor;
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  /// <summary>
  /// The runtime runs this constructor before the first access to any static member. Because of
  /// that, Descriptor is already built when Error.Descriptor reads it. If decoding or building
  /// throws, the type fails to initialize.
  /// </summary>
  static VariantReflection() {
    // Decodes the concatenated base64 chunks back into one byte array that holds the serialized
    // file descriptor.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "Cg12YXJpYW50LnByb3RvEgtjb20ucm9va291dBofZ29vZ2xlL3Byb3RvYnVm",
          "L3RpbWVzdGFtcC5wcm90byKcAQoFRXJyb3ISDwoHbWVzc2FnZRgBIAEoCRIM",
          "CgR0eXBlGAIgASgJEigKCnBhcmFtZXRlcnMYAyABKAsyFC5jb20ucm9va291",
          "dC5WYXJpYW50EiEKA2V4YxgEIAEoCzIULmNvbS5yb29rb3V0LlZhcmlhbnQS",
          "JwoJdHJhY2ViYWNrGAUgASgLMhQuY29tLnJvb2tvdXQuVmFyaWFudCL1FQoH",
          "VmFyaWFudBIvCgx2YXJpYW50X3R5cGUYASABKA4yGS5jb20ucm9va291dC5W",
          "YXJpYW50LlR5cGUSFQoNb3JpZ2luYWxfdHlwZRgCIAEoCRIzCgphdHRyaWJ1",
          "dGVzGAMgAygLMh8uY29tLnJvb2tvdXQuVmFyaWFudC5OYW1lZFZhbHVlEhEK",
          "CW1heF9kZXB0aBgEIAEoCBIkChxvcmlnaW5hbF90eXBlX2luZGV4X2luX2Nh",
          "Y2hlGAUgASgNEhMKCWludF92YWx1ZRgLIAEoBUgAEhQKCmxvbmdfdmFsdWUY",
          "DCABKANIABIWCgxkb3VibGVfdmFsdWUYDSABKAFIABIzCgxiaW5hcnlfdmFs",
          "dWUYDiABKAsyGy5jb20ucm9va291dC5WYXJpYW50LkJpbmFyeUgAEjMKDHN0",
          "cmluZ192YWx1ZRgPIAEoCzIbLmNvbS5yb29rb3V0LlZhcmlhbnQuU3RyaW5n",
          "SAASLwoKbGlzdF92YWx1ZRgQIAEoCzIZLmNvbS5yb29rb3V0LlZhcmlhbnQu",
          "TGlzdEgAEi0KCW1hcF92YWx1ZRgRIAEoCzIYLmNvbS5yb29rb3V0LlZhcmlh",
          "bnQuTWFwSAASOQoPbmFtZXNwYWNlX3ZhbHVlGBMgASgLMh4uY29tLnJvb2tv",
          "dXQuVmFyaWFudC5OYW1lc3BhY2VIABIpCgtlcnJvcl92YWx1ZRgUIAEoCzIS",
          "LmNvbS5yb29rb3V0LkVycm9ySAASPgoNbWVzc2FnZV92YWx1ZRgXIAEoCzIl",
          "LmNvbS5yb29rb3V0LlZhcmlhbnQuRm9ybWF0dGVkTWVzc2FnZUgAEjAKCnRp",
          "bWVfdmFsdWUYGCABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wSAAS",
          "NQoKY29kZV92YWx1ZRgaIAEoCzIfLmNvbS5yb29rb3V0LlZhcmlhbnQuQ29k",
          "ZU9iamVjdEgAEjgKD2xhcmdlX2ludF92YWx1ZRgbIAEoCzIdLmNvbS5yb29r",
          "b3V0LlZhcmlhbnQuTGFyZ2VJbnRIABI1Cg1jb21wbGV4X3ZhbHVlGBwgASgL",
          "MhwuY29tLnJvb2tvdXQuVmFyaWFudC5Db21wbGV4SAASNgoKZW51bV92YWx1",
          "ZRgfIAEoCzIgLmNvbS5yb29rb3V0LlZhcmlhbnQuRW51bWVyYXRpb25IABIz",
          "Cgl0cmFjZWJhY2sYICABKAsyHi5jb20ucm9va291dC5WYXJpYW50LlRyYWNl",
          "YmFja0gAEjgKCGxpdmV0YWlsGCEgASgLMiQuY29tLnJvb2tvdXQuVmFyaWFu",
          "dC5MaXZlVGFpbE1lc3NhZ2VIABo/CgpOYW1lZFZhbHVlEgwKBG5hbWUYASAB",
          "KAkSIwoFdmFsdWUYAiABKAsyFC5jb20ucm9va291dC5WYXJpYW50Gi4KBkJp",
          "bmFyeRIVCg1vcmlnaW5hbF9zaXplGAEgASgFEg0KBXZhbHVlGAIgASgMGkwK",
          "BlN0cmluZxIVCg1vcmlnaW5hbF9zaXplGAEgASgFEg0KBXZhbHVlGAIgASgJ",
          "EhwKFHZhbHVlX2luZGV4X2luX2NhY2hlGAMgASgNGlEKBExpc3QSDAoEdHlw",
          "ZRgBIAEoCRIVCg1vcmlnaW5hbF9zaXplGAIgASgFEiQKBnZhbHVlcxgDIAMo",
          "CzIULmNvbS5yb29rb3V0LlZhcmlhbnQaUQoEUGFpchIjCgVmaXJzdBgBIAEo",
          "CzIULmNvbS5yb29rb3V0LlZhcmlhbnQSJAoGc2Vjb25kGAIgASgLMhQuY29t",
          "LnJvb2tvdXQuVmFyaWFudBpGCgNNYXASFQoNb3JpZ2luYWxfc2l6ZRgBIAEo",
          "BRIoCgVwYWlycxgCIAMoCzIZLmNvbS5yb29rb3V0LlZhcmlhbnQuUGFpchpA",
          "CglOYW1lc3BhY2USMwoKYXR0cmlidXRlcxgBIAMoCzIfLmNvbS5yb29rb3V0",
          "LlZhcmlhbnQuTmFtZWRWYWx1ZRojChBGb3JtYXR0ZWRNZXNzYWdlEg8KB21l",
          "c3NhZ2UYASABKAkaqQEKCkNvZGVPYmplY3QSDAoEbmFtZRgBIAEoCRIOCgZt",
          "b2R1bGUYAiABKAkSEAoIZmlsZW5hbWUYAyABKAkSDgoGbGluZW5vGAQgASgN",
          "EhsKE25hbWVfaW5kZXhfaW5fY2FjaGUYBSABKA0SHQoVbW9kdWxlX2luZGV4",
          "X2luX2NhY2hlGAYgASgNEh8KF2ZpbGVuYW1lX2luZGV4X2luX2NhY2hlGAcg",
          "ASgNGhkKCExhcmdlSW50Eg0KBXZhbHVlGAEgASgJGioKB0NvbXBsZXgSDAoE",
          "cmVhbBgBIAEoARIRCglpbWFnaW5hcnkYAiABKAEaTQoLRW51bWVyYXRpb24S",
          "FAoMc3RyaW5nX3ZhbHVlGAEgASgJEhUKDW9yZGluYWxfdmFsdWUYAiABKAUS",
          "EQoJdHlwZV9uYW1lGAMgASgJGj8KCVRyYWNlYmFjaxIyCglsb2NhdGlvbnMY",
          "ASADKAsyHy5jb20ucm9va291dC5WYXJpYW50LkNvZGVPYmplY3QaxQIKD0xp",
          "dmVUYWlsTWVzc2FnZRISCgpsZXZlbF9uYW1lGAEgASgJEgsKA21zZxgCIAEo",
          "CRIZChFmb3JtYXR0ZWRfbWVzc2FnZRgDIAEoCRIMCgR0aW1lGAQgASgBEhAK",
          "CGZpbGVuYW1lGAUgASgJEg4KBmxpbmVubxgGIAEoBRIQCghmdW5jdGlvbhgH",
          "IAEoCRIOCgZtb2R1bGUYCCABKAkSEQoJdGhyZWFkX2lkGAkgASgDEhMKC3Ro",
          "cmVhZF9uYW1lGAogASgJEkkKC2xvZ19jb250ZXh0GAsgAygLMjQuY29tLnJv",
          "b2tvdXQuVmFyaWFudC5MaXZlVGFpbE1lc3NhZ2UuTG9nQ29udGV4dEVudHJ5",
          "GjEKD0xvZ0NvbnRleHRFbnRyeRILCgNrZXkYASABKAkSDQoFdmFsdWUYAiAB",
          "KAk6AjgBIpcECgRUeXBlEhAKDFZBUklBTlRfTk9ORRAAEg8KC1ZBUklBTlRf",
          "SU5UEAESEAoMVkFSSUFOVF9MT05HEAISEgoOVkFSSUFOVF9ET1VCTEUQAxIS",
          "Cg5WQVJJQU5UX0JJTkFSWRAEEhIKDlZBUklBTlRfU1RSSU5HEAUSEAoMVkFS",
          "SUFOVF9MSVNUEAYSDwoLVkFSSUFOVF9NQVAQBxISCg5WQVJJQU5UX09CSkVD",
          "VBAIEhUKEVZBUklBTlRfTkFNRVNQQUNFEAkSEQoNVkFSSUFOVF9FUlJPUhAK",
          "EhkKFVZBUklBTlRfTk9UX1NVUFBPUlRFRBALEhUKEVZBUklBTlRfTUFYX0RF",
          "UFRIEAwSHQoZVkFSSUFOVF9GT1JNQVRURURfTUVTU0FHRRANEhAKDFZBUklB",
          "TlRfVElNRRAOEhkKFVZBUklBTlRfVUtOT1dOX09CSkVDVBAPEhcKE1ZBUklB",
          "TlRfQ09ERV9PQkpFQ1QQEBIVChFWQVJJQU5UX0xBUkdFX0lOVBAREhMKD1ZB",
          "UklBTlRfQ09NUExFWBASEhUKEVZBUklBTlRfVU5ERUZJTkVEEBMSEwoPVkFS",
          "SUFOVF9EWU5BTUlDEBQSEAoMVkFSSUFOVF9FTlVNEBUSFQoRVkFSSUFOVF9U",
          "UkFDRUJBQ0sQFhIUChBWQVJJQU5UX0xJVkVUQUlMEBcSDwoLVkFSSUFOVF9T",
          "RVQQGEIHCgV2YWx1ZUJPChljb20ucm9va291dC5yb29rLnByb3RvYnVmWjJn",
          "aXRodWIuY29tL1Jvb2tvdXQvbWFuYWdlbWVudC9wa2cvcHJvdG9zL3Byb3Rv",
          "YnVmMmIGcHJvdG8z"));
    // Builds the descriptor from the bytes and gives it the Timestamp well-known type's descriptor
    // as a dependency. Each GeneratedClrTypeInfo links a message to its CLR type, its parser and
    // its property names in field order. The Variant entry also names its one oneof, "Value", its
    // nested enum type and the list of its nested message types. The position of each entry lines
    // up with the message's position in the descriptor.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Error), global::Com.Solleto.Error.Parser, new[]{ "Message", "Type", "Parameters", "Exc", "Traceback" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant), global::Com.Solleto.Variant.Parser, new[]{ "VariantType", "OriginalType", "Attributes", "MaxDepth", "OriginalTypeIndexInCache", "IntValue", "LongValue", "DoubleValue", "BinaryValue", "StringValue", "ListValue", "MapValue", "NamespaceValue", "ErrorValue", "MessageValue", "TimeValue", "CodeValue", "LargeIntValue", "ComplexValue", "EnumValue", "Traceback", "Livetail" }, new[]{ "Value" }, new[]{ typeof(global::Com.Solleto.Variant.Types.Type) }, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.NamedValue), global::Com.Solleto.Variant.Types.NamedValue.Parser, new[]{ "Name", "Value" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.Binary), global::Com.Solleto.Variant.Types.Binary.Parser, new[]{ "OriginalSize", "Value" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.String), global::Com.Solleto.Variant.Types.String.Parser, new[]{ "OriginalSize", "Value", "ValueIndexInCache" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.List), global::Com.Solleto.Variant.Types.List.Parser, new[]{ "Type", "OriginalSize", "Values" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.Pair), global::Com.Solleto.Variant.Types.Pair.Parser, new[]{ "First", "Second" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.Map), global::Com.Solleto.Variant.Types.Map.Parser, new[]{ "OriginalSize", "Pairs" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.Namespace), global::Com.Solleto.Variant.Types.Namespace.Parser, new[]{ "Attributes" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.FormattedMessage), global::Com.Solleto.Variant.Types.FormattedMessage.Parser, new[]{ "Message" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.CodeObject), global::Com.Solleto.Variant.Types.CodeObject.Parser, new[]{ "Name", "Module", "Filename", "Lineno", "NameIndexInCache", "ModuleIndexInCache", "FilenameIndexInCache" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.LargeInt), global::Com.Solleto.Variant.Types.LargeInt.Parser, new[]{ "Value" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.Complex), global::Com.Solleto.Variant.Types.Complex.Parser, new[]{ "Real", "Imaginary" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.Enumeration), global::Com.Solleto.Variant.Types.Enumeration.Parser, new[]{ "StringValue", "OrdinalValue", "TypeName" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.Traceback), global::Com.Solleto.Variant.Types.Traceback.Parser, new[]{ "Locations" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Com.Solleto.Variant.Types.LiveTailMessage), global::Com.Solleto.Variant.Types.LiveTailMessage.Parser, new[]{ "LevelName", "Msg", "FormattedMessage", "Time", "Filename", "Lineno", "Function", "Module", "ThreadId", "ThreadName", "LogContext" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, })})
        }));
  }
  #endregion

}
#region Messages
/// <summary>
/// Message with two text fields and three Variant sub-messages, stored in fields 1 to 5.
/// </summary>
public sealed class Error : pb::IMessage<Error>
{
  /// <summary>
  /// The factory creates an empty Error, which the parser then fills by calling
  /// MergeFrom(CodedInputStream).
  /// </summary>
  private static readonly pb::MessageParser<Error> _parser = new pb::MessageParser<Error>(() => new Error());
  /// <summary>
  /// Stays null until a field with an unknown tag is read or merged in. Every method below checks
  /// for null before using it.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  #region Properties
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<Error> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 0 is the first message type in the file, which the type-info list in VariantReflection
    // pairs with Error.
    get { return global::Com.Solleto.VariantReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }
  #endregion

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Error() {
  }

  /// <summary>
  /// Deep copy. Strings are immutable and can be shared, but each sub-message is cloned so that
  /// later changes to the copy do not reach other. A null sub-message stays null.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Error(Error other) : this() {
    message_ = other.message_;
    type_ = other.type_;
    parameters_ = other.parameters_ != null ? other.parameters_.Clone() : null;
    exc_ = other.exc_ != null ? other.exc_.Clone() : null;
    traceback_ = other.traceback_ != null ? other.traceback_.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Error Clone() {
    return new Error(this);
  }

  /// <summary>
  /// A tag is (field number &lt;&lt; 3) | wire type. Field 1 with length-delimited wire type 2
  /// gives 10, which is the constant used in WriteTo and MergeFrom.
  /// </summary>
  public const int MessageFieldNumber = 1;
  /// <summary>
  /// Starts as the empty string, the proto3 default, so Length can be read without a null check.
  /// </summary>
  private string message_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Message {
    get { return message_; }
    set {
      // CheckNotNull throws ArgumentNullException on null. That keeps the field non-null, which
      // the Length checks in the methods below rely on.
      message_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  public const int TypeFieldNumber = 2;
  private string type_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Type {
    get { return type_; }
    set {
      type_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  public const int ParametersFieldNumber = 3;
  /// <summary>
  /// Null means the field is absent. There is no default instance, so callers must check for null
  /// before reading into it.
  /// </summary>
  private global::Com.Solleto.Variant parameters_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Com.Solleto.Variant Parameters {
    get { return parameters_; }
    set {
      // Accepts null, and assigning null clears the field so it is no longer written.
      parameters_ = value;
    }
  }

  public const int ExcFieldNumber = 4;
  private global::Com.Solleto.Variant exc_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Com.Solleto.Variant Exc {
    get { return exc_; }
    set {
      exc_ = value;
    }
  }

  public const int TracebackFieldNumber = 5;
  private global::Com.Solleto.Variant traceback_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Com.Solleto.Variant Traceback {
    get { return traceback_; }
    set {
      traceback_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as Error);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(Error other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Strings are compared by value. object.Equals handles each sub-message pair, so two nulls
    // count as equal and a null paired with a non-null does not.
    if (Message != other.Message) return false;
    if (Type != other.Type) return false;
    if (!object.Equals(Parameters, other.Parameters)) return false;
    if (!object.Equals(Exc, other.Exc)) return false;
    if (!object.Equals(Traceback, other.Traceback)) return false;
    // Unknown fields take part too, so two messages that differ only in unrecognized data are not
    // equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Starts at 1 and XORs in only the fields that are set. An unset field adds nothing, which
    // keeps the hash in line with Equals for equal messages.
    int hash = 1;
    if (Message.Length != 0) hash ^= Message.GetHashCode();
    if (Type.Length != 0) hash ^= Type.GetHashCode();
    if (parameters_ != null) hash ^= Parameters.GetHashCode();
    if (exc_ != null) hash ^= Exc.GetHashCode();
    if (traceback_ != null) hash ^= Traceback.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // Gives the JSON form of the message, which is meant for logs and debugging.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Proto3 leaves default values off the wire, so an empty string writes nothing at all.
    if (Message.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(Message);
    }
    if (Type.Length != 0) {
      // 18 = (2 << 3) | 2, the tag for field 2 as length-delimited.
      output.WriteRawTag(18);
      output.WriteString(Type);
    }
    if (parameters_ != null) {
      // 26, 34 and 42 are fields 3, 4 and 5 with wire type 2. WriteMessage writes a length prefix
      // before the sub-message body.
      output.WriteRawTag(26);
      output.WriteMessage(Parameters);
    }
    if (exc_ != null) {
      output.WriteRawTag(34);
      output.WriteMessage(Exc);
    }
    if (traceback_ != null) {
      output.WriteRawTag(42);
      output.WriteMessage(Traceback);
    }
    // Unknown fields are written last, after every known field, in the form they were read.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Each field that is set costs 1 tag byte, since every tag here is below 128 and fits in one
    // varint byte, plus the length-prefixed payload. For example, Message "abc" costs 1 + (1
    // length byte + 3) = 5 bytes.
    int size = 0;
    if (Message.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Message);
    }
    if (Type.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Type);
    }
    // ComputeMessageSize asks the sub-message for its own size and adds the bytes of its length
    // prefix.
    if (parameters_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Parameters);
    }
    if (exc_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Exc);
    }
    if (traceback_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Traceback);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(Error other) {
    // A null source leaves this message unchanged.
    if (other == null) {
      return;
    }
    // Only non-empty strings overwrite, so merging can never clear a string that is already set.
    if (other.Message.Length != 0) {
      Message = other.Message;
    }
    if (other.Type.Length != 0) {
      Type = other.Type;
    }
    // Sub-messages are merged field by field rather than replaced. An empty target is created
    // first if this side has none.
    if (other.parameters_ != null) {
      if (parameters_ == null) {
        Parameters = new global::Com.Solleto.Variant();
      }
      Parameters.MergeFrom(other.Parameters);
    }
    if (other.exc_ != null) {
      if (exc_ == null) {
        Exc = new global::Com.Solleto.Variant();
      }
      Exc.MergeFrom(other.Exc);
    }
    if (other.traceback_ != null) {
      if (traceback_ == null) {
        Traceback = new global::Com.Solleto.Variant();
      }
      Traceback.MergeFrom(other.Traceback);
    }
    // Combines both unknown-field sets. The result may still be null if neither side has any.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // A default label listed first still only matches tags that no case below covers. Those
          // fields are kept rather than dropped.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // If the same string field appears more than once in the input, the last value read
          // replaces the earlier ones.
          Message = input.ReadString();
          break;
        }
        case 18: {
          Type = input.ReadString();
          break;
        }
        // A repeated occurrence of a sub-message field merges into the instance already there,
        // following protobuf's rule for embedded messages.
        case 26: {
          if (parameters_ == null) {
            Parameters = new global::Com.Solleto.Variant();
          }
          // ReadMessage reads the length prefix and parses only that many bytes into the
          // sub-message.
          input.ReadMessage(Parameters);
          break;
        }
        case 34: {
          if (exc_ == null) {
            Exc = new global::Com.Solleto.Variant();
          }
          input.ReadMessage(Exc);
          break;
        }
        case 42: {
          if (traceback_ == null) {
            Traceback = new global::Com.Solleto.Variant();
          }
          input.ReadMessage(Traceback);
          break;
        }
      }
    }
  }

}

#endregion

}

#endregion Designer generated code
