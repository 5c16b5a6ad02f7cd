using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// A contact imported together with a customer in a batch import.
    /// </summary>
    [Serializable]
    public class InterunitBacthInputLinkManInfo
    {
        public string Name { get; set; }

        public SexType Sex { get; set; }

        public string Job { get; set; }

        public string Mobilephone { get; set; }

        public string OfficePhone { get; set; }

        public string PersonEMail { get; set; }

        public InterunitBacthInputLinkManInfo()
        {
        }
    }
}
