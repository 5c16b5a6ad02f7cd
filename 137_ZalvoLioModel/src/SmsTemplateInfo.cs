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

        public SmsTemplateInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.Content = reader.ReadString("Content");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.ID = reader.ReadString("ID");
                this.Name = reader.ReadString("Name");
            }
        }

        public string Content { get; set; }

        public string EmployeeTypeID { get; set; }

        public string ID { get; set; }

        public string Name { get; set; }
    }
}
