using System;

namespace ZalviTro.Processor.Namespaces
{
    /// <summary>
    /// Helpers for rules: now() gives the current UTC time.
    /// </summary>
    class DotNetUtilsNamespace : Namespace
    {
        public override Namespace CallMethod(string name, string args)
        {
            if (name == "now")
            {
                return new DotNetObjectNamespace(DateTime.UtcNow);
            }
            return base.CallMethod(name, args);
        }
    }
}
