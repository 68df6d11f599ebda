using ZalviTro.Com;
using ZalviTro.Processor.Namespaces;

namespace ZalviTro.Augs.Actions
{
    /// <summary>
    /// What a rule does on a hit where its condition holds.
    /// </summary>
    interface Action
    {
        void Execute(string augId, string reportId, ContainerNamespace ns, Output output);
    }
}
