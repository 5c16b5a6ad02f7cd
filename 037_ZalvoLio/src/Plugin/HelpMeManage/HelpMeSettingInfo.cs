/*
 * Carries the BangWoBa settings: the vendor ID and auth code for the API, fee type, whether
 * linkman editing is allowed, the service time-period type and an interval in hours. It is created
 * empty for model binding or loaded from a data row through the shared field reader.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Plugin.HelpMeManage
{
    /// <summary>
    /// 帮我吧参数设置 类
    /// </summary>
    [Serializable]
    public class HelpMeSettingInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// 开发商ID
        /// </summary>
        public string VendorId { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        public string AuthCode { get; set; }

        /// <summary>
        /// 收费类型
        ///     ps:收费类型取值参考EnumType=15
        /// </summary>
        public int? FeeType { get; set; }

        /// <summary>
        /// 是否开放帮我吧编辑联系人信息的权限
        /// </summary>
        public bool EnableModifyLinkMan { get; set; }

        /// <summary>
        /// 服务时间段类型ID
        /// </summary>
        public string ServiceStyleTypeID { get; set; }

        /// <summary>
        /// 服务时间段类型名称
        /// </summary>
        public string ServiceStyleName { get; set; }

        /// <summary>
        /// 间隔时间，单位：小时
        /// </summary>
        public int IntervalHours { get; set; }
        public HelpMeSettingInfo() { }

        public HelpMeSettingInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader r = DbFieldReaderFactory.CreateReader(row);
                // A null ID column is turned into 0, so a record built from a row never reports a
                // null Id.
                this.Id = r.ReadInt("ID") ?? 0;
                this.VendorId = r.ReadString("VendorID");
                this.AuthCode = r.ReadString("AuthCode");
                this.FeeType = r.ReadInt("FeeType");
                // A null EnableModifyLinkMan value falls back to false, leaving the editing
                // permission off.
                this.EnableModifyLinkMan = r.ReadBool("EnableModifyLinkMan") ?? false;
                this.ServiceStyleTypeID = r.ReadString("ServiceStyleTypeID");
                this.ServiceStyleName = r.ReadString("ServiceStyleName");
                // Unlike ID and EnableModifyLinkMan, IntervalHours gets no default: .Value throws
                // InvalidOperationException on a null column, so the row must supply it.
                this.IntervalHours = r.ReadInt("IntervalHours").Value;
            }
        }
    }
}
