/*
 * Holds one alert event for a business object and derives how many days have passed since its
 * alert date. The DataRow constructor maps the object type, alert type and dates with fallbacks,
 * and AlertWarningDay reads AlertType and AlertDate each time it is read.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 提醒等级事件
    /// </summary>
    public class SystemAlertInfo
    {

        public string Subject { get; set; }

        public CrmBizObjectType CoObjectType { get; set; }

        public string CoObjectTypeID { get; set; }

        public string CoObjectName { get; set; }

        public SystemAlertType AlertType { get; set; }

        public DateTime? AlertDate { get; set; }

        /// <summary>
        /// The value is computed on every read from the current local time, so it can change
        /// between calls.
        /// </summary>
        public string AlertWarningDay
        {
            get
            {
                // Only these two alert types show a day count, and every other type gives an empty
                // string.
                if (AlertType == SystemAlertType.InterunitCoCoSchedule ||
                    AlertType == SystemAlertType.InterunitNoChange)
                {
                    if (!AlertDate.HasValue)
                        return "无";
                    else
                        return (DateTime.Now - AlertDate.Value).Days.ToString();
                }
                return "";
            }
        }

        public DateTime PersonalAlertDate { get; set; }

        public string InterunitTelephone { get; set; }

        public string InterunitMobilePhone { get; set; }

        public int? UsetempletID { get; set; }

        public SystemAlertInfo()
        { }

        public SystemAlertInfo(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                Subject = reader.ReadString("Subject");
                var part = reader.ReadString("CoObjectType");
                // A blank CoObjectType maps to None instead of being passed to FromDBString.
                CoObjectType = string.IsNullOrWhiteSpace(part) ? CrmBizObjectType.None : CrmBizObjectTypeDBMap.FromDBString(part);
                CoObjectTypeID = reader.ReadString("CoObjectTypeID");
                CoObjectName = reader.ReadString("CoObjectName");
                int? num = reader.ReadInt("AlertType");
                AlertType = (SystemAlertType)(num.HasValue ? num.Value : 0);
                AlertDate = reader.ReadDateTime("AlertDate");
                DateTime? perdate = reader.ReadDateTime("PersonalAlertDate");
                // PersonalAlertDate takes AlertDate when present, else the PersonalAlertDate
                // column, else the current time, so the column is ignored whenever AlertDate is
                // set.
                if (AlertDate.HasValue)
                {
                    PersonalAlertDate = AlertDate.Value;
                }
                else
                {
                    PersonalAlertDate = perdate.HasValue ? perdate.Value : DateTime.Now;
                }
                InterunitTelephone = reader.ReadString("InterunitTelephone");
                InterunitMobilePhone = reader.ReadString("InterunitMobilePhone");
                num = reader.ReadInt("UsetempletID");
                // A null UsetempletID becomes 1, not 0 as a null AlertType does.
                UsetempletID = num.HasValue ? num.Value : 1;
            }
        }
    }
}
