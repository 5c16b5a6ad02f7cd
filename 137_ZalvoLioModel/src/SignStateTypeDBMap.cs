/*
 * Extension methods convert the sign state enum to and from its stored strings. FromDBString
 * throws on an unknown string, while FromDBString2 returns null for the same input.
 */
using System;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Model
{
    public static class SignStateTypeDBMap
    {
        /// <summary>
        /// SignPass is stored as "Signed". Any other unlisted member is written as its enum name,
        /// which neither reader accepts unless it matches one of the three strings with case
        /// ignored.
        /// </summary>
        public static string ToDBString(this SignStateType t)
        { 
            switch (t)
            {
                case SignStateType.SignBefore:
                    return "Before sign";
                case SignStateType.Signing:
                    return "Signing";
                case SignStateType.SignPass:
                    return "Signed";
                default: return t.ToString();
            }
        }

        public static SignStateType FromDBString(string s)
        {
            // The comparison uses the lowercased input, so "SIGNED" gives SignPass. A null string
            // throws from ToLower before the switch runs.
            switch (s.ToLower())
            {
                case "before sign":
                    return SignStateType.SignBefore;
                case "signing":
                    return SignStateType.Signing;
                case "signed":
                    return SignStateType.SignPass;
                default:
                    throw new BusinessException(CrmCommon.ENUMITEM_NOTFOUND);
            }
        }

        public static SignStateType? FromDBString2(string s)
        {
            switch (s.ToLower())
            {
                case "before sign":
                    return SignStateType.SignBefore;
                case "signing":
                    return SignStateType.Signing;
                case "signed":
                    return SignStateType.SignPass;
                default:
                    return null;
            }
        }
    }
}
