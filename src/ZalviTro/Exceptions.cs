/*
 * Defines the exception family used across the agent, all deriving from ToolException. Each
 * subclass builds a fixed, formatted message from its constructor arguments. Most also record the
 * same values under named keys in the inherited parameters dictionary. Callers read an exception's
 * kind through getType and its structured details through getParameters. RookRuleRateLimited is a
 * factory that chooses between the per-breakpoint and the global rate-limit exception, based on
 * Configuration.Using_Global_Rate_Limiter. Some subclasses also chain a cause exception through
 * the base constructor.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Collections.Generic;

namespace ZalviTro
{
    public class Exceptions
    {
        /// <summary>
        /// The flag is read on every call, so the returned kind follows the current configuration.
        /// The declared return type is the base class, so a caller that needs the specific kind
        /// must check the runtime type or getType.
        /// </summary>
        public static ToolException RookRuleRateLimited()
        {
            if (Configuration.Using_Global_Rate_Limiter)
            {
                return new RookRuleGlobalRateLimited();
            }

            return new RookRuleAugRateLimited();
        }

        /// <summary>
        /// Base for every exception here. The constructors forward to Exception, and the
        /// two-argument form sets InnerException to the cause.
        /// </summary>
        public class ToolException : Exception
        {
            /// <summary>
            /// Subclass constructors fill this after the base constructor has run. Dictionary.Add
            /// throws on a repeated key, so each constructor must use distinct keys.
            /// </summary>
            protected Dictionary<string, object> parameters = new Dictionary<string, object>();

            public ToolException() : base()
            {
            }

            public ToolException(string message) : base(message)
            {
            }

            public ToolException(string message, Exception cause) : base(message, cause)
            {
            }

            /// <summary>
            /// Returns only the simple runtime type name, for example "RookKeyNotFound" for a
            /// RookKeyNotFound instance, without the enclosing class or namespace.
            /// </summary>
            public string getType()
            {
                return GetType().Name;
            }

            /// <summary>
            /// Returns the dictionary itself, not a copy, so changes made by one caller are seen by
            /// anyone else holding the exception.
            /// </summary>
            public Dictionary<string, object> getParameters()
            {
                return parameters;
            }
        }

        internal class RookAugInvalidKey : ToolException
        {
            /// <summary>
            /// The key and the configuration text appear in both the message and the parameters.
            /// </summary>
            public RookAugInvalidKey(string key, string configuration) : base(
                $"Failed to get key {key} from configuration {configuration}")
            {
                parameters.Add("key", key);
                parameters.Add("configuration", configuration);
            }
        }

        internal class RookMethodNotFound : ToolException
        {
            /// <summary>
            /// namespace_type is dereferenced while the message is built, so it must not be null.
            /// RookInvalidObjectForAccess, by contrast, accepts a null type.
            /// </summary>
            public RookMethodNotFound(Type namespace_type, string method) : base(
                $"Namespace method {method} not found in namespace {namespace_type.FullName}")
            {
                parameters.Add("namespace", namespace_type.FullName);
                parameters.Add("method", method);
            }
        }

        internal class RookAttributeNotFound : ToolException
        {
            public RookAttributeNotFound(string attribute) : base($"Failed to get attribute {attribute}")
            {
                parameters.Add("attribute", attribute);
            }
        }

        internal class RookWriteAttributeNotSupported : ToolException
        {
            /// <summary>
            /// The attribute name goes only into parameters; the message names just the namespace.
            /// </summary>
            public RookWriteAttributeNotSupported(Type namespace_type, string attribute) : base(
                $"Namespace {namespace_type.FullName} does not support write")
            {
                parameters.Add("namespace", namespace_type.FullName);
                parameters.Add("attribute", attribute);
            }
        }

        internal class RookKeyNotFound : ToolException
        {
            /// <summary>
            /// The key is stored as the object itself, not as its text. In the message, a null key
            /// renders as empty text.
            /// </summary>
            public RookKeyNotFound(Object key) : base($"Failed to get key {key}")
            {
                parameters.Add("key", key);
            }
        }

        internal class RookObjectIsNull : ToolException
        {
            /// <summary>
            /// Same shape as RookKeyNotFound, but the message says the container being read was
            /// null.
            /// </summary>
            public RookObjectIsNull(Object key) : base($"Failed to read key {key} from null")
            {
                parameters.Add("key", key);
            }
        }

        internal class RookObjectNameMissing : ToolException
        {
            public RookObjectNameMissing(string configuration) : base($"Failed to find object name {configuration}")
            {
                parameters.Add("configuration", configuration);
            }
        }

        internal class RookUnsupportedLocation : ToolException
        {
            /// <summary>
            /// The unsupported location name is stored under "location", not under the argument's
            /// own name.
            /// </summary>
            public RookUnsupportedLocation(string name) : base($"Unsupported aug location was specified: {name}")
            {
                parameters.Add("location", name);
            }
        }

        internal class RookUnsupportedLiveLogger : ToolException
        {
            public RookUnsupportedLiveLogger()
                : base("Live Logger is not supported. Try using Solleto Live Debugger instead.")
            {
            }
        }

        internal class RookInstrumentationUnavailable : ToolException
        {
            public RookInstrumentationUnavailable() : base("Instrumentation is unavailable")
            {
            }
        }

        internal class RookInvalidObjectConfiguration : ToolException
        {
            public RookInvalidObjectConfiguration(string object_name, string object_config) : base(
                $"Invalid object '{object_name}' configuration: {object_config}")
            {
                parameters.Add("object_name", object_name);
                parameters.Add("object_config", object_config);
            }
        }

        internal class RookInvalidMethodArguments : ToolException
        {
            public RookInvalidMethodArguments(string method, string arguments) : base(
                $"Bad method arguments: method: {method}, args {arguments}")
            {
                parameters.Add("method", method);
                parameters.Add("arguments", arguments);
            }
        }

        internal class RookInvalidObjectForAccess : ToolException
        {
            public RookInvalidObjectForAccess(Type object_type, string access) : base(
                $"Namespace does not support access {access}")
            {
                // The null check lets a caller report an access failure on a missing object; the
                // "object" entry then holds null instead of a type name.
                if (null != object_type)
                {
                    parameters.Add("object", object_type.ToString());
                }
                else
                {
                    parameters.Add("object", null);
                }

                parameters.Add("access", access);
            }
        }

        internal class RookInvalidKeyType : ToolException
        {
            /// <summary>
            /// The message omits both values, so the offending key and the expected type name are
            /// available only through getParameters.
            /// </summary>
            public RookInvalidKeyType(Object key, string expected) : base($"Invalid key type")
            {
                parameters.Add("key", key);
                parameters.Add("expected", expected);
            }
        }

        internal class RookOperationReadOnly : ToolException
        {
            /// <summary>
            /// Type.ToString gives the full type name, which is used in both the message and the
            /// "operation" entry, so operation must not be null.
            /// </summary>
            public RookOperationReadOnly(Type operation) : base($"Operation '{operation.ToString()}' does not support write")
            {
                parameters.Add("operation", operation.ToString());
            }
        }

        internal class RookMissingToken : ToolException
        {
            public RookMissingToken() : base("No Solleto token was supplied. Make sure to pass the Solleto Token when starting the rook")
            {
            }
        }

        internal class RookInvalidOptions : ToolException
        {
            /// <summary>
            /// Carries only the caller's message and records no parameters.
            /// </summary>
            public RookInvalidOptions(string message)
                : base(message)
            {
            }
        }

        internal class RookInvalidLabel : ToolException
        {
            /// <summary>
            /// The message gives the rule, and the rejected label is kept only in parameters.
            /// </summary>
            public RookInvalidLabel(string label) : base("Invalid label: must not start with the '$' character")
            {
                parameters.Add("label", label);
            }
        }

        internal class RookUnSupportedEnvironment : ToolException
        {
            public RookUnSupportedEnvironment(string distributionName, string dotNetVersion)
                : base($"Rook is not supported in this environment: DotNet version {dotNetVersion}, distribution {distributionName}")
            {
                parameters.Add("dotNetVersion", dotNetVersion);
                parameters.Add("distribution", distributionName);
            }
        }

        internal class RookUnsupportedPlatform : ToolException
        {
            /// <summary>
            /// Reads os.Platform and arch from the details for the message, but stores the whole
            /// SystemDetails object under "systemInfo".
            /// </summary>
            public RookUnsupportedPlatform(Utils.SystemDetails sysInfo)
                : base($"Solleto is not supported on {sysInfo.os.Platform}:{sysInfo.arch}")
            {
                parameters.Add("systemInfo", sysInfo);
            }
        }

        internal class RookInvalidToken : ToolException
        {
            /// <summary>
            /// Only a prefix of the token is shown. A token longer than six characters is cut to
            /// its first six, so "abcdefghij" appears as "abcdef...". A shorter token is shown
            /// whole, and a null one as empty text. No parameters are recorded.
            /// </summary>
            public RookInvalidToken(string token) : base(
                $"The Solleto token supplied ({(token != null && token.Length > 6 ? token.Substring(0, 6) : token)}...) is not valid; please check the token and try again")
            {
            }
        }

        internal class RookWebSocketError : ToolException
        {
            /// <summary>
            /// The status code appears only in the message.
            /// </summary>
            public RookWebSocketError(int httpStatus) : base(
                $"Received HTTP status {httpStatus} from the controller, please make sure WebSocket is enabled on the load balancer.")
            {
            }
        }

        internal class LoggerAlreadyInitializedException : ToolException
        {
            public LoggerAlreadyInitializedException() : base("Logger can not be initialize more than once")
            {
            }
        }

        internal class LoggerNotInitializedException : ToolException
        {
            public LoggerNotInitializedException() : base("Logger was not initialized")
            {
            }
        }

        internal class RookWinapiError : ToolException
        {
            /// <summary>
            /// The description is optional and defaults to "". Only the numeric error is stored in
            /// parameters.
            /// </summary>
            public RookWinapiError(int errorValue, string str = "") : base(
                $"WinApi call failed with the error {errorValue} ; Description: {str}")
            {
                parameters.Add("error", errorValue);
            }
        }

        internal class RookBadFunctionException : ToolException
        {
            public RookBadFunctionException(string str) : base($"Failed to find function metadata: {str}")
            {
            }
        }

        internal class RookInvalidPositionException : ToolException
        {
            public RookInvalidPositionException(string str) : base(str)
            {
            }
        }

        /// <summary>
        /// Returned by RookRuleRateLimited when the global limiter flag is off.
        /// </summary>
        internal class RookRuleAugRateLimited : ToolException
        {
            public RookRuleAugRateLimited() : base("Breakpoint was disabled due to rate-limiting. For more information: https://docs.example/docs/breakpoints-tasks.html#rate-limiting")
            {
            }
        }

        /// <summary>
        /// Returned by RookRuleRateLimited when Configuration.Using_Global_Rate_Limiter is set.
        /// </summary>
        internal class RookRuleGlobalRateLimited : ToolException
        {
            public RookRuleGlobalRateLimited() : base("Breakpoint was disabled due to global rate-limiting. For more information: https://docs.example/docs/breakpoints-tasks.html#rate-limiting")
            {
            }
        }

        internal class RookInvalidRateLimitConfiguration : ToolException
        {
            /// <summary>
            /// The expected form matches the "quota/window" string that Configuration assembles.
            /// The doubled backslash in the literal produces a single backslash in the message.
            /// </summary>
            public RookInvalidRateLimitConfiguration(string config) : base(
                "Got an invalid value for the rate limit. (got " + config +
                ") expected XX/YY or XX\\YY, where XX < YY")
            {
                parameters.Add("config", config);
            }
        }

        internal class RookRuleMaxExecutionTimeReached : ToolException
        {
            public RookRuleMaxExecutionTimeReached() : base(
                "Breakpoint was disabled because it has reached its maximum execution time")
            {
            }
        }

        internal class RookMessageSizeExceeded : ToolException
        {
            /// <summary>
            /// Both sizes are kept as integers in parameters, for example 2000000 and 1048576.
            /// </summary>
            public RookMessageSizeExceeded(int messageSize, int maxMessageSize) : base(
                $"Message size of {messageSize} exceeds max size limit of {maxMessageSize}. Change the depth of collection or change the default by setting SOLLETO_MAX_MESSAGE_SIZE as environment variable or system property"
            )
            {
                parameters.Add("messageSize", messageSize);
                parameters.Add("maxMessageSize", maxMessageSize);
            }
        }

        internal class SolleToputQueueFull : ToolException
        {
            /// <summary>
            /// Carries no parameters; the message alone describes the full queue.
            /// </summary>
            public SolleToputQueueFull() : base(
                "Breakpoint triggered but output queue is full. Data collection will be disabled until the queue has emptied.")
            {
            }
        }

        internal class RookHashMismatchException : ToolException
        {
            /// <summary>
            /// All three values are strings, and each is stored under its own key as well as shown
            /// in the message.
            /// </summary>
            public RookHashMismatchException(string filepath, string expected, string calculated) : base(
                $"File hashes do not match! path: {filepath}, expected: {expected}, calculated: {calculated}")
            {
                parameters.Add("filepath", filepath);
                parameters.Add("expected", expected);
                parameters.Add("calculated", calculated);
            }
        }

        internal class RookCrcMismatchException : ToolException
        {
            /// <summary>
            /// The message shows both checksums in uppercase hexadecimal, so 255 appears as "FF",
            /// while parameters keep the raw long values.
            /// </summary>
            public RookCrcMismatchException(string filepath, long expected, long calculated) : base(
                $"Line CRC32s do not match! path: {filepath}, expected: {expected.ToString("X")}, calculated: {calculated.ToString("X")}"
            )
            {
                parameters.Add("filepath", filepath);
                parameters.Add("expected", expected);
                parameters.Add("calculated", calculated);
            }
        }

        internal class RookLineMoved : ToolException
        {
            /// <summary>
            /// The path is stored under the lowercase key "filepath", the same key the hash and CRC
            /// exceptions use.
            /// </summary>
            public RookLineMoved(string filePath, int oldLineNo, int newLineNo) : base(
                $"Line has moved! path: {filePath}, original line no: {oldLineNo}, new line no: {newLineNo}"
            )
            {
                parameters.Add("filepath", filePath);
                parameters.Add("old_line_no", oldLineNo);
                parameters.Add("new_line_no", newLineNo);
            }
        }

        internal class RookHashCalculationException : ToolException
        {
            /// <summary>
            /// The cause is flattened to text in both the message and the parameters, and is not
            /// set as InnerException, unlike in RookMethodFailed.
            /// </summary>
            public RookHashCalculationException(Exception e) : base($"Failed to calculate file hash: {e.ToString()}")
            {
                parameters.Add("exception", e.ToString());
            }
        }

        internal class RookFullDebugHashException : ToolException
        {
            public RookFullDebugHashException() : base(
                "Failed to set breakpoint when using full debug type, please consider changing to portable debug type")
            {
            }
        }

        internal class RookSourceFileNotFound : ToolException
        {
            /// <summary>
            /// The requested name is kept under "file_name" for structured reporting.
            /// </summary>
            public RookSourceFileNotFound(string file_name) : base($"Failed to find file {file_name}")
            {
                parameters.Add("file_name", file_name);
            }
        }

        internal class RookMethodFailed : ToolException
        {
            /// <summary>
            /// exc is attached only as InnerException; parameters keep the method and argument
            /// strings.
            /// </summary>
            public RookMethodFailed(string method, string arguments, Exception exc) : base(
                $"Namespace method '{method}' failed with args {arguments}", exc)
            {
                parameters.Add("method", method);
                parameters.Add("arguments", arguments);
            }
        }

        internal class RookDotNetCoreAssemblyIsNotSupportedException : ToolException
        {
            public RookDotNetCoreAssemblyIsNotSupportedException() : base("DotNet Core Assembly are not supported")
            {
            }
        }

        internal class RookInvalidArithmeticPath : ToolException
        {
            /// <summary>
            /// The inner exception is chained as the cause, appended to the message, and also
            /// stored as an object under "innerException".
            /// </summary>
            public RookInvalidArithmeticPath(string configuration, Exception innerException) : base(
                $"Invalid arithmetic path configuration. configuration: {configuration}, innerException: {innerException}",
                innerException)
            {
                parameters.Add("configuration", configuration);
                parameters.Add("innerException", innerException);
            }
        }

        internal class RookNonPrimitiveObjectType : ToolException
        {
            /// <summary>
            /// The path is shown in the message and stored under "path".
            /// </summary>
            public RookNonPrimitiveObjectType(string path) : base(
                $"Object '{path}' must be of primitive type, such as: string, int, long etc")
            {
                parameters.Add("path", path);
            }
        }


        internal class RookExceptionEvaluationFailed : ToolException
        {
            public RookExceptionEvaluationFailed(string exp) : base($"Failed to evaluate expression: {exp}")
            {
                parameters.Add("expression", exp);
            }
        }

        internal class RookNotInfinity : ToolException
        {
            /// <summary>
            /// Only the message carries the value; no parameters are recorded.
            /// </summary>
            public RookNotInfinity(Object o) : base($"{o} is not infinity")
            {
            }
        }

        internal class RookExceptionEvaluationNotSupported : ToolException
        {
            /// <summary>
            /// The three parts are joined with single spaces for the "expression" entry: "a", "+"
            /// and "b" give "a + b".
            /// </summary>
            public RookExceptionEvaluationNotSupported(string left, string opt, string right) : base(
                $"The '{opt}' operation on {left} and {right} is not supported")
            {
                parameters.Add("expression", left + " " + opt + " " + right);
            }
        }

        internal class RookDebuggerAttachedException : ToolException
        {
            public RookDebuggerAttachedException() : base(
                "Another debugger is present - Solleto advises to run the application without a debugger due to unexpected behavior")
            {
            }
        }

        internal class RookSourceFilePathSuggestion : ToolException
        {
            /// <summary>
            /// The message shows only the suggested path, while parameters record both the
            /// requested and the matching path.
            /// </summary>
            public RookSourceFilePathSuggestion(string wanted_path, string matching_path) : base(
                $"Solleto found alternative file path: {matching_path}")
            {
                parameters.Add("wanted_path", wanted_path);
                parameters.Add("matching_path", matching_path);
            }
        }

        internal class RookLocalFunctionDetected : ToolException
        {
            public RookLocalFunctionDetected() : base("Local function detected - collecting only inner variables")
            {
            }
        }

        internal class RookCouldNotCollectOutParameter : ToolException
        {
            public RookCouldNotCollectOutParameter() : base("Skip collection of out parameters")
            {
            }
        }

        internal class RookCouldNotCollectRefParameter : ToolException
        {
            public RookCouldNotCollectRefParameter() : base("Skip collection of ref parameters")
            {
            }
        }

        internal class RookFailedToPatchFunctionWithReturnValueByRef : ToolException
        {
            public RookFailedToPatchFunctionWithReturnValueByRef() : base(
                "Patching functions with return value by ref is only supported in .NET Core")
            {
            }
        }

        internal class RookUnsupportedTypeOfFunction : ToolException
        {
            /// <summary>
            /// Works like RookInvalidArithmeticPath: the cause is chained, its text is appended to
            /// the message, and the object is stored in parameters.
            /// </summary>
            public RookUnsupportedTypeOfFunction(string errorString, Exception innerException) : base(
                $"{errorString}, innerException: {innerException}", innerException)
            {
                parameters.Add("errorString", errorString);
                parameters.Add("innerException", innerException);
            }
        }

        internal class RookRuleDisable : ToolException
        {
            /// <summary>
            /// cause is a string here, not an exception, so no InnerException is set.
            /// </summary>
            public RookRuleDisable(string cause) : base("Rule disabled to due error : " + cause)
            {
                parameters.Add("cause", cause);
            }
        }

        internal class RookFunctionWithStructAsRetValNotSupported : ToolException
        {
            public RookFunctionWithStructAsRetValNotSupported() : base(
                "Breakpoint can not be set on function that return large structs")
            {
            }
        }

        internal class RookInvalidCasting : ToolException
        {
            /// <summary>
            /// Passes the cause message and exception straight to the base constructor and records
            /// no parameters.
            /// </summary>
            public RookInvalidCasting(string cause, Exception e) : base(cause, e)
            {
            }
        }
    }
}
