/*
 * Converts CheckStateType values to and from the text labels kept in the database. ToDBString
 * gives each of the five known states a fixed label. FromDBString and FromDBString2 read those
 * labels back without regard to case. They differ only on unknown text: the first throws a
 * BusinessException and the second returns null.
 */
using System;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    public static class CheckStateTypeDBMap
    {
        public static string ToDBString(this CheckStateType t)
        {
            switch (t)
            {
                case CheckStateType.CheckBefore:
                    return "Before sign";
                case CheckStateType.Checking:
                    return "Signing";
                case CheckStateType.CheckPass:
                    return "Signed";
                case CheckStateType.CheckFailure:
                    return "Veto";
                case CheckStateType.CheckFailureHistrory:
                    return "Veto History";
                default:
                    // Any other state is written as its enum name. FromDBString throws for such a
                    // name, and FromDBString2 returns null for it, unless its lowercase form
                    // matches one of the labels below.
                    return t.ToString();
            }
        }


        public static CheckStateType FromDBString(string s)
        {
            // The text is lowercased first, so "SIGNED", "Signed" and "signed" all give CheckPass.
            // A null string throws here, before any case is tested.
            switch (s.ToLower())
            {
                case "before sign":
                    return CheckStateType.CheckBefore;
                case "signing":
                    return CheckStateType.Checking;
                case "signed":
                    return CheckStateType.CheckPass;
                case "veto":
                    return CheckStateType.CheckFailure;
                case "veto history":
                    return CheckStateType.CheckFailureHistrory;
                default:
                    // Unknown text has no fallback state, so callers that need to accept arbitrary
                    // database text should use FromDBString2.
                    throw new Common.Exception.BusinessException(Common.Resources.UILang.CrmCommon.ENUMITEM_NOTFOUND);
            }

        }

        /// <summary>
        /// Uses the same table as FromDBString but returns null for unknown text, so callers can
        /// test for a missing state without catching an exception.
        /// </summary>
        public static CheckStateType? FromDBString2(string s)
        {
            switch (s.ToLower())
            {
                case "before sign":
                    return CheckStateType.CheckBefore;
                case "signing":
                    return CheckStateType.Checking;
                case "signed":
                    return CheckStateType.CheckPass;
                case "veto":
                    return CheckStateType.CheckFailure;
                case "veto history":
                    return CheckStateType.CheckFailureHistrory;
                default:
                    return null;
            }

        }
    }
}
