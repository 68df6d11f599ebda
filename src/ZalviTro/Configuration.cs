/*
 * Holds process-wide static settings and applies a key/value configuration map to them.
 * UpdateConfig walks each entry and turns recognised flags on when their value is listed in
 * Consts.TRUE_VALUES. It stores the two global rate-limit parts and re-runs
 * updateGlobalRateLimitConfig after each one, so the limiter is created once both parts are known,
 * or deleted when both are cleared. Unrecognised keys are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviTro.Augs;

namespace ZalviTro
{
    class Configuration
    {
        public static bool Debug = false;
        public static bool Quiet = false;
        public static bool StringCache_UserMessage = false;
        public static bool Protobuf_Version2 = false;
        public static bool Using_Global_Rate_Limiter = false;
        public const int MinRateLimitValueNs = 16000;

        private static string Global_Rate_Limit_Quota_MS = "";
        private static string Global_Rate_Limit_Window_Size_MS = "";

        /// <summary>
        /// Read once, when the class is first used; a non-empty environment value takes priority
        /// over any quota and window supplied through UpdateConfig.
        /// </summary>
        public static string Global_Rate_Limit = Utils.GetEnvironmentVariable("SOLLETO_GLOBAL_RATE_LIMIT");
           
        /// <summary>
        /// The environment variable wins and only triggers limiter creation. Otherwise an existing
        /// limit stays unchanged unless both parts are "", which deletes the limiter. Otherwise,
        /// once both parts are non-empty, they are joined: quota "10" and window "1000" give
        /// "10/1000".
        /// </summary>
        private static void updateGlobalRateLimitConfig()
        {
            if (Utils.GetEnvironmentVariable("SOLLETO_GLOBAL_RATE_LIMIT") != "") {
                RookLogger.Instance().Debug("Global rate limit specs already set to " + Global_Rate_Limit + " by the env SOLLETO_GLOBAL_RATE_LIMIT");
                LimitProvider.Instance.TryToCreateGlobalRateLimiter();
                return;
            }

            if (Global_Rate_Limit != "") {
                if (Global_Rate_Limit_Quota_MS == "" && Global_Rate_Limit_Window_Size_MS == "") {
                    LimitProvider.Instance.DeleteGlobalRateLimiter();
                    RookLogger.Instance().Debug("Deleting Global Rate Limit");
                    Global_Rate_Limit = "";
                }
                return;
            }

            if (Global_Rate_Limit_Quota_MS != "" && Global_Rate_Limit_Window_Size_MS != "")
            {
                Global_Rate_Limit = Global_Rate_Limit_Quota_MS + "/" + Global_Rate_Limit_Window_Size_MS;
                RookLogger.Instance().Debug("Updating Global_Rate_Limit value to: " + Global_Rate_Limit);
                LimitProvider.Instance.TryToCreateGlobalRateLimiter();
            }
        }

        /// <summary>
        /// Entries are handled in enumeration order. The flag cases only ever assign true, so this
        /// method never turns a flag back off. Each rate-limit case runs the update right after
        /// storing its part, so the limit string is built when the second of the two parts arrives.
        /// </summary>
        public static void UpdateConfig(IDictionary<string, string> configurations)
        {
            foreach (KeyValuePair<string, string> entry in configurations)
            {
                switch (entry.Key)
                {
                    case "DOTNET_StringCache_UserMessage":
                        if (entry.Value != null && Consts.TRUE_VALUES.Contains(entry.Value))
                        {
                            StringCache_UserMessage = true;
                        }
                        break;
                    case "DOTNET_PROTOBUF_VERSION_2":
                        // The SOLLETO_Protobuf_Version2 environment variable can turn the flag on
                        // whenever the entry is present, whatever the entry's own value is.
                        if ((entry.Value != null) && Consts.TRUE_VALUES.Contains(Environment.GetEnvironmentVariable("SOLLETO_Protobuf_Version2")))
                        {
                            Protobuf_Version2 = true;
                        }
                        else if ((entry.Value != null) && Consts.TRUE_VALUES.Contains(entry.Value))
                        {
                            Protobuf_Version2 = true;
                        }
                        RookLogger.Instance().Debug("Updating Protobuf_Version2 value to: " + Protobuf_Version2.ToString());
                        break;
                    case "DOTNET_GLOBAL_RATE_LIMIT_QUOTA_MS":
                        Global_Rate_Limit_Quota_MS = entry.Value;
                        updateGlobalRateLimitConfig();
                        break;
                    case "DOTNET_GLOBAL_RATE_LIMIT_WINDOW_SIZE_MS":
                        Global_Rate_Limit_Window_Size_MS = entry.Value;
                        updateGlobalRateLimitConfig();
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
