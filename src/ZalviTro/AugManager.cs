/*
 * Keeps the installed augs in step with a map of aug configs. New ids are built by the factory and
 * installed through the trigger services, and ids no longer configured are removed. Parse failures
 * are logged and reported as an Error rule status instead of being thrown.
 */
using System;
using System.Collections.Generic;
using ZalviTro.Augs;

namespace ZalviTro
{
    class AugManager
    {
        private TriggerServices triggerServices;
        private ZalviTro.Com.Output output;
        private AugFactory factory;
        /// <summary>
        /// Ids this manager has installed; repeated InitializeAugs calls act only on the
        /// difference.
        /// </summary>
        private HashSet<string> augIds = new HashSet<string>();
        
        public AugManager(TriggerServices triggerServices, ZalviTro.Com.Output output)
        {
            this.triggerServices = triggerServices;
            this.output = output;
            this.factory = new AugFactory(output);
        }

        public void InitializeAugs(Dictionary<string, Dictionary<string, object>> augConfigs) 
        {
            // Each id still configured is struck off this copy, so what remains is stale. E.g.
            // installed {a,b}, config {b,c}: c is added, a is removed.
            HashSet<string> extraAugs = new HashSet<string>(augIds);
            foreach (KeyValuePair<string, Dictionary<string, object>> pair in augConfigs)
            {
                string augId = pair.Key;

                if (extraAugs.Contains(augId))
                {
                    extraAugs.Remove(augId);
                } else {
                    AddAug(pair.Value);
                }
            }

            foreach (string augId in extraAugs)
            {
                RemoveAug(augId);
            }
        }

        public void AddAug(Dictionary<string, object> config)
        {
            Aug aug;
            try
            {
                aug = factory.GetAug(config);
            }
            catch (Exception e)
            {
                string message = "Failed to parse aug";
                RookLogger.Instance().Error(message, e);

                object ruleId;
                // Status can be reported only when the raw config carries an id.
                if (config.TryGetValue("id", out ruleId))
                {
                    output.SendRuleStatus((string) ruleId, "Error", new Processor.RookError(e, message));
                }

                return;
            }

            // Duplicate ids are skipped, so an aug is never installed twice.
            if (augIds.Contains(aug.augId))
            {
                RookLogger.Instance().Debug("Aug already exists - " + aug.augId);
                return;
            }

            RookLogger.Instance().Debug("Adding aug - " + aug.augId);
            aug.AddAug(triggerServices);
            // Recorded only after AddAug returns, so an install that throws leaves no id behind.
            augIds.Add(aug.augId);
        }

        public void RemoveAug(string augId)
        {
            RookLogger.Instance().Debug("Removing aug - " + augId);
            triggerServices.RemoveAug(augId);
            augIds.Remove(augId);
        }
    }
}
