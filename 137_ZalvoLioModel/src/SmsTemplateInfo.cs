/*
 * An SMS template built from one row: the local text, name, owning employee and object type, plus
 * the provider's template ID, submitted text and marketing flag. TenentTempState is never read by
 * the constructor, so it stays null until the caller sets it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（SmsTemplateInfo）
    /// </summary>
    [Serializable]
    public class SmsTemplateInfo
    {
        public SmsTemplateInfo()
        {
        }

        /// <summary>
        /// A null row leaves every property null.
        /// </summary>
        public SmsTemplateInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // CRM_MobileMsgTemp names the template's text and name TempContent and TempName.
                this.Content = reader.ReadString("TempContent");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.ID = reader.ReadInt("ID");
                this.Name = reader.ReadString("TempName");
                SmsTemplateCoObject coObject;
                // This Enum.TryParse is case-sensitive; null or unmatched text leaves
                // TemplateCoObject null, while numeric text such as "7" parses even when no member
                // has that value.
                if (Enum.TryParse(reader.ReadString("TempCoObject"), out coObject))
                {
                    this.TemplateCoObject = coObject;
                }
                // The provider fields keep the reader's nullable results, so missing values stay
                // null rather than 0 or false.
                this.TenentTempId = reader.ReadInt("TenentTempId");
                this.TenentTempContent = reader.ReadString("TenentTempContent");
                this.IsTenentMarketSms = reader.ReadBool("IsTenentMarketSms");
            }
        }

        public string Content { get; set; }

        public string EmployeeTypeID { get; set; }

        public int? ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 模板所属对象（为空时保存为 SMS_OTHER）
        /// </summary>
        public SmsTemplateCoObject? TemplateCoObject { get; set; }

        /// <summary>
        /// 腾讯云短信模板ID
        /// </summary>
        public int? TenentTempId { get; set; }

        /// <summary>
        /// 提交腾讯云的模板内容
        /// </summary>
        public string TenentTempContent { get; set; }

        /// <summary>
        /// 是否腾讯营销短信
        /// </summary>
        public bool? IsTenentMarketSms { get; set; }

        /// <summary>
        /// 腾讯云模板审核状态（查询得到，不保存）
        /// </summary>
        public int? TenentTempState { get; set; }
    }
}
