/*
 * Installs and removes breakpoints ("augs") in compiled methods by rewriting their IL through
 * Harmony transpilers. AddAug resolves the assemblies and the method behind a source file and
 * line. It then either merges the aug's IL offsets into the existing BreakpointContext for that
 * method (unpatch, merge, repatch) or patches the method with a new context. At each marked
 * offset, TransformILCode injects calls that fill a LocalVariableHolder with locals, arguments and
 * fields, build an AugIdsHolder of aug ids, and hand both to CallbackDispatcher.Callback.
 * RemoveAug strips an aug id from every context and repatches methods whose offset set shrank.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;
using ZalviTro.Augs;
using ZalviTro.Processor;
using ZalviTro.Services.IL;
using static ZalviTro.Utils;
using static ZalviTro.Exceptions;
using HarmonyLib;

namespace ZalviTro.Services.Instrumentation
{
	/// <summary>
	/// Name-to-value map filled by injected IL: Create pushes one instance, and each AddLocal call
	/// takes it from the stack and returns it, so the same holder is passed along from call to
	/// call.
	/// </summary>
	internal class LocalVariableHolder : Dictionary<string, object>
	{
		public static LocalVariableHolder Create()
		{
			return new LocalVariableHolder();
		}
		
		public static LocalVariableHolder AddLocal(LocalVariableHolder localVariableHolder, string localName,
			object localValue)
		{
			// The first value stored for a name is kept; a later entry with the same name is
			// ignored rather than making Dictionary.Add throw.
			if (!localVariableHolder.ContainsKey(localName))
				localVariableHolder.Add(localName, localValue);
			return localVariableHolder;
		}
	}

	/// <summary>
	/// List of aug ids built by injected IL in the same way as LocalVariableHolder; AddId returns
	/// the list it was given so calls can be chained on the stack, and duplicate ids are kept.
	/// </summary>
	internal class AugIdsHolder : List<string>
	{
		public static AugIdsHolder Create()
		{
			return new AugIdsHolder();
		}
		
		public static AugIdsHolder AddId(AugIdsHolder augIdsHolder, string id)
		{
			augIdsHolder.Add(id);
			return augIdsHolder;
		}

	}
	
	internal class InstrumentationService
	{
		/// <summary>
		/// One context per patched method; AddAugInternal searches it by methodInfo to merge augs,
		/// and RemoveAug drops a context once its offset map is empty.
		/// </summary>
		private List<BreakpointContext> allBreakpointContexts;
		private Augs augs;
		/// <summary>
		/// Resolved once in the constructor and wrapped in a new HarmonyMethod for every Patch
		/// call; each call is given the BreakpointContext whose state the transform reads.
		/// </summary>
		private MethodInfo transpiler;
		private Harmony harmonyHandler;
		
		
		private readonly SystemDetails sysInfo;
        
		/// <summary>
		/// Shuts down the callback dispatcher first, then tears down the AssemblyWrapper singleton
		/// that the constructor initialised.
		/// </summary>
		public void Close()
		{
			CallbackDispatcher.Close();
			AssemblyWrapper.Destruct();
		}

		public InstrumentationService()
		{
			allBreakpointContexts = new List<BreakpointContext>();
			FileLog.LogWriter = RookLogger.Instance();
			harmonyHandler = new Harmony("solleto");
			transpiler = AccessTools.Method(
				typeof(BreakpointContext),
				nameof(BreakpointContext.TransformILCode));
			augs = new Augs();
			// augs must exist before this call, because the dispatcher receives it by reference
			// together with this service.
			CallbackDispatcher.CreateCallbackDispatcher(ref augs, this);
			AssemblyWrapper.Init();
			sysInfo = new SystemDetails();
		}


		/// <summary>
		/// Windows variants and Unix pass. MacOSX passes only when the arch string, compared
		/// case-insensitively, is X86 or X64. Any other platform or Mac arch throws
		/// RookUnsupportedPlatform.
		/// </summary>
		private void assertSupportedPlatform()
		{
			switch (sysInfo.os.Platform)
			{
				case PlatformID.Win32S:
				case PlatformID.Win32Windows:
				case PlatformID.Win32NT:
				case PlatformID.WinCE:
				case PlatformID.Unix:
					return;
				case PlatformID.MacOSX:
					if (sysInfo.arch.ToUpper() == "X86" || sysInfo.arch.ToUpper() == "X64")
						return;
					break;
			}

			throw new RookUnsupportedPlatform(sysInfo);
		}

		/// <summary>
		/// Marks the aug pending and warns when a managed debugger is attached. It then tries to
		/// install the aug at once and registers a retry under the aug's id. The retry repeats the
		/// install and reports whether the aug ended up active. RemoveAug cancels that registration
		/// by id.
		/// </summary>
		public void AddAug(Aug aug, string filename, uint lineno, HashCheckImpl.HashInfo? hashInfo = null)
		{
			aug.SetPending();
			if (Debugger.IsAttached)
				aug.SendWarning(new RookError(new RookDebuggerAttachedException()));

			AddAugInternal(aug, filename, lineno, hashInfo);


			AssemblyWrapper.Instance().RegisterForNotification(filename, aug.augId,
				() =>
				{
					AddAugInternal(aug, filename, lineno, hashInfo);
					return aug.IsActive();
				}
				, hashInfo,aug);
		}

		public void AddAugInternal(Aug aug, string filename, uint lineno, HashCheckImpl.HashInfo? hashInfo)
		{
			// Runs before any lookup or patching, so an unsupported platform throws without
			// changing any patch state.
			assertSupportedPlatform();
			var assembliesToPatch = AssemblyWrapper.Instance().GetAssembliesFromFileName(filename, aug, hashInfo);
			if (assembliesToPatch.Count == 0)
			{
				RookLogger.Instance().Info("No assemblies match the filename: " + filename + " On aug id: " + aug.augId);
				return;
			}

			RookLogger.Instance().Info("Found " + assembliesToPatch.Count + " assemblies that match the filename: " +
			                           filename + " On aug id: " + aug.augId);

			// Hash-check failures do not stop the loop; only the last one is kept and reported
			// after every assembly has been tried.
			ToolException lastException = null;

			foreach (var assemblyDetails in assembliesToPatch)
			{
				// With hash validation on, the line may be remapped per assembly; a result of -1
				// means this assembly has no matching line and is skipped without an error.
				int updatedLine = (int)lineno;
				if (HashCheckImpl.ShouldValidateHash(hashInfo))
				{
					try
					{
						updatedLine = HashCheckImpl.GetUpdatedLineNumber(aug, assemblyDetails.assemblyToPdb,
							assemblyDetails.fullFileName, lineno, hashInfo.Value);
						if (updatedLine == -1)
						{
							continue;
						}
					}
					catch (ToolException e)
					{
						lastException = e;
						continue;
					}
				}

				MethodWrapper.MethodContext context;
				try
				{
					// A bad position is sent to the aug as is; any other failure is logged and
					// reported as "Unsupported function". In both cases only this assembly is
					// skipped.
					context = MethodWrapper.GetMethodInfo(filename, (uint)updatedLine, assemblyDetails.assemblyToPdb, aug.augId, aug);
				}
				catch (RookInvalidPositionException e)
				{
					aug.SendError(new RookError(e));
					continue;
				}
				catch (Exception e)
				{
					var errMessage = "Failed to get method - " + e + "\n" + e.StackTrace;
					RookLogger.Instance().Error(errMessage);
					aug.SendError(new RookError(new RookInvalidPositionException("Unsupported function")));
					continue;
				}


				AssemblyWrapper.Instance().CheckIfAssemblyIsOptimized(assemblyDetails.assemblyToPdb.assembly);
				
				
				BreakpointContext currentBreakpointContext = null;
				bool breakpointContextAlreadyExists = false;
				bool repatchFailed = false;
				// Linear search by methodInfo. Contexts are added only when no existing one
				// matched, so each method has at most one.
				foreach (var breakpointContext in allBreakpointContexts)
				{
					if (breakpointContext.context.methodInfo == context.methodInfo)
					{
						// The map is copied and emptied before Unpatch, then restored. While it is
						// empty, TransformILCode returns instructions unchanged, so any transpiler
						// pass run during Unpatch injects nothing.
						var tempIlOffsetToAugRelatedIlInfo =
							new Dictionary<int, AugRelatedIlInfo>(breakpointContext.context.IlOffsetToAugRelatedIlInfo);
						breakpointContext.context.IlOffsetToAugRelatedIlInfo.Clear();
						harmonyHandler.Unpatch(context.methodInfo, HarmonyPatchType.Transpiler,
							breakpointContext, "solleto");
						
						breakpointContext.context.IlOffsetToAugRelatedIlInfo = tempIlOffsetToAugRelatedIlInfo;

						// Merge example: the context has offset 12 holding [A], and aug B targets
						// offsets 12 and 30. Offset 12 becomes [A, B], and offset 30 is added with
						// B's info.
						foreach (var newAugRelatedIlInfo in context.IlOffsetToAugRelatedIlInfo)
						{
							if (!breakpointContext.context.IlOffsetToAugRelatedIlInfo.ContainsKey(
								newAugRelatedIlInfo.Key))
							{
								breakpointContext.context.IlOffsetToAugRelatedIlInfo.Add(newAugRelatedIlInfo.Key,
									newAugRelatedIlInfo.Value);
							}
							else
							{
								// The indexer returns a copy of the struct, but augsIdInIlOffset
								// is a shared List reference, so Add changes the stored entry.
								if(!breakpointContext.context.IlOffsetToAugRelatedIlInfo[newAugRelatedIlInfo.Key].augsIdInIlOffset.Contains(aug.augId))
								{
									breakpointContext.context.IlOffsetToAugRelatedIlInfo[newAugRelatedIlInfo.Key].
										augsIdInIlOffset.Add(aug.augId);
								}
							}
						}
						try
						{
							harmonyHandler.Patch(breakpointContext, context.methodInfo, null, null,
								new HarmonyMethod(transpiler));
						}
						catch (Exception e)
						{
							// Only these two exception types are rolled back and reported to the
							// aug. Any other exception is rethrown with the merged offsets still
							// in the map.
							if (e is RookUnsupportedTypeOfFunction ||
							    e is RookFunctionWithStructAsRetValNotSupported)
							{
								aug.SendError(new RookError((ToolException)e));
								// The method is patched again with the earlier augs' offsets
								// alone, and this assembly is skipped.
								foreach (var newAugRelatedIlInfo in context.IlOffsetToAugRelatedIlInfo)
								{
									var mergedInfo = breakpointContext.context.IlOffsetToAugRelatedIlInfo[newAugRelatedIlInfo.Key];
									mergedInfo.augsIdInIlOffset.Remove(aug.augId);
									if (mergedInfo.augsIdInIlOffset.Count == 0)
										breakpointContext.context.IlOffsetToAugRelatedIlInfo.Remove(newAugRelatedIlInfo.Key);
								}
								harmonyHandler.Patch(breakpointContext, context.methodInfo, null, null,
									new HarmonyMethod(transpiler));
								// Stops both the search and this assembly's handling; the aug is
								// not recorded for this method.
								repatchFailed = true;
								break;
							}
							throw;
						}

						currentBreakpointContext = breakpointContext;
						breakpointContextAlreadyExists = true;
						break;
					}
				}

				if (repatchFailed)
				{
					continue;
				}

				// For a new context, a HarmonyException is reported as an unsupported function.
				// The two Rook exception types are reported as they are, and anything else is
				// rethrown after flushing the Harmony file log. A failed context is never added to
				// allBreakpointContexts.
				if (breakpointContextAlreadyExists == false)
				{
					currentBreakpointContext = new BreakpointContext(context);
					try
					{
						harmonyHandler.Patch(currentBreakpointContext, context.methodInfo, null, null,
							new HarmonyMethod(transpiler));
						
					}
					catch (HarmonyException e)
					{
						aug.SendError(new RookError(new RookUnsupportedTypeOfFunction("patch exception",e)));
						continue;
					}
					catch (Exception e)
					{
						FileLog.FlushBuffer();
						if (e is RookUnsupportedTypeOfFunction || e is RookFunctionWithStructAsRetValNotSupported)
						{
							aug.SendError(new RookError((ToolException)e));
							continue;
						}
						throw;
					}
				}
				
				// Applied becomes true only when TransformILCode injected at least one callback.
				// If no decoded offset matched, the aug is neither recorded nor activated for this
				// assembly. AddAppliedAug and SetActive run once for each assembly that succeeds.
				if (currentBreakpointContext.Applied == true)
				{
					currentBreakpointContext.AddAug(aug.augId);
					if(breakpointContextAlreadyExists == false)
						allBreakpointContexts.Add(currentBreakpointContext);
					augs.AddAppliedAug(aug,filename, (uint)updatedLine);
					aug.SetActive();
				}
				
			}

			// Reported even when the aug was activated in some other assembly.
			if (lastException != null)
			{
				aug.SendError(new RookError(lastException));
				RookLogger.Instance().Error(lastException.Message);
			}
		}

		public void ClearAugs()
		{
			foreach (var augId in augs.AllAugIds())
			{
				RemoveAug(augId);
			}
		}

		/// <summary>
		/// Cancels the retry registration first, then walks a copy of the context list, because
		/// contexts may be removed from the list during the loop.
		/// </summary>
		public void RemoveAug(string augId)
		{
			AssemblyWrapper.Instance().RemoveNotificationByAugId(augId);
			var breakpointContextsCopy = new List<BreakpointContext>(allBreakpointContexts);
			
			foreach (var breakpointContext in breakpointContextsCopy)
			{
				bool needToReapplyBPContext = false;
				
				if (breakpointContext.augsIds.Contains(augId))
				{
					// The offset map is iterated through a copy because emptied offsets are
					// removed from the live map inside the loop.
					var IlOffsetToAugRelatedIlInfoCopy =
						new Dictionary<int, AugRelatedIlInfo>(breakpointContext.context.IlOffsetToAugRelatedIlInfo);

					foreach (var augRelatedIlInfoKvp in IlOffsetToAugRelatedIlInfoCopy)
					{
						if (augRelatedIlInfoKvp.Value.augsIdInIlOffset.Contains(augId))
						{
							breakpointContext.context.IlOffsetToAugRelatedIlInfo[augRelatedIlInfoKvp.Key].
								augsIdInIlOffset.Remove(augId);
							breakpointContext.RemoveAug(augId);
							if (breakpointContext.context.IlOffsetToAugRelatedIlInfo[augRelatedIlInfoKvp.Key].
									augsIdInIlOffset.Count == 0)
							{
								// A repatch is needed only when some offset lost its last aug. An
								// offset still shared with other augs keeps its injected call
								// until the next repatch of the method.
								needToReapplyBPContext = true;
								breakpointContext.context.IlOffsetToAugRelatedIlInfo.Remove(augRelatedIlInfoKvp.Key);
								
								if (breakpointContext.context.IlOffsetToAugRelatedIlInfo.Count == 0)
								{
									// A context whose map is now empty is dropped from the list
									// but still repatched below. With an empty map, the transform
									// returns the original instructions.
									allBreakpointContexts.Remove(breakpointContext);
								}
							}
						}
					}

					if (needToReapplyBPContext)
					{
						harmonyHandler.Unpatch(breakpointContext.context.methodInfo, HarmonyPatchType.Transpiler,
							breakpointContext, "solleto");
						harmonyHandler.Patch(breakpointContext, breakpointContext.context.methodInfo, null, null,
							new HarmonyMethod(transpiler));
					}

					// Done for each context that held the id; the null check covers the case where
					// the aug is not found in augs.
					var aug = augs.RemoveAug(augId);
					if (aug != null)
						aug.SetRemoved();
				}
			}
		}


		
		/// <summary>
		/// Per-method patch state handed to Harmony. The Set methods store IL details into context,
		/// and TransformILCode reads them. Applied records whether the last transform injected
		/// anything, and augsIds lists the augs attached after a successful patch.
		/// </summary>
		internal class BreakpointContext : IRookHarmonyData
		{
			public MethodWrapper.MethodContext context;
			public bool Applied;

			public List<string> augsIds;
			
			public BreakpointContext(MethodWrapper.MethodContext context)
			{
				this.context = context;
				this.Applied = false;
				this.augsIds = new List<string>();
			}

			public void AddAug(string augId)
			{
				augsIds.Add(augId);
			}

			public void RemoveAug(string augId)
			{
				augsIds.Remove(augId);
			}


			public void SetLocalVariables(IList<LocalVariableInfo> rawLocalVariables)
			{
				context.rawLocalVariables = rawLocalVariables;
			}

			public void SetIlInstructions(List<ILInstruction> ilInstructions)
			{
				context.ilInstructions = ilInstructions;
			}

			public void SetLocalVariablesTypes(LocalBuilder[] localTypes)
			{
				context.localTypes = localTypes;
			}

			/// <summary>
			/// Walks Harmony's instructions in step with context.ilInstructions by index j, so both
			/// must list the same instructions in the same order. When the j-th decoded offset is
			/// in the map, a callback sequence is inserted before that instruction. The pushes
			/// match Callback's parameters in order: holder, filename, method name, line, module,
			/// aug-id list.
			/// </summary>
			public List<CodeInstruction> TransformILCode(IEnumerable<CodeInstruction> instructions)
			{
				if (this.context.IlOffsetToAugRelatedIlInfo.Count == 0)
				{
					return new List<CodeInstruction>(instructions);
				}
				var newInstructions = new List<CodeInstruction>();
				int j = 0;
				foreach (var i in instructions)
				{
					if (context.IlOffsetToAugRelatedIlInfo.ContainsKey(this.context.ilInstructions[j].offset))
					{
						var augRelatedIlInfo = context.IlOffsetToAugRelatedIlInfo[context.ilInstructions[j].offset];
						// Keys are local indices and values are names; sorting fixes the emit
						// order. For example, {3:"b", 1:"a"} emits a (index 1) and then b (index
						// 3).
						List<long> sortedLocalVariables = new List<long>(augRelatedIlInfo.localVariables.Keys);
						sortedLocalVariables.Sort();
						var callbackFunc = AccessTools.Method(typeof(CallbackDispatcher), "Callback", 
							new Type[] {typeof(LocalVariableHolder), typeof(string), typeof(string), typeof(int), typeof(string), typeof(AugIdsHolder)}); 
						var createLocalFunc = AccessTools.Method(typeof(LocalVariableHolder), "Create");
						var AddLocalFunc = AccessTools.Method(typeof(LocalVariableHolder), "AddLocal",
							new Type[] {typeof(LocalVariableHolder), typeof(string), typeof(Object)});
						var createAugIdsList = AccessTools.Method(typeof(AugIdsHolder), "Create");
						var addAugIdToList = AccessTools.Method(typeof(AugIdsHolder), "AddId",
							new Type[] {typeof(AugIdsHolder), typeof(string)});
						var startCodeInstruction = new CodeInstruction(OpCodes.Call, createLocalFunc);

						// Labels move to the first injected instruction so branches that targeted
						// the original instruction also run the callback; otherwise those jumps
						// would bypass it.
						if (i.labels.Count > 0)
						{
							startCodeInstruction.labels = new List<Label>();
							foreach (var label in i.labels)
							{
								startCodeInstruction.labels.Add(label);
							}

							i.labels.Clear();
						}
						newInstructions.Add(startCodeInstruction);
						
						for (int k = 0; k < augRelatedIlInfo.localVariables.Count; k++)
						{
							newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, Utils.NormalizeName(augRelatedIlInfo.localVariables[sortedLocalVariables[k]])));
							newInstructions.Add(new CodeInstruction(OpCodes.Ldloc, (int)sortedLocalVariables[k]));
							// The value is boxed to the local's declared type; for a
							// reference-type token, box leaves the reference as it is.
							newInstructions.Add(new CodeInstruction(OpCodes.Box, this.context.localTypes[sortedLocalVariables[k]].LocalType));
							newInstructions.Add(new CodeInstruction(OpCodes.Call, AddLocalFunc));
						}
						
						// Each argument is stored by name and index. The argument named
						// "solleto_reflected_variables" is instead expanded into fields of its
						// type, each read through ldarg 0.
						foreach (var arg in this.context.functionArguments)
						{
							if (!arg.Name.Equals("solleto_reflected_variables"))
							{
								newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, Utils.NormalizeName(arg.Name)));
								newInstructions.Add(new CodeInstruction(OpCodes.Ldarg, arg.Index));
								newInstructions.Add(new CodeInstruction(OpCodes.Box, arg.Type));
								newInstructions.Add(new CodeInstruction(OpCodes.Call, AddLocalFunc));
							}
							else
							{
								foreach (var fieldInfo in arg.Type.GetFields(BindingFlags.Public | BindingFlags.Instance))
								{
									// Public fields whose names contain an underscore are skipped,
									// except the one matching both ">4" and "_this", which is
									// stored under the fixed name "solleto_reflected_variables".
									bool isItTheThisVariable = fieldInfo.Name.Contains(">4") && fieldInfo.Name.Contains("_this");
									if (fieldInfo.Name.Contains("_") && !isItTheThisVariable)
										continue;
									
									// Pointer fields cannot be boxed to object, so a fixed error
									// string is stored under the field's name instead.
									if (fieldInfo.FieldType.IsPointer)
									{
										newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, Utils.NormalizeName(fieldInfo.Name)));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, "Solleto error: Failed to collect this variable"));
										newInstructions.Add(new CodeInstruction(OpCodes.Call, AddLocalFunc));
										
									}
									else if (fieldInfo.FieldType.IsValueType)
									{
										newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, Utils.NormalizeName(fieldInfo.Name)));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldarg, 0));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldfld, fieldInfo));
										newInstructions.Add(new CodeInstruction(OpCodes.Box, fieldInfo.FieldType));
										newInstructions.Add(new CodeInstruction(OpCodes.Call, AddLocalFunc));
									}
									else if(isItTheThisVariable)
									{
										newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, "solleto_reflected_variables"));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldarg, 0));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldfld, fieldInfo));
										newInstructions.Add(new CodeInstruction(OpCodes.Call, AddLocalFunc));
									}
									else
									{
										newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, Utils.NormalizeName(fieldInfo.Name)));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldarg, 0));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldfld, fieldInfo));
										newInstructions.Add(new CodeInstruction(OpCodes.Call, AddLocalFunc));
									}
									
								}

								// Non-public instance fields are included only when their names
								// contain ">5_", and they get the same pointer, value and
								// reference handling.
								foreach (var fieldInfo in
									arg.Type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
								{
									if (!fieldInfo.Name.Contains(">5_"))
										continue;

									if (fieldInfo.FieldType.IsPointer)
									{
										newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, Utils.NormalizeName(fieldInfo.Name)));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, "Solleto error: Failed to collect this variable"));
										newInstructions.Add(new CodeInstruction(OpCodes.Call, AddLocalFunc));
									}
									else if (fieldInfo.FieldType.IsValueType)
									{
										newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, Utils.NormalizeName(fieldInfo.Name)));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldarg, 0));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldfld, fieldInfo));
										newInstructions.Add(new CodeInstruction(OpCodes.Box, fieldInfo.FieldType));
										newInstructions.Add(new CodeInstruction(OpCodes.Call, AddLocalFunc));
									}
									else
									{
										newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, Utils.NormalizeName(fieldInfo.Name)));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldarg, 0));
										newInstructions.Add(new CodeInstruction(OpCodes.Ldfld, fieldInfo));
										newInstructions.Add(new CodeInstruction(OpCodes.Call, AddLocalFunc));
									}
								}
							}
							
							
						}
						
						// filename, lineno and module come from the offset entry, while the method
						// name is shared by the whole context.
						newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, augRelatedIlInfo.filename));
						newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, this.context.methodName));
						newInstructions.Add(new CodeInstruction(OpCodes.Ldc_I4, (int)augRelatedIlInfo.lineno));
						newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, augRelatedIlInfo.module));
						newInstructions.Add(new CodeInstruction(OpCodes.Call, createAugIdsList));
						
						// Aug ids are baked into the IL as string constants. A changed
						// augsIdInIlOffset takes effect only after the method is patched again.
						foreach (var augId in augRelatedIlInfo.augsIdInIlOffset)
						{
							newInstructions.Add(new CodeInstruction(OpCodes.Ldstr, augId));
							newInstructions.Add(new CodeInstruction(OpCodes.Call, addAugIdToList));
						}
						
						newInstructions.Add(new CodeInstruction(OpCodes.Call, callbackFunc));
						this.Applied = true;
					}
					// j advances for every original instruction, matched or not. The original
					// instruction is appended after any injected code, so it runs right after the
					// callback.
					j++;
					newInstructions.Add(i);
				}
				return newInstructions;
			}
		}

		/// <summary>
		/// Value type, so reading it from a dictionary gives a copy. Its localVariables and
		/// augsIdInIlOffset are references shared by every copy, and localVariables maps local
		/// index to name.
		/// </summary>
		public struct AugRelatedIlInfo
		{
			public string filename;
			public uint lineno;
			public string module;
			public Dictionary<long, string> localVariables;
			public List<string> augsIdInIlOffset;
			public int ilOffset;
		}
	}
}
