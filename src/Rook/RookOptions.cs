/*
 * Holds the settings a caller hands to API.Start. Nullable flags and the port stay null to mean
 * unset, which keeps a deliberate false or zero apart from a value never given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rook
{
    /// <summary>
    /// Options for API.Start. Every value left unset here is read by Singleton.start from its
    /// SOLLETO_* environment variable; strings default to empty and collections to empty, not null.
    /// </summary>
    public class RookOptions
    {
        /// <summary>
        /// A plain bool, so unlike the flags below it has no unset state and defaults to false.
        /// </summary>
        public bool throw_errors = false;
        public bool? debug;
        public bool? quiet;
        public bool? debug_instrumentation;
        public bool? disableMonitor;
        public bool? log_to_stderr;
        public bool? log_to_file;
        public string log_file = "";
        public string log_level = "";
        public string host = "";
        public int? port;
        public string token = "";
        public string proxy = "";
        public List<string> tags = new List<string>();
        public Dictionary<string, string> labels = new Dictionary<string, string>();
        public string git_commit = "";
        public string git_origin = "";
        public Dictionary<string, string> git_sources = new Dictionary<string, string>();

        public override string ToString()
        {
            // The token's value is never printed, only "(set)" or "(none)" depending on whether it
            // is empty.
            return "RookOptions: host=" + host + ", port=" + port + ", proxy=" + proxy +
                ", token=" + (token == "" ? "(none)" : "(set)") + ", debug=" + debug + ", quiet=" + quiet +
                ", throw_errors=" + throw_errors + ", log_to_stderr=" + log_to_stderr + ", log_to_file=" + log_to_file +
                ", log_file=" + log_file + ", log_level=" + log_level + ", disableMonitor=" + disableMonitor +
                ", tags=[" + string.Join(",", tags) + "], labels={" + string.Join(",", labels.Select(l => l.Key + ":" + l.Value)) +
                "}, git_commit=" + git_commit + ", git_origin=" + git_origin;
        }
    }
}
