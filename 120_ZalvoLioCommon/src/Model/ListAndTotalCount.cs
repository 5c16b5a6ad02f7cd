/*
 * Pairs a list of items with a total count kept apart from List.Count; new instances hold an empty
 * list and zero.
 */
using System.Collections.Generic;

namespace ZalvoLio.Common.Model
{
    public class ListAndTotalCount<T>
    {
        public long TotalCount { get; set; }
        public List<T> List { get; set; }

        public ListAndTotalCount()
        {
            TotalCount = 0;
            List = new List<T>();
        }
    }
}
