// SCAFFOLD (compile-only, to be replaced by the owner of issue 4 "Rules cannot be parsed or run").
using System;
using System.Collections.Generic;
using ZalviTro.Processor.Namespaces;
namespace Canopy.Internal.ArithmeticPathInternal
{
    public enum Label { peg___, peg_apostrophe_string, peg_atom, peg_boolean_, peg_chr, peg_comp_expression, peg_comp_expression_ex, peg_data, peg_float_, peg_func_call, peg_func_call_access, peg_infinity_, peg_list, peg_map_access, peg_namespace, peg_nan_, peg_null_, peg_number, peg_opt_, peg_string, peg_undefined_, peg_unicode_set, peg_unicode_set_with_numbers, peg_variable, peg_variable_access }
    public interface Actions
    {
        TreeNode make_comp_exp(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_attribute(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_attribute_operation(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_lookup_operation(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_function_operation(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_function_operation_access(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_and_execute_namespace_operation(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_comp_exp_ex(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_string(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_apostrophe_string(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_char(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_number(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_float(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_bool(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_null(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_infinity(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_nan(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_undefined(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_opt(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_list(string input, int start, int end, List<TreeNode> elements);
    }
}
namespace ZalviTro.Processor
{
    interface WarningReporter { void SendWarning(RookError error); void SendError(RookError error); }
    interface INamespaceSerializerBase { Google.Protobuf.IMessage Dump(Namespace ns, bool logErrors = true); }
}
namespace ZalviTro.Augs.Actions
{
    interface Action { void Execute(string augId, string reportId, ContainerNamespace ns, ZalviTro.Com.Output output); }
}
namespace ZalviTro.Augs.Locations
{
    interface Location { void AddAug(TriggerServices triggerServices, ZalviTro.Augs.Aug aug); }
}
namespace ZalviTro.Services
{
    class InternalFrame
    {
        public string fileName, methodName, module; public uint lineno;
        public InternalFrame(string methodName, string fileName, uint lineno, string moduleName) { this.methodName = methodName; this.fileName = fileName; this.lineno = lineno; this.module = moduleName; }
    }
    class Frame
    {
        public InternalFrame frame; public ZalviTro.Services.Instrumentation.LocalVariableHolder locals; public static Action<Frame> OnFrame; public Frame(InternalFrame frame, ZalviTro.Services.Instrumentation.LocalVariableHolder locals) { this.frame = frame; this.locals = locals; OnFrame?.Invoke(this); }
    }
}
namespace ZalviTro.Processor.Operations
{
    interface Operation { object Execute(Namespace ns); }
    class Set : Operation
    {
        public Set(Dictionary<string, object> configuration, ZalviTro.Processor.ProcessorFactory factory) { throw new NotImplementedException(); }
        public object Execute(Namespace ns) { throw new NotImplementedException(); }
    }
}
namespace ZalviTro.Processor.Paths
{
    abstract class Path { public abstract Namespace ReadFrom(Namespace ns); }
    class ArithmeticPath : Path
    {
        public ArithmeticPath(string configuration) { throw new NotImplementedException(); }
        public ArithmeticPath(Dictionary<string, object> configuration) { throw new NotImplementedException(); }
        public override Namespace ReadFrom(Namespace ns) { throw new NotImplementedException(); }
    }
}
namespace ZalviTro.Processor.Namespaces
{
    abstract class Namespace { public virtual Namespace CallMethod(string name, string args) { throw new NotImplementedException(); } }
    class ContainerNamespace : Namespace
    {
        public Dictionary<string, Namespace> namespaces = new Dictionary<string, Namespace>();
        public void WriteAttribute(string name, Namespace value) { namespaces[name] = value; }
        public Namespace ReadAttribute(string name) { return namespaces[name]; }
    }
    class DotNetObjectNamespace : Namespace
    {
        public class ObjectDumpConfig
        {
            public int max_depth, max_collection_depth, max_string, max_width;
            public static ObjectDumpConfig GetDefaultDumpConfig() { throw new NotImplementedException(); }
            public static ObjectDumpConfig TailorLimits(string s) { throw new NotImplementedException(); }
        }
        public object obj; public ObjectDumpConfig objectDumpConfig;
        public DotNetObjectNamespace(object obj) { this.obj = obj; }
        public DotNetObjectNamespace(object obj, ObjectDumpConfig config) { throw new NotImplementedException(); }
    }
    class ListNamespace : Namespace
    {
        public string originalType, commonType; public int originalSize; public IEnumerable<Namespace> list;
        public static string GetCommonType(object collection) { throw new NotImplementedException(); }
    }
    class TracebackNamespace : Namespace
    {
        public int Depth; public List<ZalviTro.Services.InternalFrame> StackTrace;
        public void Dump(ref global::Com.Solleto.Variant variant, Func<string, uint> indexOf) { throw new NotImplementedException(); }
    }
    class FrameNamespace : Namespace { public FrameNamespace(ZalviTro.Services.Frame frame) { } }
    class StackNamespace : Namespace { public StackNamespace(ZalviTro.Services.Frame frame) { } }
    class DotNetUtilsNamespace : Namespace { }
    class ProcessStateNamespace : Namespace { }
    class NoopNamespace : Namespace { }
}
