using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One selectable value of a report field and the text shown for it.
    /// </summary>
    [Serializable]
    public class FieldValueInfo
    {
        public string value { get; set; }

        public string dispaly { get; set; }

        public FieldValueInfo()
        {
        }
    }
}
