using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Maps the public group types to their stored text, which is the enum member name
    /// (CommonPersonalGroupType.Email is stored as "Email").
    /// </summary>
    public static class CommonPersonalGroupTypeDBMap
    {
        public static string ToDBString(this CommonPersonalGroupType t)
        {
            return t.ToString();
        }
    }
}
