using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using System;
using System.Data;

namespace ZalvoLio.Model
{
    [Serializable]
    public class ObjectReadInfo
    {
        public int? ID { get; set; }
        /// <summary>
        /// 浏览人Id
        /// </summary>
        public string EmployeeTypeID { get; set; }
        /// <summary>
        /// 浏览人
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// 对象类型
        /// </summary>
        public CrmBizObjectType? CObject { get; set; }
        /// <summary>
        /// 对象ID
        /// </summary>
        public string CObjectTypeID { get; set; }
        /// <summary>
        /// 最后浏览时间
        /// </summary>
        public DateTime? ReadDateTime { get; set; }

        /// <summary>
        /// Formatted text of ReadDateTime for display; the false flag is passed straight to the
        /// formatter.
        /// </summary>
        public string F_ReadDateTime { get { return CRMBusinessUtil.ToCRMDateTime(ReadDateTime, false); } }
        /// <summary>
        /// 浏览次数
        /// </summary>
        public int? ReadCount { get; set; }
        /// <summary>
        /// 是否已经浏览
        /// </summary>
        public bool? hasRead { get; set; }

        public ObjectReadInfo() { }

        public ObjectReadInfo(DataRow row)
        {
            if (row!=null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // ObjectID is never read here, so CObjectTypeID stays null for rows built from a
                // DataRow.
                ID = reader.ReadInt("ID");
                EmployeeTypeID=reader.ReadString("EmployeeTypeID");
                EmployeeName = reader.ReadString("EmployeeName");
                CrmBizObjectType tmpCObject;
                // An unknown or empty CObject text leaves CObject null rather than throwing. Case
                // is ignored, so the forum's stored 'bbs' gives Bbs.
                if (Enum.TryParse<CrmBizObjectType>(reader.ReadString("CObject"), true, out tmpCObject))
                {
                    CObject = tmpCObject;
                }
                ReadDateTime = reader.ReadDateTime("ReadDateTime");
                ReadCount =  reader.ReadInt("ReadCount");
                hasRead = reader.ReadBool("hasRead");
            }
        }
    }
}
