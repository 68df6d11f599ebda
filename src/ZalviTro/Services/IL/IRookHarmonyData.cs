using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace ZalviTro.Services.IL
{
    /// <summary>
    /// The object a patch is made for. Its instance transpiler is run with the method's locals,
    /// instructions and local types set first.
    /// </summary>
    public interface IRookHarmonyData
    {
        void SetLocalVariables(IList<LocalVariableInfo> rawLocalVariables);
        void SetIlInstructions(List<ILInstruction> ilInstructions);
        void SetLocalVariablesTypes(LocalBuilder[] localTypes);
    }
}
