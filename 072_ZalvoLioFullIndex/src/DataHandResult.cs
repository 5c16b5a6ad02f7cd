/*
 * Holds one indexing task's outcome: success flag, error text, task id and callback.
 */
using System;

namespace ZalvoLio.FullIndex
{
    public class DataHandResult
    {
        public bool isOk { get; set; }
        public string ErrMsg { get; set; }
        public int TaskID { get; set; }
        public Action callBack { get; set; }
    }
}
