/*
 * Holds a protobuf message made of four string fields, numbered 1 to 4, and provides copying,
 * value equality, hashing, binary encoding and decoding for it. Every field is handled the same
 * way: a setter that rejects null, an empty default that counts as unset, and a length-delimited
 * entry on the wire. WriteTo and CalculateSize walk the fields in ascending number order and must
 * keep the same checks so that the size they compute matches the bytes written. Reading happens
 * through the static parser and MergeFrom(CodedInputStream). Tags it does not know go into
 * _unknownFields, which is cloned, compared, sized and written along with the known fields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Com.Solleto {

    #region Messages
    public sealed class StartDatastoreConnectivityTestCommand : pb::IMessage<StartDatastoreConnectivityTestCommand>
    {
        private static readonly pb::MessageParser<StartDatastoreConnectivityTestCommand> _parser = new pb::MessageParser<StartDatastoreConnectivityTestCommand>(() => new StartDatastoreConnectivityTestCommand());
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCode]
        public static pb::MessageParser<StartDatastoreConnectivityTestCommand> Parser { get { return _parser; } }
    [global::System.Diagnostics.DebuggerNonUserCode]
        public static pbr::MessageDescriptor Descriptor {
          // Returns the entry at this index in the shared descriptor's message list. The JSON text
          // from ToString is built from whatever that entry describes, so the index has to stay
          // paired with this type.
          get { return global::Com.Solleto.MessagesReflection.Descriptor.MessageTypes[27]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        private string orgId_ = "";
        /// <summary>Field number for the "orgId" field.</summary>
        public const int OrgIdFieldNumber = 1;
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string OrgId {
          get { return orgId_; }
          set {
            // Null raises an exception from the precondition check. All four setters behave alike,
            // so a field can be cleared only by assigning the empty string.
            orgId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        private string controllerId_ = "";
        /// <summary>Field number for the "controllerId" field.</summary>
        public const int ControllerIdFieldNumber = 2;
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string ControllerId {
          get { return controllerId_; }
          set {
            controllerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        private string datastoreUrl_ = "";
        /// <summary>Field number for the "datastoreUrl" field.</summary>
        public const int DatastoreUrlFieldNumber = 3;
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string DatastoreUrl {
          get { return datastoreUrl_; }
          set {
            datastoreUrl_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        private string workspaceId_ = "";
        /// <summary>Field number for the "workspaceId" field.</summary>
        public const int WorkspaceIdFieldNumber = 4;
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string WorkspaceId {
          get { return workspaceId_; }
          set {
            workspaceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public StartDatastoreConnectivityTestCommand() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public StartDatastoreConnectivityTestCommand(StartDatastoreConnectivityTestCommand other) : this() {
            orgId_ = other.orgId_;
            controllerId_ = other.controllerId_;
            datastoreUrl_ = other.datastoreUrl_;
            workspaceId_ = other.workspaceId_;
            // The strings can be shared because they are immutable. Unknown fields are cloned so
            // that the two messages do not share one set.
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public StartDatastoreConnectivityTestCommand Clone() {
          return new StartDatastoreConnectivityTestCommand(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other) {
          return Equals(other as StartDatastoreConnectivityTestCommand);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(StartDatastoreConnectivityTestCommand other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
            // String comparison with != is ordinal and case-sensitive, so values differing only in
            // letter case make the messages unequal.
            if (OrgId != other.OrgId) return false;
            if (ControllerId != other.ControllerId) return false;
            if (DatastoreUrl != other.DatastoreUrl) return false;
            if (WorkspaceId != other.WorkspaceId) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode() {
        int hash = 1;
            // Starting from 1, only non-empty fields are XORed in. Two messages that are equal
            // always hash alike, and one with every field empty hashes to 1.
            if (OrgId.Length != 0) hash ^= OrgId.GetHashCode();
            if (ControllerId.Length != 0) hash ^= ControllerId.GetHashCode();
            if (DatastoreUrl.Length != 0) hash ^= DatastoreUrl.GetHashCode();
            if (WorkspaceId.Length != 0) hash ^= WorkspaceId.GetHashCode();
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
            if (OrgId.Length != 0) {
              // The tags are the field number shifted left three bits plus wire type 2: 10, 18, 26
              // and 34 for fields 1 to 4, for example 4 << 3 | 2 = 34.
              output.WriteRawTag(10);
              output.WriteString(OrgId);
            }
            if (ControllerId.Length != 0) {
              output.WriteRawTag(18);
              output.WriteString(ControllerId);
            }
            if (DatastoreUrl.Length != 0) {
              output.WriteRawTag(26);
              output.WriteString(DatastoreUrl);
            }
            if (WorkspaceId.Length != 0) {
              output.WriteRawTag(34);
              output.WriteString(WorkspaceId);
            }
            if (_unknownFields != null) {
              _unknownFields.WriteTo(output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize() {
          int size = 0;
            if (OrgId.Length != 0) {
              // One tag byte plus the length-prefixed bytes. An OrgId of four ASCII characters
              // adds 1 + 1 + 4 = 6, and a string of 128 bytes or more needs a two-byte length
              // prefix.
              size += 1 + pb::CodedOutputStream.ComputeStringSize(OrgId);
            }
            if (ControllerId.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(ControllerId);
            }
            if (DatastoreUrl.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(DatastoreUrl);
            }
            if (WorkspaceId.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(WorkspaceId);
            }
            // Unknown fields add their own encoded size, matching what WriteTo emits last.
            if (_unknownFields != null) {
              size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(StartDatastoreConnectivityTestCommand other) {
        if (other == null) {
            return;
        }
            // Only non-empty values from the other message overwrite. A field that is empty there
            // keeps this message's current value.
            if (other.OrgId.Length != 0) {
              OrgId = other.OrgId;
            }
            if (other.ControllerId.Length != 0) {
              ControllerId = other.ControllerId;
            }
            if (other.DatastoreUrl.Length != 0) {
              DatastoreUrl = other.DatastoreUrl;
            }
            if (other.WorkspaceId.Length != 0) {
              WorkspaceId = other.WorkspaceId;
            }
            // The other message's unknown fields are added to this one's rather than replacing
            // them.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          // The loop runs until ReadTag returns 0, at the end of the input or of the enclosing
          // length-limited block.
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                // Unrecognised tags, including those of fields this type does not define, are
                // stored rather than dropped.
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 10: {
                OrgId = input.ReadString();
                break;
              }
              case 18: {
                ControllerId = input.ReadString();
                break;
              }
              case 26: {
                DatastoreUrl = input.ReadString();
                break;
              }
              case 34: {
                // When a field's tag appears several times in the input, each read overwrites the
                // last, so the final occurrence wins.
                WorkspaceId = input.ReadString();
                break;
              }
            }
          }
        }

    }

    #endregion

}

#endregion Designer generated code
