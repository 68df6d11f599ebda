using ZalviTro.Processor.Namespaces;

namespace ZalviTro.Processor.Operations
{
    /// <summary>
    /// One step of a rule's action; a non-null result ends the Processor's run.
    /// </summary>
    interface Operation
    {
        object Execute(Namespace ns);
    }
}
