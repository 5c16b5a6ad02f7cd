using System;
using System.Collections.Generic;

namespace ZalvoLio.Model.Mobile
{
    /// <summary>
    /// A fee subject as offered to the phone when a fee claim is added: its id and name, and the
    /// approval and sign-off defaults and people of its type template, so that the phone can fill
    /// them in when the subject is picked.
    /// </summary>
    [Serializable]
    public class FeeTypeMobileInfo
    {
        public string TypeID { get; set; }

        public string TypeName { get; set; }

        public CheckMethodType CheckType { get; set; }

        public SignMethodType SignType { get; set; }

        /// <summary>
        /// Checkers of the template as (TypeID, Name); null when the template has none.
        /// </summary>
        public List<KeyValuePair<string, string>> CheckerList { get; set; }

        /// <summary>
        /// Signers of the template as (TypeID, Name); null when the template has none.
        /// </summary>
        public List<KeyValuePair<string, string>> SingerList { get; set; }
    }
}
