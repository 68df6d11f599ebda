namespace ZalviTro.Processor.Namespaces
{
    /// <summary>
    /// Stands for something that is not there: every access gives itself back and writes are
    /// dropped.
    /// </summary>
    class NoopNamespace : Namespace
    {
        public override Namespace ReadAttribute(string name)
        {
            return this;
        }

        public override void WriteAttribute(string name, Namespace value)
        {
        }

        public override Namespace ReadKey(object key)
        {
            return this;
        }

        public override Namespace CallMethod(string name, string args)
        {
            return this;
        }
    }
}
