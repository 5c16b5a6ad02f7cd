using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（CustomReportInfo）
    /// </summary>
    [Serializable]
    public class CustomReportInfo
    {
        public CustomReportInfo()
        {
        }

        public CustomReportInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CoObject = reader.ReadString("CoObject");
                this.Comment = reader.ReadString("Comment");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.FromID = reader.ReadInt("FromID");
                this.ID = reader.ReadInt("ID");
                this.MoudleName = reader.ReadString("MoudleName");
                this.ReportName = reader.ReadString("ReportName");
                this.ValueID = reader.ReadInt("ValueID");
            }
        }

        public string CoObject { get; set; }

        public string Comment { get; set; }

        public string CreatorTypeID { get; set; }

        public int? FromID { get; set; }

        public int? ID { get; set; }

        public string MoudleName { get; set; }

        public string ReportName { get; set; }

        public int? ValueID { get; set; }
    }
}
