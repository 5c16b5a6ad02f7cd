/*
 * Converts SignActionType values to and from their database text. Signed is stored as "Yes",
 * Cancel as "Cancel", and every other value as "Null". Reading ignores case and treats any text
 * other than "yes" or "cancel" as NotSigned.
 */
using System;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    public static class SignActionTypeDBMap
    {
        public static string ToDBString(this SignActionType t)
        {
            switch (t)
            {
                case SignActionType.Signed:
                    return "Yes";
                case SignActionType.Cancel:
                    return "Cancel";
                default:
                    // NotSigned and any other value are written as "Null". FromDBString reads that
                    // back as NotSigned, so these three values round-trip.
                    return "Null";
            }
        }

        public static SignActionType FromDBString(string s)
        {
            switch (s.ToLower())
            {
                case "yes":
                    return SignActionType.Signed;
                case "cancel":
                    return SignActionType.Cancel;
                default:
                    // Unknown text, including "null", falls back to NotSigned rather than
                    // throwing. A null string still throws at ToLower.
                    return SignActionType.NotSigned;
            }
        }
    }
}
