// Stand-in for the maker's S-52 presentation library (Library), which can't be had: the lookup
// table that the library's caller hands in, and its matching of a feature to an entry.
using System;
using System.Collections.Generic;
using Collector;

namespace Library
{
    public enum ShowStyle
    {
        PAPER_CHART,
        SIMPLIFIED,
        LINES,
        SYMBOLIZED_BOUNDARIES,
        PLAIN_BOUNDARIES
    }

    /// <summary>
    /// One lookup table entry: object code, table, attribute conditions and what they give.
    /// </summary>
    public class FeatureItem
    {
        public int code;
        public ShowStyle style;
        public FeatureAttribute[] attributes;
        public DisplayMode displayMode;
        public int priority;
    }

    public class LookupTable
    {
        public List<FeatureItem> Items = new List<FeatureItem>();

        /// <summary>
        /// Index of the entry of this code and table whose every condition holds in attr (same
        /// code, and same value unless the condition's value is empty). The entry with most
        /// conditions wins, the first of equals; -1 where none holds.
        /// </summary>
        public int GetLookupTableItemIndex(int code, FeatureAttribute[] attr, ShowStyle style)
        {
            int best = -1, bestCount = -1;
            for (int i = 0; i < Items.Count; i++)
            {
                FeatureItem item = Items[i];
                FeatureAttribute[] conditions = item.attributes ?? new FeatureAttribute[0];
                if (item.code != code || item.style != style || conditions.Length <= bestCount)
                {
                    continue;
                }
                bool holds = true;
                foreach (FeatureAttribute c in conditions)
                {
                    holds &= attr != null && Array.Exists(attr, a => a.Code == c.Code
                        && (string.IsNullOrEmpty(c.Value) || a.Value == c.Value));
                }
                if (holds)
                {
                    best = i;
                    bestCount = conditions.Length;
                }
            }
            return best;
        }

        public object GetLookupTableItem(int index)
        {
            return index < 0 ? null : Items[index];
        }
    }
}
