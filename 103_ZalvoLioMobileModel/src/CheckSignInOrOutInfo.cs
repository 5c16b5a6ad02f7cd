/*
 * Carries sign-in and sign-out state in two parallel sets of properties, the unsuffixed ones and
 * those ending in 1. Each set has two show flags, two titles, two done flags and a start and an
 * end time. The class derives from EntityBase rather than AnnexBase. Every bool here is tagged
 * DataType.String in its Field mapping. The time properties are strings tagged DateTime with isKey
 * and isUpdate both false.
 */
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// A fresh instance has every flag false and every title and time null until the caller sets
    /// them. The bool and title tags pass only a name and type, so they keep the default IsUpdate
    /// true, while the four time tags pass false and leave IsUpdate false.
    /// </summary>
    public class CheckSignInOrOutInfo : EntityBase
    {
        /// <summary>
        /// 判断是否显示签到
        /// </summary>
        [DataMember()]
        [Field("ShowSignInCheckBox", DataType.String)]
        public bool ShowSignInCheckBox { get; set; }

        /// <summary>
        /// 判断是否显示签退
        /// </summary>
        [DataMember()]
        [Field("ShowSignOutCheckBox", DataType.String)]
        public bool ShowSignOutCheckBox { get; set; }

        /// <summary>
        /// 判断是否显示签到
        /// </summary>
        [DataMember()]
        [Field("ShowSignInCheckBox1", DataType.String)]
        public bool ShowSignInCheckBox1 { get; set; }

        /// <summary>
        /// 判断是否显示签退
        /// </summary>
        [DataMember()]
        [Field("ShowSignOutCheckBox1", DataType.String)]
        public bool ShowSignOutCheckBox1 { get; set; }

        /// <summary>
        /// 签到title
        /// </summary>
        [DataMember()]
        [Field("SignInTitle", DataType.String)]
        public string SignInTitle { get; set; }

        /// <summary>
        /// 签退title
        /// </summary>
        [DataMember()]
        [Field("SignOutTitle", DataType.String)]
        public string SignOutTitle { get; set; }

        /// <summary>
        /// 签到title
        /// </summary>
        [DataMember()]
        [Field("SignInTitle1", DataType.String)]
        public string SignInTitle1 { get; set; }

        /// <summary>
        /// 签退title
        /// </summary>
        [DataMember()]
        [Field("SignOutTitle1", DataType.String)]
        public string SignOutTitle1 { get; set; }

        /// <summary>
        /// 是否签到
        /// </summary>
        [DataMember()]
        [Field("SignIn", DataType.String)]
        public bool SignIn { get; set; }

        /// <summary>
        /// 是否签退
        /// </summary>
        [DataMember()]
        [Field("SignOut", DataType.String)]
        public bool SignOut { get; set; }

        /// <summary>
        /// 签到开始时间
        /// </summary>
        [DataMember()]
        [Field("SignStartTime", DataType.DateTime, false, false)]
        public string SignStartTime { get; set; }

        /// <summary>
        /// 签退开始时间
        /// </summary>
        [DataMember()]
        [Field("SignEndTime", DataType.DateTime, false, false)]
        public string SignEndTime { get; set; }

        /// <summary>
        /// 是否签到
        /// </summary>
        [DataMember()]
        [Field("SignIn1", DataType.String)]
        public bool SignIn1 { get; set; }

        /// <summary>
        /// 是否签退
        /// </summary>
        [DataMember()]
        [Field("SignOut1", DataType.String)]
        public bool SignOut1 { get; set; }

        /// <summary>
        /// 签到开始时间
        /// </summary>
        [DataMember()]
        [Field("SignStartTime1", DataType.DateTime, false, false)]
        public string SignStartTime1 { get; set; }

        /// <summary>
        /// 签退开始时间
        /// </summary>
        [DataMember()]
        [Field("SignEndTime1", DataType.DateTime, false, false)]
        public string SignEndTime1 { get; set; }
    }
}
