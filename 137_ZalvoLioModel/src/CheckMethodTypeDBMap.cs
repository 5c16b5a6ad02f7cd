using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Maps the sign-off order methods to and from their stored text, which is the enum member name
    /// (CheckMethodType.Sequence is stored as "Sequence").
    /// </summary>
    public static class CheckMethodTypeDBMap
    {
        public static string ToDBString(this CheckMethodType t)
        {
            return t.ToString();
        }

        /// <summary>
        /// Case-insensitive parse of the stored name (a stored number is accepted too); null, empty or
        /// unknown text gives null.
        /// </summary>
        public static CheckMethodType? FromDBString2(string dbstr)
        {
            CheckMethodType t;
            if (string.IsNullOrWhiteSpace(dbstr) || !Enum.TryParse(dbstr.Trim(), true, out t) || !Enum.IsDefined(typeof(CheckMethodType), t))
            {
                return null;
            }
            return t;
        }
    }
}
