using ZalviTro.Processor.Namespaces;

namespace ZalviTro.Processor
{
    /// <summary>
    /// A serializer of either message form, as RookError needs it: Variant or Variant2.
    /// </summary>
    interface INamespaceSerializerBase
    {
        Google.Protobuf.IMessage Dump(Namespace ns, bool logErrors = true);
    }
}
