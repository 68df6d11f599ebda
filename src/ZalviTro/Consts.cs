/*
 * Shared constants for timeouts, size and count limits, the default endpoint and log settings, and
 * the accepted spellings of a true value.
 */
using System;
using System.Collections.Generic;

namespace ZalviTro
{
    class Consts
    {
        public static readonly TimeSpan AgentCom_MAX_SLEEP = TimeSpan.FromSeconds(60);
        public static readonly TimeSpan AgentCom_RESET_BACKOFF_TIMEOUT = TimeSpan.FromSeconds(60);
        public static readonly TimeSpan AgentCom_CONNECTION_TIMEOUT = TimeSpan.FromSeconds(10);
        /// <summary>
        /// 1048576 is 1024 * 1024.
        /// </summary>
        public const int MAX_MESSAGE_SIZE = 1048576;
        public const int MAX_QUEUE_LENGTH = 1000;
        /// <summary>
        /// Evaluates to 15,728,640, which is fifteen times MAX_MESSAGE_SIZE.
        /// </summary>
        public const int MAX_QUEUE_SIZE = 15 * 1024 * 1024;
        public static readonly TimeSpan AgentComConfiguration_BACK_OFF = TimeSpan.FromSeconds(2);
        public static readonly TimeSpan AgentComConfiguration_PING_INTERVAL = TimeSpan.FromSeconds(10);
        public const int OutputWsConfiguration_MAX_STATUS_UPDATES = 200;
        public const int OutputWsConfiguration_BUCKET_REFRESH_RATE = 5;
        public const int OutputWsConfiguration_MAX_AUG_MESSAGES = 1000;
        public const int OutputWsConfiguration_MAX_LOG_ITEMS = 200;
        public const string ControllerAddress_HOST = "wss://control.example";
        public const int ControllerAddress_PORT = 443;
        /// <summary>
        /// These static, non-readonly fields start empty and can be assigned at runtime. A const
        /// value, by contrast, is copied into calling code at compile time.
        /// </summary>
        public static string VersionConfiguration_VERSION = "";
        public static string VersionConfiguration_COMMIT = "";
        public static string GitConfiguration_COMMIT = "";
        public static string GitConfiguration_ORIGIN = "";
        public static Dictionary<string, string> GitConfiguration_SOURCES = new Dictionary<string, string>();
        public const string LoggingConfiguration_DEFAULT_FILE_NAME = "solleto/dotnet-rook.log";
        public const int LoggingConfiguration_LOG_CACHE_SIZE = 3000;
        public static int InstrumentationConfig_MAX_AUG_TIME_MS = 400;
        public static int RateLimiter_MODIFIER = 5;

        /// <summary>
        /// Matched by exact, case-sensitive Contains in Configuration.UpdateConfig, so "true",
        /// "TRUE" and "1" count as true while "tRUE", "on" and null do not. The array is public and
        /// mutable, so writing to it changes what counts as true everywhere.
        /// </summary>
        public static string[] TRUE_VALUES = new string[] { "y", "Y", "yes", "Yes", "YES", "true", "True", "TRUE", "1" };
    }
}
