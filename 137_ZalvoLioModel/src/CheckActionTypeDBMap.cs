/*
 * Converts CheckActionType values to and from their stored text forms.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.Exception;
    using static ZalvoLio.Common.Resources.UILang;
    using System;

    public static class CheckActionTypeDBMap
    {
        /// <summary>
        /// Any value other than Agree, Refuse and Cancel, such as Checking, is written as "Null".
        /// </summary>
        public static string ToDBString(this CheckActionType t)
        {
			switch (t)
			{
			case CheckActionType.Agree:
				return "Yes";
			case CheckActionType.Refuse:
				return "No";
			case CheckActionType.Cancel:
				return "Cancel";
			default:
				return "Null";
			}
        }
        /// <summary>
        /// Matching ignores case; unrecognized text, including "Null", returns Checking, so
        /// Checking survives a round trip.
        /// </summary>
        public static CheckActionType FromDBString(string s)
        {
			switch (s.ToLower())
			{
			case "yes":
				return CheckActionType.Agree;
			case "no":
				return CheckActionType.Refuse;
			case "cancel":
				return CheckActionType.Cancel;
			default:
				return CheckActionType.Checking;
			}
        }
    }
}
