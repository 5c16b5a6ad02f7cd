/*
 * Models for incoming-call records: a paged filter with optional phone number, time range and
 * receiver, and a call record built from a DataRow. The DataRow constructor reads every column
 * through an ISqlDbFieldReader from DbFieldReaderFactory. It maps column names onto properties,
 * for example TelNum to Telphone, OwnerLocal to TelphoneLocation and EmployeeTypeID to Receiver. A
 * null row leaves the record empty.
 */
using System;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户来电信息过滤器
    /// </summary>
    public class InterunitCallerFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 来电号码
        /// </summary>
        public string Telphone { get; set;}
        /// <summary>
        /// 起始时间
        /// </summary>
        public DateTime? CallMinTime { get; set; }
        /// <summary>
        /// 截止时间
        /// </summary>
        public DateTime? CallMaxTime { get; set; }
        /// <summary>
        /// 接电坐席
        /// </summary>
        public string Receiver { get; set; }
    }

    /// <summary>
    /// 客户来电信息
    /// </summary>
    public class InterunitCallerInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 来电号码
        /// </summary>
        public string Telphone { get; set; }
        /// <summary>
        /// 来电号码归属地
        /// </summary>
        public string TelphoneLocation { get; set; }
        /// <summary>
        /// 来电时间
        /// </summary>
        public DateTime? CallTime { get; set; }
        /// <summary>
        /// 接电坐席
        /// </summary>
        public string Receiver { get; set; }
        /// <summary>
        /// 接电坐席
        /// </summary>
        public string ReceiverName { get; set; }
        /// <summary>
        /// 匹配客户名称
        /// </summary>
        public string InterunitName { get; set; }
        /// <summary>
        /// 匹配客户编号
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 匹配客户节点类型ID
        /// </summary>
        public string TypeID { get; set; }


        public InterunitCallerInfo()
        {
        
        }

        /// <summary>
        /// A null row leaves every property null.
        /// </summary>
        public InterunitCallerInfo(System.Data.DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                ID = reader.ReadInt("Id");
                Telphone = reader.ReadString("TelNum");
                TelphoneLocation = reader.ReadString("OwnerLocal");
                CallTime = reader.ReadDateTime("CallTime");

                Receiver = reader.ReadString("EmployeeTypeID");
                ReceiverName = reader.ReadString("ReceiverName");
                // Falls back to the EmployeeName column when ReceiverName is null, empty or
                // whitespace. A blank ReceiverName with a filled EmployeeName therefore takes the
                // EmployeeName value.
                if (string.IsNullOrWhiteSpace(ReceiverName))
                {
                    ReceiverName = reader.ReadString("EmployeeName");
                }

                // InterunitName, SerialNumber and TypeID describe the matched customer, read from
                // the Name, SerialNumber and typeId columns.
                InterunitName = reader.ReadString("Name");
                SerialNumber = reader.ReadString("SerialNumber");
                TypeID = reader.ReadString("typeId");
            }
        }
    }
  }
