/*
 * Describes a rule location as a file and line, bundled with optional hash data into a HashInfo: a
 * PDB hash, a line CRC given in hex, and whether that CRC is unique. The constructor validates and
 * converts the configuration, and AddAug forwards the location to the instrumentation service.
 */
using ZalviTro.Augs.Locations;
using static ZalviTro.Exceptions;
using ZalviTro.Processor.Paths;
using ZalviTro.Services;
using static ZalviTro.Services.Instrumentation.HashCheckImpl;
using System;
using System.Collections.Generic;
using System.Globalization;
using TinyJson;

namespace ZalviTro.Augs.Locations
{
    class LocationFileLine : Location
    {
        
        private string module_name;
        public string filename;
        public uint lineno;
        public HashInfo hashInfo;

        public LocationFileLine(string arguments) : this(JSONParser.FromJson<Dictionary<string, object>>(arguments))
        {
        }

        /// <summary>
        /// Requires lineno and either filename or module_name. If both are missing,
        /// RookInvalidObjectConfiguration is thrown naming filename.
        /// </summary>
        public LocationFileLine(Dictionary<string, object> arguments)
        {
            object fileObj;
            // filename wins over module_name; when only module_name is set, filename stays null.
            if (arguments.TryGetValue("filename", out fileObj))
            {
                filename = (string) fileObj;
            }
            else if (arguments.TryGetValue("module_name", out object moduleObj)) 
            {
                module_name = (string) moduleObj;
            }
            else
            {
                throw new RookInvalidObjectConfiguration("filename", JSONWriter.ToJson(arguments));
            }
            
            object lineNoObj;
            if (arguments.TryGetValue("lineno", out lineNoObj))
            {
                // Convert.ToUInt32 throws on negative or non-numeric values, so a bad lineno
                // aborts construction.
                lineno = Convert.ToUInt32(lineNoObj);
            }
            else
            {
                throw new RookInvalidObjectConfiguration("lineno", JSONWriter.ToJson(arguments));
            }

            // These are optional
            arguments.TryGetValue("pdbSha256", out object hashObj);
            // When pdbSha256 is missing, hashObj is null and so fileHash is null.
            string fileHash = (string) hashObj;
            
            uint? lineCrc = null;
            // Parsed as hex digits without a 0x prefix, so "1f" gives 31. A value that is missing
            // or fails to parse leaves lineCrc null.
            if (arguments.TryGetValue("line_crc32_2", out var crcObj) &&
                UInt32.TryParse((string) crcObj, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint lineCrcTmp))
            {
                lineCrc = lineCrcTmp;
            }

            bool lineCrcUnique = false;
            // Accepts a JSON boolean or a string such as true or False; anything else keeps false.
            if (arguments.TryGetValue("line_unique", out var unqObj))
            {
                if (unqObj is bool)
                {
                    lineCrcUnique = (bool) unqObj;
                }
                else if (unqObj is string && Boolean.TryParse(((string) unqObj), out bool p))
                {
                    lineCrcUnique = p;
                }
            }

            hashInfo = new HashInfo
            {
                file_hash = fileHash,
                line_crc = lineCrc,
                line_crc_unique = lineCrcUnique,
                lineno = lineno
            };
        }

        public void AddAug(TriggerServices triggerServices, Aug aug)
        {
            triggerServices.getInstrumentation().AddAug(aug, filename, lineno, hashInfo);
        }

        /// <summary>
        /// Equality uses only filename and lineno, so two module_name locations on the same line
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is LocationFileLine && string.Equals(((LocationFileLine) obj).filename, filename) &&
                   ((LocationFileLine) obj).lineno == lineno;
        }
    }
}
