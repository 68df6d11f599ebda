/*
 * Defines a protocol buffers message whose value can nest: attribute values, collection keys and
 * collection values are each lists of further Variant2 messages, so one instance forms a tree.
 * WriteTo serializes the fields, CalculateSize predicts the byte count of that output, and
 * MergeFrom(CodedInputStream) reads the same tags back, so all three must agree field for field. A
 * field at its type default (zero, empty list or null) is not written and does not affect size or
 * hash. Tags the reader does not recognise are kept in _unknownFields and written out again.
 * Merging another instance overwrites scalars only when the incoming value is non-zero, appends to
 * repeated fields and merges sub-messages recursively.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Com.Solleto {

  /// <summary>
  /// proto representation of a variant received by our client; contains a super set of information:
  /// on top of the information you get from Variant class  it may also contain code object and a cache
  /// of string (that is used to save space both in memory and on the wire; nice to have, but not really
  /// neccessary)
  /// </summary>
  public sealed class Variant2 : pb::IMessage<Variant2> {


    /// <summary>
    /// Declared before the field codecs below because static initializers run in textual order, and
    /// the codecs for the nested Variant2 lists read Parser; if they ran first they would capture a
    /// null parser. Each parse starts from a new empty instance.
    /// </summary>
    private static readonly pb::MessageParser<Variant2> _parser = new pb::MessageParser<Variant2>(() => new Variant2());
    /// <summary>
    /// Stays null until the first unrecognised field arrives. Once set, it is written after the
    /// known fields and included in size, equality and hash.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Variant2> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Takes entry 1 of the message types declared in the Variant2Reflection file descriptor, so
      // it depends on the order of messages there.
      get { return global::Com.Solleto.Variant2Reflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Variant2() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Variant2(Variant2 other) : this() {
      variantTypeMaxDepth_ = other.variantTypeMaxDepth_;
      originalTypeIndexInCache_ = other.originalTypeIndexInCache_;
      attributeNamesInCache_ = other.attributeNamesInCache_.Clone();
      attributeValues_ = other.attributeValues_.Clone();
      originalSize_ = other.originalSize_;
      longValue_ = other.longValue_;
      bytesIndexInCache_ = other.bytesIndexInCache_;
      collectionKeys_ = other.collectionKeys_.Clone();
      collectionValues_ = other.collectionValues_.Clone();
      doubleValue_ = other.doubleValue_;
      codeValues_ = other.codeValues_.Clone();
      timeValue_ = other.timeValue_ != null ? other.timeValue_.Clone() : null;
      errorValue_ = other.errorValue_ != null ? other.errorValue_.Clone() : null;
      complexValue_ = other.complexValue_ != null ? other.complexValue_.Clone() : null;
      livetail_ = other.livetail_ != null ? other.livetail_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Variant2 Clone() {
      return new Variant2(this);
    }

    /// <summary>Field number for the "variant_type_max_depth" field.</summary>
    public const int VariantTypeMaxDepthFieldNumber = 1;
    /// <summary>
    /// Proto3 scalar: zero counts as unset, so 0 is never written, adds nothing to size or hash,
    /// and never overrides a value during a merge.
    /// </summary>
    private uint variantTypeMaxDepth_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint VariantTypeMaxDepth {
      get { return variantTypeMaxDepth_; }
      set {
        variantTypeMaxDepth_ = value;
      }
    }

    /// <summary>Field number for the "original_type_index_in_cache" field.</summary>
    public const int OriginalTypeIndexInCacheFieldNumber = 2;
    private uint originalTypeIndexInCache_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint OriginalTypeIndexInCache {
      get { return originalTypeIndexInCache_; }
      set {
        originalTypeIndexInCache_ = value;
      }
    }

    /// <summary>Field number for the "attribute_names_in_cache" field.</summary>
    public const int AttributeNamesInCacheFieldNumber = 3;
    /// <summary>
    /// Tag 26 is field 3 with wire type 2 (3 &lt;&lt; 3 | 2 = 26), so the values are written packed
    /// as one length-delimited block; MergeFrom also accepts tag 24 (3 &lt;&lt; 3 | 0) for values
    /// sent one at a time.
    /// </summary>
    private static readonly pb::FieldCodec<uint> _repeated_attributeNamesInCache_codec
        = pb::FieldCodec.ForUInt32(26);
    /// <summary>
    /// Readonly with no setter: callers change the contents, never the list itself, which is why
    /// the copy constructor and MergeFrom work on this existing instance.
    /// </summary>
    private readonly pbc::RepeatedField<uint> attributeNamesInCache_ = new pbc::RepeatedField<uint>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<uint> AttributeNamesInCache {
      get { return attributeNamesInCache_; }
    }

    /// <summary>Field number for the "attribute_values" field.</summary>
    public const int AttributeValuesFieldNumber = 4;
    /// <summary>
    /// Tag 34 = 4 &lt;&lt; 3 | 2: each nested Variant2 is written as its own length-delimited entry
    /// and read back with Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::Com.Solleto.Variant2> _repeated_attributeValues_codec
        = pb::FieldCodec.ForMessage(34, global::Com.Solleto.Variant2.Parser);
    private readonly pbc::RepeatedField<global::Com.Solleto.Variant2> attributeValues_ = new pbc::RepeatedField<global::Com.Solleto.Variant2>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Com.Solleto.Variant2> AttributeValues {
      get { return attributeValues_; }
    }

    /// <summary>Field number for the "original_size" field.</summary>
    public const int OriginalSizeFieldNumber = 5;
    private uint originalSize_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint OriginalSize {
      get { return originalSize_; }
      set {
        originalSize_ = value;
      }
    }

    /// <summary>Field number for the "long_value" field.</summary>
    public const int LongValueFieldNumber = 6;
    private long longValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long LongValue {
      get { return longValue_; }
      set {
        longValue_ = value;
      }
    }

    /// <summary>Field number for the "bytes_index_in_cache" field.</summary>
    public const int BytesIndexInCacheFieldNumber = 7;
    private uint bytesIndexInCache_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint BytesIndexInCache {
      get { return bytesIndexInCache_; }
      set {
        bytesIndexInCache_ = value;
      }
    }

    /// <summary>Field number for the "collection_keys" field.</summary>
    public const int CollectionKeysFieldNumber = 8;
    /// <summary>
    /// Tag 66 = 8 &lt;&lt; 3 | 2, one length-delimited entry per key.
    /// </summary>
    private static readonly pb::FieldCodec<global::Com.Solleto.Variant2> _repeated_collectionKeys_codec
        = pb::FieldCodec.ForMessage(66, global::Com.Solleto.Variant2.Parser);
    private readonly pbc::RepeatedField<global::Com.Solleto.Variant2> collectionKeys_ = new pbc::RepeatedField<global::Com.Solleto.Variant2>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Com.Solleto.Variant2> CollectionKeys {
      get { return collectionKeys_; }
    }

    /// <summary>Field number for the "collection_values" field.</summary>
    public const int CollectionValuesFieldNumber = 9;
    /// <summary>
    /// Tag 74 = 9 &lt;&lt; 3 | 2. Kept as a list separate from CollectionKeys; this class neither
    /// pairs the two nor compares their lengths.
    /// </summary>
    private static readonly pb::FieldCodec<global::Com.Solleto.Variant2> _repeated_collectionValues_codec
        = pb::FieldCodec.ForMessage(74, global::Com.Solleto.Variant2.Parser);
    private readonly pbc::RepeatedField<global::Com.Solleto.Variant2> collectionValues_ = new pbc::RepeatedField<global::Com.Solleto.Variant2>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Com.Solleto.Variant2> CollectionValues {
      get { return collectionValues_; }
    }

    /// <summary>Field number for the "double_value" field.</summary>
    public const int DoubleValueFieldNumber = 10;
    private double doubleValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double DoubleValue {
      get { return doubleValue_; }
      set {
        doubleValue_ = value;
      }
    }

    /// <summary>Field number for the "code_values" field.</summary>
    public const int CodeValuesFieldNumber = 11;
    /// <summary>
    /// Tag 90 = 11 &lt;&lt; 3 | 2; elements are CodeObject messages parsed with that type's own
    /// parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::Com.Solleto.Variant.Types.CodeObject> _repeated_codeValues_codec
        = pb::FieldCodec.ForMessage(90, global::Com.Solleto.Variant.Types.CodeObject.Parser);
    private readonly pbc::RepeatedField<global::Com.Solleto.Variant.Types.CodeObject> codeValues_ = new pbc::RepeatedField<global::Com.Solleto.Variant.Types.CodeObject>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Com.Solleto.Variant.Types.CodeObject> CodeValues {
      get { return codeValues_; }
    }

    /// <summary>Field number for the "time_value" field.</summary>
    public const int TimeValueFieldNumber = 12;
    /// <summary>
    /// Null means absent; when set, it is written under tag 98 = 12 &lt;&lt; 3 | 2.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp timeValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp TimeValue {
      get { return timeValue_; }
      set {
        // Assigning null clears the field, so WriteTo and CalculateSize skip it.
        timeValue_ = value;
      }
    }

    /// <summary>Field number for the "error_value" field.</summary>
    public const int ErrorValueFieldNumber = 16;
    /// <summary>
    /// Field 16 needs a two-byte tag: 16 &lt;&lt; 3 | 2 = 130, which as a varint is the bytes 130,
    /// 1. This is why WriteTo calls WriteRawTag(130, 1) and CalculateSize counts 2 tag bytes.
    /// </summary>
    private global::Com.Solleto.Error2 errorValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Com.Solleto.Error2 ErrorValue {
      get { return errorValue_; }
      set {
        errorValue_ = value;
      }
    }

    /// <summary>Field number for the "complex_value" field.</summary>
    public const int ComplexValueFieldNumber = 17;
    /// <summary>
    /// Field 17: 17 &lt;&lt; 3 | 2 = 138, written as the varint bytes 138, 1.
    /// </summary>
    private global::Com.Solleto.Variant.Types.Complex complexValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Com.Solleto.Variant.Types.Complex ComplexValue {
      get { return complexValue_; }
      set {
        complexValue_ = value;
      }
    }

    /// <summary>Field number for the "livetail" field.</summary>
    public const int LivetailFieldNumber = 18;
    /// <summary>
    /// Field 18: 18 &lt;&lt; 3 | 2 = 146, written as the varint bytes 146, 1.
    /// </summary>
    private global::Com.Solleto.Variant.Types.LiveTailMessage livetail_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Com.Solleto.Variant.Types.LiveTailMessage Livetail {
      get { return livetail_; }
      set {
        livetail_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as cast turns any argument that is not a Variant2 into null, which the typed overload
      // reports as unequal.
      return Equals(other as Variant2);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Variant2 other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared one by one, and the first difference ends the comparison with false.
      if (VariantTypeMaxDepth != other.VariantTypeMaxDepth) return false;
      if (OriginalTypeIndexInCache != other.OriginalTypeIndexInCache) return false;
      // A repeated field compares its contents in order, so the same values in a different order
      // are unequal.
      if(!attributeNamesInCache_.Equals(other.attributeNamesInCache_)) return false;
      if(!attributeValues_.Equals(other.attributeValues_)) return false;
      if (OriginalSize != other.OriginalSize) return false;
      if (LongValue != other.LongValue) return false;
      if (BytesIndexInCache != other.BytesIndexInCache) return false;
      if(!collectionKeys_.Equals(other.collectionKeys_)) return false;
      if(!collectionValues_.Equals(other.collectionValues_)) return false;
      // The comparison is bitwise, so two NaNs with the same bit pattern are equal while 0.0 and
      // -0.0 are not.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(DoubleValue, other.DoubleValue)) return false;
      if(!codeValues_.Equals(other.codeValues_)) return false;
      // object.Equals treats two nulls as equal and null against a set sub-message as unequal.
      if (!object.Equals(TimeValue, other.TimeValue)) return false;
      if (!object.Equals(ErrorValue, other.ErrorValue)) return false;
      if (!object.Equals(ComplexValue, other.ComplexValue)) return false;
      if (!object.Equals(Livetail, other.Livetail)) return false;
      // Unknown fields count as well, so two messages that differ only in unrecognised data are
      // unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each field that is not at its default. An unset field therefore
      // leaves the hash unchanged, which matches Equals, since an unset field and one holding 0 or
      // null compare the same.
      int hash = 1;
      if (VariantTypeMaxDepth != 0) hash ^= VariantTypeMaxDepth.GetHashCode();
      if (OriginalTypeIndexInCache != 0) hash ^= OriginalTypeIndexInCache.GetHashCode();
      hash ^= attributeNamesInCache_.GetHashCode();
      hash ^= attributeValues_.GetHashCode();
      if (OriginalSize != 0) hash ^= OriginalSize.GetHashCode();
      if (LongValue != 0L) hash ^= LongValue.GetHashCode();
      if (BytesIndexInCache != 0) hash ^= BytesIndexInCache.GetHashCode();
      hash ^= collectionKeys_.GetHashCode();
      hash ^= collectionValues_.GetHashCode();
      // Uses the same bitwise comparer as Equals, so equal doubles always give equal hashes.
      if (DoubleValue != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(DoubleValue);
      hash ^= codeValues_.GetHashCode();
      if (timeValue_ != null) hash ^= TimeValue.GetHashCode();
      if (errorValue_ != null) hash ^= ErrorValue.GetHashCode();
      if (complexValue_ != null) hash ^= ComplexValue.GetHashCode();
      if (livetail_ != null) hash ^= Livetail.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces the library's JSON diagnostic text, meant for logs and debugging rather than as a
      // stable format.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Fields are emitted in ascending field number, each one only when it is not at its default.
      if (VariantTypeMaxDepth != 0) {
        // Tag 8 = field 1 << 3 | wire type 0 (varint); it fits in one byte, so it is written as
        // is.
        output.WriteRawTag(8);
        output.WriteUInt32(VariantTypeMaxDepth);
      }
      if (OriginalTypeIndexInCache != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(OriginalTypeIndexInCache);
      }
      // An empty repeated field writes nothing at all.
      attributeNamesInCache_.WriteTo(output, _repeated_attributeNamesInCache_codec);
      attributeValues_.WriteTo(output, _repeated_attributeValues_codec);
      if (OriginalSize != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(OriginalSize);
      }
      if (LongValue != 0L) {
        output.WriteRawTag(48);
        output.WriteInt64(LongValue);
      }
      if (BytesIndexInCache != 0) {
        output.WriteRawTag(56);
        output.WriteUInt32(BytesIndexInCache);
      }
      collectionKeys_.WriteTo(output, _repeated_collectionKeys_codec);
      collectionValues_.WriteTo(output, _repeated_collectionValues_codec);
      if (DoubleValue != 0D) {
        // Tag 81 = 10 << 3 | 1: wire type 1 is a fixed 64-bit value, matching the 8 bytes counted
        // in CalculateSize.
        output.WriteRawTag(81);
        output.WriteDouble(DoubleValue);
      }
      codeValues_.WriteTo(output, _repeated_codeValues_codec);
      if (timeValue_ != null) {
        output.WriteRawTag(98);
        output.WriteMessage(TimeValue);
      }
      if (errorValue_ != null) {
        // The two raw bytes are the varint form of tag 130; see ErrorValueFieldNumber.
        output.WriteRawTag(130, 1);
        output.WriteMessage(ErrorValue);
      }
      if (complexValue_ != null) {
        output.WriteRawTag(138, 1);
        output.WriteMessage(ComplexValue);
      }
      if (livetail_ != null) {
        output.WriteRawTag(146, 1);
        output.WriteMessage(Livetail);
      }
      if (_unknownFields != null) {
        // Unknown fields go last, after every known field, so their bytes reach the output
        // unchanged.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (VariantTypeMaxDepth != 0) {
        // One tag byte plus the varint length of the value; for example, 300 needs 2 varint bytes,
        // giving 3.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(VariantTypeMaxDepth);
      }
      if (OriginalTypeIndexInCache != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(OriginalTypeIndexInCache);
      }
      size += attributeNamesInCache_.CalculateSize(_repeated_attributeNamesInCache_codec);
      size += attributeValues_.CalculateSize(_repeated_attributeValues_codec);
      if (OriginalSize != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(OriginalSize);
      }
      if (LongValue != 0L) {
        // A negative long always takes 10 varint bytes, so a LongValue of -1 adds 1 + 10 = 11.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(LongValue);
      }
      if (BytesIndexInCache != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(BytesIndexInCache);
      }
      size += collectionKeys_.CalculateSize(_repeated_collectionKeys_codec);
      size += collectionValues_.CalculateSize(_repeated_collectionValues_codec);
      if (DoubleValue != 0D) {
        // One tag byte plus a fixed 8-byte double.
        size += 1 + 8;
      }
      size += codeValues_.CalculateSize(_repeated_codeValues_codec);
      if (timeValue_ != null) {
        // ComputeMessageSize includes the length prefix in front of the sub-message body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(TimeValue);
      }
      if (errorValue_ != null) {
        // Two tag bytes, because field numbers 16 and above need a two-byte tag.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ErrorValue);
      }
      if (complexValue_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ComplexValue);
      }
      if (livetail_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Livetail);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Variant2 other) {
      // Merging null leaves this instance unchanged.
      if (other == null) {
        return;
      }
      // Only a non-zero value overwrites; for example, merging an other with depth 0 into an
      // instance with depth 5 leaves 5.
      if (other.VariantTypeMaxDepth != 0) {
        VariantTypeMaxDepth = other.VariantTypeMaxDepth;
      }
      if (other.OriginalTypeIndexInCache != 0) {
        OriginalTypeIndexInCache = other.OriginalTypeIndexInCache;
      }
      // Repeated fields are appended, not replaced, and duplicates are kept: [1, 2] merged with
      // [3] gives [1, 2, 3].
      attributeNamesInCache_.Add(other.attributeNamesInCache_);
      attributeValues_.Add(other.attributeValues_);
      if (other.OriginalSize != 0) {
        OriginalSize = other.OriginalSize;
      }
      if (other.LongValue != 0L) {
        LongValue = other.LongValue;
      }
      if (other.BytesIndexInCache != 0) {
        BytesIndexInCache = other.BytesIndexInCache;
      }
      collectionKeys_.Add(other.collectionKeys_);
      collectionValues_.Add(other.collectionValues_);
      if (other.DoubleValue != 0D) {
        DoubleValue = other.DoubleValue;
      }
      codeValues_.Add(other.codeValues_);
      if (other.timeValue_ != null) {
        // Creates an empty sub-message when none exists, then merges into it. Fields already set
        // here and absent in other survive, and this instance never takes over other's sub-message
        // object.
        if (timeValue_ == null) {
          TimeValue = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        TimeValue.MergeFrom(other.TimeValue);
      }
      if (other.errorValue_ != null) {
        if (errorValue_ == null) {
          ErrorValue = new global::Com.Solleto.Error2();
        }
        ErrorValue.MergeFrom(other.ErrorValue);
      }
      if (other.complexValue_ != null) {
        if (complexValue_ == null) {
          ComplexValue = new global::Com.Solleto.Variant.Types.Complex();
        }
        ComplexValue.MergeFrom(other.ComplexValue);
      }
      if (other.livetail_ != null) {
        if (livetail_ == null) {
          Livetail = new global::Com.Solleto.Variant.Types.LiveTailMessage();
        }
        Livetail.MergeFrom(other.Livetail);
      }
      // Combines both sets of unknown fields, so nothing unrecognised from either side is dropped.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop. Values are read into this
      // existing instance, so parsing merges into current contents rather than replacing them.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed below is stored in _unknownFields instead of being skipped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // When a scalar tag appears more than once, the last value read wins.
            VariantTypeMaxDepth = input.ReadUInt32();
            break;
          }
          case 16: {
            OriginalTypeIndexInCache = input.ReadUInt32();
            break;
          }
          // Both the packed form (26) and one value per tag (24) are added to the same list.
          case 26:
          case 24: {
            attributeNamesInCache_.AddEntriesFrom(input, _repeated_attributeNamesInCache_codec);
            break;
          }
          case 34: {
            attributeValues_.AddEntriesFrom(input, _repeated_attributeValues_codec);
            break;
          }
          case 40: {
            OriginalSize = input.ReadUInt32();
            break;
          }
          case 48: {
            LongValue = input.ReadInt64();
            break;
          }
          case 56: {
            BytesIndexInCache = input.ReadUInt32();
            break;
          }
          case 66: {
            collectionKeys_.AddEntriesFrom(input, _repeated_collectionKeys_codec);
            break;
          }
          case 74: {
            collectionValues_.AddEntriesFrom(input, _repeated_collectionValues_codec);
            break;
          }
          case 81: {
            DoubleValue = input.ReadDouble();
            break;
          }
          case 90: {
            codeValues_.AddEntriesFrom(input, _repeated_codeValues_codec);
            break;
          }
          case 98: {
            // Reuses an existing sub-message, so repeated occurrences of tag 98 merge into one
            // Timestamp.
            if (timeValue_ == null) {
              TimeValue = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(TimeValue);
            break;
          }
          // ReadTag returns the whole tag value, 130, even though it took two bytes on the wire.
          case 130: {
            if (errorValue_ == null) {
              ErrorValue = new global::Com.Solleto.Error2();
            }
            input.ReadMessage(ErrorValue);
            break;
          }
          case 138: {
            if (complexValue_ == null) {
              ComplexValue = new global::Com.Solleto.Variant.Types.Complex();
            }
            input.ReadMessage(ComplexValue);
            break;
          }
          case 146: {
            if (livetail_ == null) {
              Livetail = new global::Com.Solleto.Variant.Types.LiveTailMessage();
            }
            input.ReadMessage(Livetail);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
