/*
 * Holds a protobuf message with three fields: a string identifier, an Any payload and an error
 * string. The fields are numbered 1 to 3; the first two have the same numbers and types as in the
 * request message. All three follow proto3 presence rules: an empty string or a null payload
 * counts as unset, is left out of WriteTo and CalculateSize, and is skipped by the hash. Decoding
 * goes through the static parser and MergeFrom(CodedInputStream). Any tags it does not recognise
 * are stored in _unknownFields and re-emitted on write, so fields this type does not know survive
 * a round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Com.Solleto {

    #region Messages
    public sealed class C2cRpcResponse : pb::IMessage<C2cRpcResponse>
    {
        private static readonly pb::MessageParser<C2cRpcResponse> _parser = new pb::MessageParser<C2cRpcResponse>(() => new C2cRpcResponse());
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCode]
        public static pb::MessageParser<C2cRpcResponse> Parser { get { return _parser; } }
    [global::System.Diagnostics.DebuggerNonUserCode]
        public static pbr::MessageDescriptor Descriptor {
          // Picks this type's entry by its position in the shared descriptor's message list. The
          // index must point at the entry that describes these three fields, or ToString's JSON
          // output will not match.
          get { return global::Com.Solleto.MessagesReflection.Descriptor.MessageTypes[26]; }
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
            // Throws on null. The default is the empty string, which is indistinguishable on the
            // wire from a value that was never set.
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
            // Null is accepted and means no payload. Writing, sizing, merging and hashing all
            // check for it before touching the payload.
            message_ = value;
          }
        }

        private string error_ = "";
        /// <summary>Field number for the "error" field.</summary>
        public const int ErrorFieldNumber = 3;
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string Error {
          get { return error_; }
          set {
            // Throws on null. Because an empty string is never written, a receiver cannot tell an
            // empty error from one that was not set; both decode as the empty string.
            error_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public C2cRpcResponse() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public C2cRpcResponse(C2cRpcResponse other) : this() {
            requestUuid_ = other.requestUuid_;
            // The payload is cloned deeply, while the two strings are shared because they are
            // immutable. Unknown fields are cloned so that the copies do not share that set.
            message_ = other.message_ != null ? other.message_.Clone() : null;
            error_ = other.error_;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public C2cRpcResponse Clone() {
          return new C2cRpcResponse(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other) {
          return Equals(other as C2cRpcResponse);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(C2cRpcResponse other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
            if (RequestUuid != other.RequestUuid) return false;
            // Two null payloads compare equal. Otherwise Any compares by value, so separate
            // instances with the same content are equal.
            if (!object.Equals(Message, other.Message)) return false;
            if (Error != other.Error) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode() {
        int hash = 1;
            if (RequestUuid.Length != 0) hash ^= RequestUuid.GetHashCode();
            if (message_ != null) hash ^= Message.GetHashCode();
            // Each non-empty field XORs its hash into a start value of 1. Equal messages therefore
            // get equal hashes, and an all-default message hashes to 1.
            if (Error.Length != 0) hash ^= Error.GetHashCode();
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
              output.WriteRawTag(10);
              output.WriteString(RequestUuid);
            }
            if (message_ != null) {
              output.WriteRawTag(18);
              output.WriteMessage(Message);
            }
            if (Error.Length != 0) {
              // Tag 26 is field 3 with wire type 2: 3 << 3 | 2 = 26. The same formula gives 10 and
              // 18 for fields 1 and 2.
              output.WriteRawTag(26);
              output.WriteString(Error);
            }
            if (_unknownFields != null) {
              _unknownFields.WriteTo(output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize() {
          int size = 0;
            if (RequestUuid.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(RequestUuid);
            }
            if (message_ != null) {
              size += 1 + pb::CodedOutputStream.ComputeMessageSize(Message);
            }
            if (Error.Length != 0) {
              // For an error text of seven ASCII characters this adds 1 tag byte + 1 length byte +
              // 7 data bytes = 9.
              size += 1 + pb::CodedOutputStream.ComputeStringSize(Error);
            }
            if (_unknownFields != null) {
              size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(C2cRpcResponse other) {
        if (other == null) {
            return;
        }
            if (other.RequestUuid.Length != 0) {
              RequestUuid = other.RequestUuid;
            }
            if (other.message_ != null) {
              if (message_ == null) {
                Message = new global::Google.Protobuf.WellKnownTypes.Any();
              }
              // The payload merges into an existing one instead of replacing it. An empty Any is
              // created first when this side has none.
              Message.MergeFrom(other.Message);
            }
            if (other.Error.Length != 0) {
              // Only a non-empty error overwrites. Merging in a message whose error is empty
              // leaves the current error in place.
              Error = other.Error;
            }
            // Unknown fields from both sides are combined, not replaced.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                // Any tag other than 10, 18 or 26 is stored in _unknownFields so that WriteTo can
                // emit it again.
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 10: {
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
              case 26: {
                // A later occurrence of field 3 replaces an earlier one, while repeated field-2
                // records merge into one payload.
                Error = input.ReadString();
                break;
              }
            }
          }
        }

    }

    #endregion

}

#endregion Designer generated code
