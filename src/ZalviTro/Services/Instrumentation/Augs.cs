/*
 * Keeps the augs applied at each source line in a map from file name and line number to a list of
 * augs, with all access under a lock on that map. Adding an aug to a line already present skips
 * duplicates. Removing by id drops the line once its list is empty. Lookups by id scan every line.
 */
using ZalviTro.Augs;
using ZalviTro.Services.Instrumentation;
using System;
using System.Collections.Generic;

namespace ZalviTro.Services.Instrumentation
{
    class Augs
    {
        private Dictionary<LineInFile, List<ZalviTro.Augs.Aug>> appliedAugs;

        public Augs()
        {
            this.appliedAugs = new Dictionary<LineInFile, List<ZalviTro.Augs.Aug>>();
        }

        public void AddAppliedAug(ZalviTro.Augs.Aug aug, String fileName, UInt32 lineno)
        {
            var newLine = new LineInFile(fileName, lineno);

            // An existing line is found by scanning with ==, not by dictionary lookup. Example:
            // adding A twice at ("Foo.cs", 10) keeps [A], and then adding B gives [A, B].
            lock (this.appliedAugs)
            {
                foreach (var item in this.appliedAugs)
                {
                    if (item.Key == newLine)
                    {
                        if (!item.Value.Contains(aug))
                        {
                            item.Value.Add(aug);
                        }
                        return;
                    }
                }

                this.appliedAugs.Add(newLine, new List<ZalviTro.Augs.Aug>() { aug });
            }
        }

        /// <summary>
        /// Removes the first aug with this id and returns it, or null when none matches. It returns
        /// right after changing the list and map, so neither enumeration continues past the change.
        /// </summary>
        public Aug RemoveAug(String augId)
        {
            lock (this.appliedAugs)
            {
                foreach (var item in this.appliedAugs)
                {
                    foreach (var aug in item.Value)
                    {
                        if (aug.augId.Equals(augId))
                        {
                            item.Value.Remove(aug);
                            if (item.Value.Count == 0)
                            {
                                this.appliedAugs.Remove(item.Key);
                            }
                            return aug;
                        }
                    }
                }
            }

            return null;
        }

        /*
         * Given array of aug IDs, return array of objects.
         * used for aggregation.
         */
        public List<ZalviTro.Augs.Aug> GetAllAugObjects(AugIdsHolder augIds)
        {
            var res = new List<ZalviTro.Augs.Aug>();

            lock (this.appliedAugs)
            {
                foreach (var augId in augIds)
                {
                    foreach (var item in this.appliedAugs)
                    {
                        foreach (var aug in item.Value)
                        {
                            if (aug.augId.Equals(augId))
                            {
                                res.Add(aug);
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// One entry per placement, so an id can repeat.
        /// </summary>
        public List<String> AllAugIds()
        {
            var res = new List<String>();

            lock (this.appliedAugs)
            {
                foreach (var item in this.appliedAugs)
                {
                    foreach (var aug in item.Value)
                    {
                        res.Add(aug.augId);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Two instances are equal when file names match exactly (case-sensitive) and line numbers
        /// are the same. == treats two nulls as equal and a single null as unequal.
        /// </summary>
        internal class LineInFile
        {
            string file_name;
            UInt32 lineno;

            public LineInFile(string file_name, uint lineno)
            {
                this.file_name = file_name;
                this.lineno = lineno;
            }

            public override bool Equals(Object obj)
            {

                return (obj is LineInFile) && ((LineInFile)obj).file_name.Equals(this.file_name) && (((LineInFile)obj).lineno == this.lineno);
            }

            public static bool operator ==(LineInFile obj1, LineInFile obj2)
            {
                if (ReferenceEquals(obj1, obj2))
                {
                    return true;
                }
                if (ReferenceEquals(obj1, null))
                {
                    return false;
                }
                if (ReferenceEquals(obj2, null))
                {
                    return false;
                }

                return (obj1.file_name.Equals(obj2.file_name) && obj1.lineno == obj2.lineno);
            }
            public static bool operator !=(LineInFile obj1, LineInFile obj2)
            {
                return !(obj1 == obj2);
            }
        }
    }
}
