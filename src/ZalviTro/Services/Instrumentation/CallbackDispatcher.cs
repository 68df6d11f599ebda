/*
 * Handles calls from instrumented code at a source line by building a frame from the captured
 * locals and running the augs named by id. A single instance, created once with the shared Augs
 * collection and the service, is read by the static Callback. Captured objects stored under the
 * reserved names are replaced by their fields, closure display-class fields are flattened, and
 * duplicate names get suffixes. On any failure, each aug found gets a rule-disable error and is
 * removed through the service.
 */
using ZalviTro.Augs;
using ZalviTro.Processor;
using static ZalviTro.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZalviTro.Services.Instrumentation
{
    class CallbackDispatcher
    {

        private Augs augs;
        InstrumentationService instrumentationService;

        private static CallbackDispatcher instance;

        /// <summary>
        /// Throws if called again before Close. Only the current value of the ref argument is
        /// stored.
        /// </summary>
        public static void CreateCallbackDispatcher(ref Augs augs, InstrumentationService instrumentationService) { 
            if (instance != null)
            {
                throw new ApplicationException("Cannot create CallbackDispatcher twice");
            }

            instance = new CallbackDispatcher(ref augs, instrumentationService);
        }

        public static void Close()
        {
            // After this, Callback throws on the null instance inside its try; since no augs are
            // found yet, the error is only logged.
            instance = null;
        }

        private CallbackDispatcher(ref Augs augs, InstrumentationService instrumentationService)
        {
            this.augs = augs;
            this.instrumentationService = instrumentationService;
        }

        /// <summary>
        /// Example: with "x" present and type Foo, the value goes under "x_Foo". If that is taken,
        /// "x_Foo_0" through "x_Foo_10" are tried in order. With type null and "x" and "x_0"
        /// present, it is stored as "x_1". If all eleven suffixed names are taken, the value is
        /// dropped.
        /// </summary>
        private static void InsertVariableIntoList(LocalVariableHolder localVariableHolder, String varName, Object varValue, Type type = null)
        {
            // some variables get renamed on normalization
            if (localVariableHolder.ContainsKey(varName)) {
                RookLogger.SafeLog(RookLogger.Verbosity.DEBUG, "Duplicate variable name found: " + varName, null);

                if (type != null)
                {
                    varName = varName + "_" + type.Name;
                    if (!localVariableHolder.ContainsKey(varName))
                    {
                        localVariableHolder.Add(varName, varValue);
                        return;
                    }
                }

                var times = 0;
                var newName = varName + "_" + times;                
                Boolean reachedMax = false;

                while (localVariableHolder.ContainsKey(newName))
                {
                    times++;
                    newName = varName + "_" + times;
                    if (times > 10)
                    {
                        reachedMax = true;
                        break;
                    }
                }

                if (!reachedMax)
                {
                    localVariableHolder.Add(newName, varValue);
                }
            }
            else
            {
                localVariableHolder.Add(varName, varValue);
            }
        }

        /// <summary>
        /// A non-null field whose type name contains "DisplayClass" contributes each of its
        /// instance fields directly, without type suffixes on collision. Any other field is added
        /// under its normalized name.
        /// </summary>
        private static void HandleField(FieldInfo field, object value, LocalVariableHolder localVariableHolder, Type type)
        {
            if (value != null && field.FieldType.Name.Contains("DisplayClass"))
            {
                
                foreach(var innerField in value.GetType().GetFields(BindingFlags.Instance | 
                                                                BindingFlags.Public | 
                                                                BindingFlags.NonPublic))
                {
                    var innerValue = innerField.GetValue(value);
                    var innerName = Utils.NormalizeName(innerField.Name);
                    InsertVariableIntoList(localVariableHolder, innerName, innerValue);
                }
            } else
            {
                var normalizedName = Utils.NormalizeName(field.Name);
                InsertVariableIntoList(localVariableHolder, normalizedName, value, type);
            }
        }

        /*
         * We might receive a DisplayClass or __<>c__ object that we need to flatten
         * Find these locals, remove them from the local list and instead add each field 
         */
        private static LocalVariableHolder normalizeLocals(LocalVariableHolder localVariableHolder)
        {
            // Only the first reserved key is expanded. The break right after it matters, because
            // the holder was changed during enumeration and continuing would throw.
            foreach (var item in localVariableHolder)
            {
                if (item.Key.Equals("solleto_reflected_variables_closure") || 
                    item.Key.Equals("solleto_reflected_variables"))
                {
                    localVariableHolder.Remove(item.Key);
                    Boolean setPublic = true;

                    // Public and non-public fields are read for the object's own type, and only
                    // non-public ones for base types. Base-type fields pass their type so
                    // colliding names get a type suffix.
                    for (var type = item.Value.GetType(); type != null; type = type.BaseType)
                    {
                        BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
                        if (setPublic)
                        {
                            flags = flags | BindingFlags.Public;
                        }

                        foreach (var field in type.GetFields(flags))
                        {
                            HandleField(field, field.GetValue(item.Value), localVariableHolder, setPublic ? null : type);
                        }

                        setPublic = false;
                    }
                    break;
                }
            }

            return localVariableHolder;
        }

        /// <summary>
        /// Augs run in order on one shared frame. An exception from one stops the rest, and then
        /// every aug in the list is sent an error and removed. A negative lineno wraps when cast to
        /// UInt32.
        /// </summary>
        public static void Callback(LocalVariableHolder localVariableHolder, string fileName, string methodName, int lineno, string moduleName, AugIdsHolder augIds)
        {
            var augObjects = default(List<ZalviTro.Augs.Aug>);

            try
            {
                augObjects = instance.augs.GetAllAugObjects(augIds);

                if (augObjects.Count == 0)
                {
                    RookLogger.SafeLog(RookLogger.Verbosity.ERROR, "No augs found for : " + fileName + ":" + lineno, null);
                    return;
                }

                var frame = new Frame(new InternalFrame(methodName, fileName, (UInt32)lineno, moduleName), normalizeLocals(localVariableHolder));               

                foreach (var aug in augObjects)
                {
                    aug.Execute(frame, null);
                }
            }
            catch (Exception ex)
            {
                RookLogger.SafeLog(RookLogger.Verbosity.ERROR, "Critical bug in solleto callback: " + ex, ex);

                // Wrapped so that failures while reporting or removing augs are logged rather than
                // thrown into the instrumented code.
                try { 
                    if (augObjects != null && augObjects.Count > 0)
                    {
                        foreach (var aug in augObjects)
                        {
                            aug.SendError(new RookError(new RookRuleDisable(ex.ToString())));

                            if (instance.instrumentationService != null)
                            {
                                instance.instrumentationService.RemoveAug(aug.augId);
                            }
                        }
                    }
                } catch(Exception ex2)
                {
                    RookLogger.SafeLog(RookLogger.Verbosity.ERROR, "Failed to remove augs: " + ex2, ex2);
                }
            }
        }
    }
}
