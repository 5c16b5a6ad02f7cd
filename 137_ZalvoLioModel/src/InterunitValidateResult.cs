/*
 * Collects duplicate matches found for a new interunit, one list per checked attribute, and
 * reports whether any were found. The constructor starts all fourteen lists empty, callers add
 * matches to them, and ValidatePass reads the lists again each time it is accessed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户重复的返回结果
    /// </summary>
    public class InterunitValidateResult
    {
        /// <summary>
        /// 获取验证是否通过
        /// </summary>
        public bool ValidatePass
        {
            // The check passes only when every one of the fourteen lists is null or empty; a
            // single entry in any list makes it false. Because the setters are public a list may
            // be replaced with null, and null counts as passing.
            get {
                return (NameEauals == null || NameEauals.Count <= 0) &&
                       (NamePyEauals == null || NamePyEauals.Count <= 0) &&
                       (Field1Eauals == null || Field1Eauals.Count<=0)&&
                       (Field2Eauals == null || Field2Eauals.Count<=0)&&
                       (Field3Eauals == null || Field3Eauals.Count<=0)&&
                       (Field4Eauals == null || Field4Eauals.Count<=0)&&
                       (Field5Eauals == null || Field5Eauals.Count<=0)&&
                       (Field6Eauals == null || Field6Eauals.Count<=0)&&
                       (TelephoneEauals == null || TelephoneEauals.Count<=0)&&
                       (MobilePhoneEauals == null || MobilePhoneEauals.Count<=0)&&
                       (FaxEauals == null || FaxEauals.Count<=0)&&
                       (EmailEauals == null || EmailEauals.Count<=0)&&
                       (QQEauals == null || QQEauals.Count<=0)&& 
                       (InterunitMobilePhoneEauals == null || InterunitMobilePhoneEauals.Count<=0);
            }
        }
        /// <summary>
        /// 客户单位名称验证结果
        /// </summary>
        public List<InterunitEqualInfo> NameEauals { get; set; }
        /// <summary>
        /// 客户单位名称拼音验证结果
        /// </summary>
        public List<InterunitEqualInfo> NamePyEauals { get; set; }
        /// <summary>
        /// 单位司法编码验证结果
        /// </summary>
        public List<InterunitEqualInfo> Field1Eauals { get; set; }
        /// <summary>
        /// 单位营业执照号验证结果
        /// </summary>
        public List<InterunitEqualInfo> Field2Eauals { get; set; }
        /// <summary>
        /// 单位组织机构代码证号验证结果
        /// </summary>
        public List<InterunitEqualInfo> Field3Eauals { get; set; }
        /// <summary>
        /// 单位税务登记证验证结果
        /// </summary>
        public List<InterunitEqualInfo> Field4Eauals { get; set; }
        /// <summary>
        /// 单位卫生许可证验证结果
        /// </summary>
        public List<InterunitEqualInfo> Field5Eauals { get; set; }
        /// <summary>
        /// 单位统一社会信用代码验证结果
        /// </summary>
        public List<InterunitEqualInfo> Field6Eauals { get; set; }
        /// <summary>
        /// 单位座机验证结果
        /// </summary>
        public List<InterunitEqualInfo> TelephoneEauals { get; set; }
        /// <summary>
        /// 单位手机验证结果
        /// </summary>
        public List<InterunitEqualInfo> MobilePhoneEauals { get; set; }
        /// <summary>
        /// 单位传真验证结果
        /// </summary>
        public List<InterunitEqualInfo> FaxEauals { get; set; }
        /// <summary>
        /// 单位电子邮箱验证结果
        /// </summary>
        public List<InterunitEqualInfo> EmailEauals { get; set; }
        /// <summary>
        /// 单位QQ验证结果
        /// </summary>
        public List<InterunitEqualInfo> QQEauals { get; set; }
        /// <summary>
        /// 联系人手机的结果
        /// </summary>
        public List<InterunitEqualInfo> InterunitMobilePhoneEauals { get; set; }
        /// <summary>
        /// 初始化
        /// </summary>
        public InterunitValidateResult()
        {
            // Creating every list here lets callers add matches without null checks and makes a
            // fresh result report ValidatePass as true.
            this.NameEauals = new List<InterunitEqualInfo>();
            this.NamePyEauals = new List<InterunitEqualInfo>();
            this.Field1Eauals = new List<InterunitEqualInfo>();
            this.Field2Eauals = new List<InterunitEqualInfo>();
            this.Field3Eauals = new List<InterunitEqualInfo>();
            this.Field4Eauals = new List<InterunitEqualInfo>();
            this.Field5Eauals = new List<InterunitEqualInfo>();
            this.Field6Eauals = new List<InterunitEqualInfo>();
            this.FaxEauals = new List<InterunitEqualInfo>();
            this.TelephoneEauals = new List<InterunitEqualInfo>();
            this.MobilePhoneEauals = new List<InterunitEqualInfo>();
            this.EmailEauals = new List<InterunitEqualInfo>();
            this.QQEauals = new List<InterunitEqualInfo>();
            this.InterunitMobilePhoneEauals = new List<InterunitEqualInfo>();
        }
    }
}
