/*
 * Holds a protobuf message pairing a string id with a list of AgentIdHitCountPair messages, and
 * provides copying, equality, hashing and binary encoding for it. The list is one readonly
 * RepeatedField that callers fill in place. One static codec, built for tag 18 and the element
 * parser, is passed to WriteTo, CalculateSize and AddEntriesFrom so that those three methods agree
 * on how each element is framed. The string follows proto3 rules: an empty value is treated as
 * unset and never written. Tags that this type does not know are kept in _unknownFields and
 * written back.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Com.Solleto {

    #region Messages
    public sealed class HitCountUpdateMessage : pb::IMessage<HitCountUpdateMessage>
    {
        private static readonly pb::MessageParser<HitCountUpdateMessage> _parser = new pb::MessageParser<HitCountUpdateMessage>(() => new HitCountUpdateMessage());
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCode]
        public static pb::MessageParser<HitCountUpdateMessage> Parser { get { return _parser; } }
    [global::System.Diagnostics.DebuggerNonUserCode]
        public static pbr::MessageDescriptor Descriptor {
          // Selects this type from the shared descriptor list by position. ToString's JSON
          // formatting relies on that entry matching these fields.
          get { return global::Com.Solleto.MessagesReflection.Descriptor.MessageTypes[24]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        private string augId_ = "";
        /// <summary>Field number for the "augId" field.</summary>
        public const int AugIdFieldNumber = 1;
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string AugId {
          get { return augId_; }
          set {
            // Throws on null. The default is the empty string, which WriteTo omits.
            augId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "hit_count_information" field.</summary>
        public const int HitCountInformationFieldNumber = 2;
        /// <summary>
        /// Frames every element as tag 18, which is field 2 with length-delimited wire type (2
        /// &lt;&lt; 3 | 2), and uses the element type's parser to read them back.
        /// </summary>
        private static readonly pb::FieldCodec<global::Com.Solleto.AgentIdHitCountPair> _repeated_hitCountInformation_codec
            = pb::FieldCodec.ForMessage(18, global::Com.Solleto.AgentIdHitCountPair.Parser);
        /// <summary>
        /// There is no setter, so the list instance never changes after construction; callers add,
        /// remove or clear its items directly.
        /// </summary>
        private readonly pbc::RepeatedField<global::Com.Solleto.AgentIdHitCountPair> hitCountInformation_ = new pbc::RepeatedField<global::Com.Solleto.AgentIdHitCountPair>();
        [global::System.Diagnostics.DebuggerNonUserCode]
        public pbc::RepeatedField<global::Com.Solleto.AgentIdHitCountPair> HitCountInformation {
          get { return hitCountInformation_; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public HitCountUpdateMessage() {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public HitCountUpdateMessage(HitCountUpdateMessage other) : this() {
            augId_ = other.augId_;
            // RepeatedField.Clone copies the list and clones each message element, so changes to
            // the copy's elements do not reach the source.
            hitCountInformation_ = other.hitCountInformation_.Clone();
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public HitCountUpdateMessage Clone() {
          return new HitCountUpdateMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other) {
          return Equals(other as HitCountUpdateMessage);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(HitCountUpdateMessage other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
            if (AugId != other.AugId) return false;
            // List equality compares element by element in order, so the same pairs in a different
            // order are not equal.
            if(!hitCountInformation_.Equals(other.hitCountInformation_)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode() {
        int hash = 1;
            if (AugId.Length != 0) hash ^= AugId.GetHashCode();
            // Unlike the string, the list's hash is always XORed in, even when the list is empty.
            hash ^= hitCountInformation_.GetHashCode();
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
            if (AugId.Length != 0) {
              output.WriteRawTag(10);
              output.WriteString(AugId);
            }
            // Each element is written as its own tag-18 record, with its length before its bytes.
            // An empty list writes nothing.
            hitCountInformation_.WriteTo(output, _repeated_hitCountInformation_codec);
            if (_unknownFields != null) {
              _unknownFields.WriteTo(output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize() {
          int size = 0;
            if (AugId.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(AugId);
            }
            // Each element costs its tag, its length prefix and its bytes. Two elements of 5 bytes
            // each add 2 × (1 + 1 + 5) = 14.
            size += hitCountInformation_.CalculateSize(_repeated_hitCountInformation_codec);
            if (_unknownFields != null) {
              size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(HitCountUpdateMessage other) {
        if (other == null) {
            return;
        }
            if (other.AugId.Length != 0) {
              // Only a non-empty id overwrites, so a merge cannot reset the id to empty.
              AugId = other.AugId;
            }
            // The other list's elements are appended, not substituted, so entries already present,
            // including duplicates, stay.
            hitCountInformation_.Add(other.hitCountInformation_);
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 10: {
                AugId = input.ReadString();
                break;
              }
              case 18: {
                // Each tag-18 record adds one element. Records spread across the input accumulate
                // in the order they are read.
                hitCountInformation_.AddEntriesFrom(input, _repeated_hitCountInformation_codec);
                break;
              }
            }
          }
        }

    }

    #endregion

}

#endregion Designer generated code
