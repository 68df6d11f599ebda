/*
 * Builds an Aug from a JSON rule configuration. id, location and action are required and
 * type-checked, while maxAugTime and conditional are optional. The limit manager comes from
 * LimitProvider, which prefers the global limiter over per-rule settings. A missing or invalid key
 * throws before any Aug is created.
 */
using System;
using System.Collections.Generic;
using ZalviTro.Augs.Actions;
using Action = ZalviTro.Augs.Actions.Action;
using ZalviTro.Augs.Locations;
using ZalviTro.Com;
using static ZalviTro.Exceptions;
using ZalviTro.Processor;
using TinyJson;

namespace ZalviTro.Augs
{
    class AugFactory
    {
        private Output output;

        /// <summary>
        /// One ProcessorFactory is shared by every aug this factory builds.
        /// </summary>
        private ProcessorFactory factory = new ProcessorFactory();

        public AugFactory(Output output)
        {
            this.output = output;
        }

        public Aug GetAug(string configuration)
        {
            return GetAug(TinyJson.JSONParser.FromJson<Dictionary<string, object>>(configuration));
        }

        public Aug GetAug(Dictionary<string, object> configuration)
        {
            string id = tryGetConfigValue<string>("id", configuration);
            var locationMap = tryGetConfigValue<Dictionary<string, object>>("location", configuration);
            Location location = getLocation(locationMap);
            var actionMap = tryGetConfigValue<Dictionary<string, object>>("action", configuration);
            Action action = new ActionRunProcessor(actionMap, factory);
            
            object maxAugTimeObj;
            // If maxAugTime is present but does not parse, TryParse sets maxAugTimeMs to 0, which
            // turns the time limit off rather than keeping the default.
            long maxAugTimeMs = Consts.InstrumentationConfig_MAX_AUG_TIME_MS;
            if (configuration.TryGetValue("maxAugTime", out maxAugTimeObj) && maxAugTimeObj != null)
            {
                long.TryParse(maxAugTimeObj.ToString(), out maxAugTimeMs);
            }

            object conditionalObj;
            Condition condition = null;
            if (configuration.TryGetValue("conditional", out conditionalObj))
            {
                // The cast throws when conditional holds a value that is not a string.
                condition = new Condition((string) conditionalObj);
            }
            
            long maxAugTimeMicroSec = Utils.MillisecondsToMicroseconds(maxAugTimeMs);
            LimitManager limitManager = LimitProvider.Instance.GetLimitManager(configuration);
            return new Aug(id, location, action, output, maxAugTimeMicroSec, condition, limitManager);
        }

        private Location getLocation(Dictionary<string, object> configuration)
        {
            object name;
            if (!configuration.TryGetValue("name", out name))
            {
                throw new RookObjectNameMissing(JSONWriter.ToJson(configuration));
            }

            // Only file_line locations are built; log_handler and any other name throw.
            switch ((string) name)
            {
                case "file_line":
                    return new LocationFileLine(configuration);
                case "log_handler":
                    throw new RookUnsupportedLiveLogger();
                default:
                    throw new RookUnsupportedLocation((string) name);
            }
        }

        /// <summary>
        /// Requires an exact runtime type match. A missing or null entry throws RookAugInvalidKey,
        /// and so does a value of a derived type or a number where a string is expected.
        /// </summary>
        private T tryGetConfigValue<T>(string key, Dictionary<string, object> configuration)
        {
            object value;
            if (!configuration.TryGetValue(key, out value) || value == null || value != null && value.GetType() != typeof(T))
            {
                throw new RookAugInvalidKey(key, JSONWriter.ToJson(configuration));
            }

            return (T)value;
        }
    }
}
