/*
 * Holds a protobuf message with a string identifier and an Any payload, and provides copying,
 * equality, hashing, binary encoding and decoding for it. Encoding follows proto3 rules: WriteTo
 * and CalculateSize skip an empty string and a null payload, and they must visit the same fields
 * in the same order so that the computed size matches the bytes written. Decoding goes through the
 * static parser, which creates an empty instance and fills it with MergeFrom(CodedInputStream).
 * Fields with unrecognised tags are kept in _unknownFields and written back out, so a
 * parse-then-write round trip keeps them.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Com.Solleto {

    #region Messages
    public sealed class C2cRpcRequest : pb::IMessage<C2cRpcRequest>
    {
        private static readonly pb::MessageParser<C2cRpcRequest> _parser = new pb::MessageParser<C2cRpcRequest>(() => new C2cRpcRequest());
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCode]
        public static pb::MessageParser<C2cRpcRequest> Parser { get { return _parser; } }
    [global::System.Diagnostics.DebuggerNonUserCode]
        public static pbr::MessageDescriptor Descriptor {
          // Selects this type's entry, by position, from the containing reflection class's message
          // list. ToString's JSON output depends on the entry at this index describing this type.
          get { return global::Com.Solleto.MessagesReflection.Descriptor.MessageTypes[25]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        private string requestUuid_ = "";
        /// <summary>Field number for the "request_uuid" field.</summary>
        public const int RequestUuidFieldNumber = 1;
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string RequestUuid {
          get { return requestUuid_; }
          set {
            // Null throws here. The unset value is the empty string, and an empty string is never
            // put on the wire.
            requestUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "message" field.</summary>
        public const int MessageFieldNumber = 2;
        private global::Google.Protobuf.WellKnownTypes.Any message_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::Google.Protobuf.WellKnownTypes.Any Message {
          get { return message_; }
          set {
            // Unlike the string field, this accepts null, and null means no payload.
            message_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public C2cRpcRequest() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public C2cRpcRequest(C2cRpcRequest other) : this() {
            requestUuid_ = other.requestUuid_;
            // The payload is deep-copied, so edits to the copy's payload do not reach the source.
            // The string is immutable and can be shared.
            message_ = other.message_ != null ? other.message_.Clone() : null;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public C2cRpcRequest Clone() {
          return new C2cRpcRequest(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other) {
          return Equals(other as C2cRpcRequest);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(C2cRpcRequest other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
            if (RequestUuid != other.RequestUuid) return false;
            // object.Equals treats two null payloads as equal and otherwise uses Any's own value
            // comparison.
            if (!object.Equals(Message, other.Message)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode() {
        int hash = 1;
            // The hash starts at 1 and XORs in only non-default fields, so an empty message hashes
            // to 1.
            if (RequestUuid.Length != 0) hash ^= RequestUuid.GetHashCode();
            if (message_ != null) hash ^= Message.GetHashCode();
            if (_unknownFields != null) {
              hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void WriteTo(pb::CodedOutputStream output) {
            if (RequestUuid.Length != 0) {
              // Tag 10 is field number 1 shifted left three bits plus wire type 2, which is
              // length-delimited: 1 << 3 | 2 = 10. Field 2 gives 18 the same way.
              output.WriteRawTag(10);
              output.WriteString(RequestUuid);
            }
            if (message_ != null) {
              output.WriteRawTag(18);
              output.WriteMessage(Message);
            }
            if (_unknownFields != null) {
              _unknownFields.WriteTo(output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize() {
          int size = 0;
            if (RequestUuid.Length != 0) {
              // One tag byte plus the length-prefixed UTF-8 bytes. A 36-character ASCII value
              // costs 1 + 1 + 36 = 38 bytes.
              size += 1 + pb::CodedOutputStream.ComputeStringSize(RequestUuid);
            }
            if (message_ != null) {
              size += 1 + pb::CodedOutputStream.ComputeMessageSize(Message);
            }
            if (_unknownFields != null) {
              size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(C2cRpcRequest other) {
        if (other == null) {
            return;
        }
            if (other.RequestUuid.Length != 0) {
              // Only non-empty values overwrite, so a merge can never clear this field back to
              // empty.
              RequestUuid = other.RequestUuid;
            }
            if (other.message_ != null) {
              if (message_ == null) {
                Message = new global::Google.Protobuf.WellKnownTypes.Any();
              }
              // An existing payload is merged into rather than replaced. One is created first if
              // this side has none.
              Message.MergeFrom(other.Message);
            }
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          // ReadTag returns 0 at the end of the input or of the enclosing length-limited message,
          // and that ends the loop.
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 10: {
                // If field 1 occurs more than once, the last value read wins. Repeated occurrences
                // of field 2 instead merge into the same payload.
                RequestUuid = input.ReadString();
                break;
              }
              case 18: {
                if (message_ == null) {
                  Message = new global::Google.Protobuf.WellKnownTypes.Any();
                }
                input.ReadMessage(Message);
                break;
              }
            }
          }
        }

    }

    #endregion

}

#endregion Designer generated code
