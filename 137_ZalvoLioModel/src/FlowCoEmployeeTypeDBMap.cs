/*
 * Converts FlowCoEmployeeType values to and from stored text, with two parsing forms that differ
 * only in how unknown text is handled.
 */
using System;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.Model
{
    public static class FlowCoEmployeeTypeDBMap
    {
        /// <summary>
        /// Sign is stored as "Receiver" and Check as "Signatary". Any other member falls back to
        /// its enum name, which the parsers below reject unless it matches one of their four
        /// strings.
        /// </summary>
        public static string ToDBString(this FlowCoEmployeeType t)
        {
			switch (t)
			{
			case FlowCoEmployeeType.Principal:
				return "Principal";
            case FlowCoEmployeeType.Sign:
				return "Receiver";
            case FlowCoEmployeeType.Check:
				return "Signatary";
            case FlowCoEmployeeType.CC:
				return "CC";
			default:
				return t.ToString();
			}
        }
        public static FlowCoEmployeeType FromDBString(string s)
        {
			switch (s.ToLower())
			{
			case "principal":
				return FlowCoEmployeeType.Principal;
			case "receiver":
				return FlowCoEmployeeType.Sign;
			case "signatary":
				return FlowCoEmployeeType.Check;
			case "cc":
				return FlowCoEmployeeType.CC;
			default:
				// Unknown text throws a BusinessException here, while FromDBString2 returns null
				// for the same input.
				throw new BusinessException(CrmCommon.ENUMITEM_NOTFOUND, null, -1);
			}
        }

        public static FlowCoEmployeeType? FromDBString2(string s)
        {
			switch (s.ToLower())
			{
			case "principal":
				return FlowCoEmployeeType.Principal;
			case "receiver":
				return FlowCoEmployeeType.Sign;
			case "signatary":
				return FlowCoEmployeeType.Check;
			case "cc":
				return FlowCoEmployeeType.CC;
			default:
				return null;
			}
        }
    }
}
