using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Maps the ways of signing to and from their stored text, which is the enum member name
    /// (SignMethodType.AfterSigned is stored as "AfterSigned").
    /// </summary>
    public static class SignMethodTypeDBMap
    {
        public static string ToDBString(this SignMethodType t)
        {
            return t.ToString();
        }

        /// <summary>
        /// Case-insensitive parse of the stored name (a stored number is accepted too); null, empty or
        /// unknown text gives null.
        /// </summary>
        public static SignMethodType? FromDBString2(string dbstr)
        {
            SignMethodType t;
            if (string.IsNullOrWhiteSpace(dbstr) || !Enum.TryParse(dbstr.Trim(), true, out t) || !Enum.IsDefined(typeof(SignMethodType), t))
            {
                return null;
            }
            return t;
        }
    }
}
