using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（ConstDefineCustomSettingInfo）
    /// </summary>
    [Serializable]
    public class ConstDefineCustomSettingInfo
    {
        public ConstDefineCustomSettingInfo()
        {
        }

        public ConstDefineCustomSettingInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CanEdit = reader.ReadInt("CanEdit") ?? 0;
                this.CoTableField = reader.ReadString("CoTableField");
                this.Flag = reader.ReadString("Flag");
                this.ID = reader.ReadString("ID");
                this.IsDefault = reader.ReadInt("IsDefault") ?? 0;
                this.IsSecrecy = reader.ReadInt("IsSecrecy") ?? 0;
                this.IsShow = reader.ReadInt("IsShow") ?? 0;
                this.OldTagObjectName = reader.ReadString("OldTagObjectName");
                this.ShowType = reader.ReadInt("ShowType") ?? 0;
                this.TagObjectName = reader.ReadString("TagObjectName");
                this.TagObjectValue = reader.ReadString("TagObjectValue");
                this.isAllowNull = reader.ReadInt("isAllowNull") ?? 0;
                this.isShowInAdd = reader.ReadInt("isShowInAdd") ?? 0;
            }
        }

        public int CanEdit { get; set; }

        public string CoTableField { get; set; }

        public string Flag { get; set; }

        public string ID { get; set; }

        public int IsDefault { get; set; }

        public int IsSecrecy { get; set; }

        public int IsShow { get; set; }

        public string OldTagObjectName { get; set; }

        public int ShowType { get; set; }

        public string TagObjectName { get; set; }

        public string TagObjectValue { get; set; }

        public int isAllowNull { get; set; }

        public int isShowInAdd { get; set; }
    }
}
