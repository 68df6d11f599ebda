using ZalviTro.Services.Instrumentation;

namespace ZalviTro.Services
{
    /// <summary>
    /// One position in the code: method, source file, line and module.
    /// </summary>
    class InternalFrame
    {
        public string methodName;
        public string fileName;
        public uint lineno;
        public string module;

        public InternalFrame(string methodName, string fileName, uint lineno, string moduleName)
        {
            this.methodName = methodName;
            this.fileName = fileName;
            this.lineno = lineno;
            this.module = moduleName;
        }
    }

    /// <summary>
    /// A breakpoint hit: where it happened and the locals, arguments and "this" collected there,
    /// by name.
    /// </summary>
    class Frame
    {
        public InternalFrame frame;
        public LocalVariableHolder locals;

        public Frame(InternalFrame frame, LocalVariableHolder locals)
        {
            this.frame = frame;
            this.locals = locals;
        }
    }
}
