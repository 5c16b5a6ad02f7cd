/*
 * Converts TaskDelegationType values to and from their database text. Trustee is stored as
 * "Other", Delegation as "ToOther", and Self as "Self". Both directions fall back to Self for
 * anything unrecognised, so neither method throws and Self is the default.
 */
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Model
{
    public static class TaskDelegationTypeExt
    {
        /// <summary>
        /// 将枚举类型的值转化为对应的数据库直。
        /// </summary>
        /// <param name="enumitem"></param>
        /// <returns></returns>
        public static string ToDataBaseName(this TaskDelegationType enumitem)
        {
            switch (enumitem)
            {
                case TaskDelegationType.Trustee:
                    return "Other";
                case TaskDelegationType.Delegation:
                    return "ToOther";
                // Self shares the default branch, so any value outside the two named cases is also
                // stored as "Self".
                case TaskDelegationType.Self:
                default:
                    return "Self";
            }
        }


        public static TaskDelegationType FromDataBaseName(string taskDelegationTypeDBValue)
        {
            // Unlike the other maps, this comparison is case-sensitive. For example, "other" does
            // not match and becomes Self.
            switch (taskDelegationTypeDBValue)
            {
                case "Other":
                    return TaskDelegationType.Trustee;
                case "ToOther":
                    return TaskDelegationType.Delegation;
                case "Self":
                default:
                    return TaskDelegationType.Self;

            }
        }
    }
}
