using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;

namespace ZalviTro.Services.IL
{
    /// <summary>
    /// Patching with a data object. Harmony runs only static transpilers and re-runs every
    /// transpiler of a method on each Patch and Unpatch, so Patch registers one static transpiler
    /// that finds the data object, and its instance transpiler, again from the original method.
    /// </summary>
    public static class HarmonyExtensions
    {
        private static readonly Dictionary<MethodBase, KeyValuePair<IRookHarmonyData, MethodInfo>> patches =
            new Dictionary<MethodBase, KeyValuePair<IRookHarmonyData, MethodInfo>>();

        private static readonly HarmonyMethod dispatcher = new HarmonyMethod(typeof(HarmonyExtensions).GetMethod(nameof(Transpile), BindingFlags.NonPublic | BindingFlags.Static));

        public static MethodInfo Patch(this Harmony harmony, IRookHarmonyData data, MethodBase original, HarmonyMethod prefix, HarmonyMethod postfix, HarmonyMethod transpiler)
        {
            lock (patches)
            {
                patches[original] = new KeyValuePair<IRookHarmonyData, MethodInfo>(data, transpiler.method);
            }
            // Once per method: a second entry would run on the output of the first.
            harmony.Unpatch(original, dispatcher.method);
            return harmony.Patch(original, prefix, postfix, dispatcher);
        }

        public static void Unpatch(this Harmony harmony, MethodBase original, HarmonyPatchType type, IRookHarmonyData data, string harmonyID)
        {
            lock (patches)
            {
                patches.Remove(original);
            }
            harmony.Unpatch(original, type, harmonyID);
        }

        private static IEnumerable<CodeInstruction> Transpile(IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            KeyValuePair<IRookHarmonyData, MethodInfo> patch;
            lock (patches)
            {
                if (!patches.TryGetValue(original, out patch))
                {
                    return instructions;
                }
            }
            var body = original.GetMethodBody();
            var data = patch.Key;
            data.SetLocalVariables(body.LocalVariables);
            data.SetIlInstructions(ILInstruction.Read(original));
            data.SetLocalVariablesTypes(body.LocalVariables.Select(l => (LocalBuilder)new OriginalLocal(l)).ToArray());
            return (IEnumerable<CodeInstruction>)patch.Value.Invoke(data, new object[] { instructions });
        }

        /// <summary>
        /// A local of the original body, standing where the transpiler reads a local's type.
        /// </summary>
        private class OriginalLocal : LocalBuilder
        {
            private readonly LocalVariableInfo local;

            public OriginalLocal(LocalVariableInfo local)
            {
                this.local = local;
            }

            public override Type LocalType => local.LocalType;
            public override int LocalIndex => local.LocalIndex;
            public override bool IsPinned => local.IsPinned;

            protected override void SetLocalSymInfoCore(string name)
            {
            }
        }

        extension(AccessTools)
        {
            /// <summary>
            /// The method of the type (not its bases) with this name and metadata token, or null;
            /// lookup errors go to warnings.
            /// </summary>
            public static MethodInfo Method(Type type, string name, long functionToken, List<Exception> warnings)
            {
                try
                {
                    return type.GetMethods(AccessTools.all | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.MetadataToken == functionToken);
                }
                catch (Exception e)
                {
                    warnings.Add(e);
                    return null;
                }
            }
        }
    }
}
