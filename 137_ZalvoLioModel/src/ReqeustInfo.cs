/*
 * Maps one row of a data table to a service request: the customer and contact, the service type
 * and urgency, dates, the person handling it, its state and some display and file settings. The
 * DataRow constructor reads every column by name through one reader, then derives a few properties
 * from others: UName and TName copy names just read, ExcuteDate falls back to the current time,
 * StateName comes from the numeric state, and UseOfficeControl from an int. The parameterless
 * constructor leaves all of this unset for callers that build a request by hand.
 */
using System;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    /// <summary>
    /// ReqeustInfo
    /// </summary>
    public class ReqeustInfo
    {
        /// <summary>
        /// 初始化 ReqeustInfo 类新实例。
        /// </summary>
        public ReqeustInfo() { }
		/// <summary>
        /// 初始化 ReqeustInfo 类新实例。
        /// </summary>
		public ReqeustInfo(System.Data.DataRow row)
        {
            // One reader serves every column below, and the derived properties rely on this order
            // of reads.
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            // ID keeps the nullable result, so a request with no ID is still built, with ID left
            // null.
            this.ID = reader.ReadInt("ID");
            this.InterunitTypeID = reader.ReadString("InterunitTypeID");
            this.InterunitName = reader.ReadString("InterunitName");
            this.LinkerTypeID = reader.ReadString("LinkerTypeID");
            this.LinkerName = reader.ReadString("LinkerName");
            this.Tel = reader.ReadString("Tel");
            // BookDate, Servicetype, urgent, CreateDate, OperType and state go through .Value; a
            // row missing any of them throws InvalidOperationException.
            this.BookDate =  reader.ReadDateTime("BookDate").Value;
            this.Servicetype = reader.ReadInt("Servicetype").Value;
            this.ServiceTypeName = reader.ReadString("ServiceTypeName");
            this.urgent = reader.ReadInt("urgent").Value;
            // The urgency name comes from the column spelled urgentName, in lower camel case,
            // unlike the property.
            this.UrgentName = reader.ReadString("urgentName");
            // UName and TName copy UrgentName and ServiceTypeName, so they must stay after those
            // two reads; placed earlier they would copy null.
            this.UName = UrgentName;
            this.TName = ServiceTypeName;
            this.Content = reader.ReadString("Content");
            this.Subject = reader.ReadString("Subject");
            this.CreateDate = reader.ReadDateTime("CreateDate").Value;
            this.CreatorTypeID = reader.ReadString("CreatorTypeID");
            this.CreatorName = reader.ReadString("CreatorName");
            this.Manager = reader.ReadString("Manager");
            this.Opinion = reader.ReadString("Opinion");
            // ManagerName is read from the column managerName, in lower camel case like
            // urgentName.
            this.ManagerName = reader.ReadString("managerName");
            this.OperType = reader.ReadInt("OperType").Value;
            //如果为空值则设置为当前时间否则从数据库读取
            this.ExcuteDate = reader.ReadDateTime("ExcuteDate").HasValue ? reader.ReadDateTime("ExcuteDate").Value : DateTime.Now;
            // The state number picks the label: 0, 1 and 2 each get their own label, and every
            // other value, including negatives and anything above 2, gets the last one; for
            // example state 5 is labelled the same as state 3.
            this.state = reader.ReadInt("state").Value;
            if (this.state == 0)
                this.StateName = "请求中";
            else if (this.state == 1)
                this.StateName = "处理中";
            else if (this.state == 2)
                this.StateName = "中止";
            else
                this.StateName = "完成";
            // Department and the contact's address and phone are plain string reads; the address
            // and phone columns are looked up as fullAddress and officephone.
            this.Department = reader.ReadString("Department");
            this.FullAddress = reader.ReadString("fullAddress");
            this.OfficePhone = reader.ReadString("officephone");
            // The column name Linkmandepartmnet is spelled the same as the property and must match
            // the data source exactly.
            this.Linkmandepartmnet = reader.ReadString("Linkmandepartmnet");
            // Num stays nullable, so a request without a fee amount keeps null rather than 0.
            this.Num = reader.ReadInt("Num");
            // 客服类型
            this.ServiceTypeID = reader.ReadString("ServiceTypeID");
            // UseOfficeControl is true only when the column holds exactly 1; 0 or any other number
            // gives false, and an empty value throws through .Value.
            this.UseOfficeControl = 1 == reader.ReadInt("UseOfficeControl").Value;
            // HtmlFilePhyPath is the last read and stays whatever the reader returns, with no
            // checks on the path.
            this.HtmlFilePhyPath = reader.ReadString("HtmlFilePhyPath");
        }
        /// <summary>
        /// ID(请求服务记录)
        /// </summary>

        public System.Int32? ID { get; set; }
        /// <summary>
        /// InterunitTypeID(客户ID)
        /// </summary>

        public String InterunitTypeID { get; set; }
        /// <summary>
        /// InterunitName(客户名称)
        /// </summary>

        public String InterunitName { get; set; }
        /// <summary>
        /// LinkerName(联系人)
        /// </summary>

        public String LinkerName { get; set; }
        /// <summary>
        /// LinkManTypeID(联系人ID)
        /// </summary>
        public String LinkerTypeID { get; set; }
        /// <summary>
        /// Tel(电话)
        /// </summary>
        public String Tel { get; set; }
        /// <summary>
        /// BookDate(处理日期)
        /// </summary>

        public DateTime BookDate { get; set; }
        /// <summary>
        /// ServiceType(服务类型)
        /// </summary>

        public Int32 Servicetype { get; set; }
        /// <summary>
        /// ServiceTypeName(服务类型名称)
        /// </summary>
        public String ServiceTypeName { get; set; }
        /// <summary>
        /// urgent(紧急)
        /// </summary>

        public Int32 urgent { get; set; }
        /// <summary>
        /// UrgentName(紧急程度)
        /// </summary>
        public String UrgentName { get; set; }
        /// <summary>
        /// UName(紧急程度)
        /// </summary>

        public String UName { get; set; }
        /// <summary>
        /// TName(服务类型)
        /// </summary>

        public String TName { get; set; }
        /// <summary>
        /// Content(需求)
        /// </summary>

        public String Content { get; set; }
        /// <summary>
        /// Num(服务费用)
        /// </summary>

        public Int32? Num { get; set; }
        /// <summary>
        /// Subject(标题)
        /// </summary>
        public String Subject { get; set; }
        /// <summary>
        /// CreateDate(创建时间)
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// CreatorTypeID(创建人)
        /// </summary>
        public String CreatorTypeID { get; set; }
        /// <summary>
        /// Manager(管理人)
        /// </summary>
        public String Manager { get; set; }
        /// <summary>
        /// ManagerName(客服人员)
        /// </summary>
        public String ManagerName { get; set; }
        /// <summary>
        /// CreatorName(创建人)
        /// </summary>
        public String CreatorName { get; set; }
        /// <summary>
        /// OperType(发起类型)
        /// </summary>
        public int OperType { get; set; }
        /// <summary>
        /// state(状态)
        /// </summary>
        public int state { get; set; }
        /// <summary>
        /// StateName(状态名称)
        /// </summary>
        public String StateName { get; set; }
        /// <summary>
        /// ExcuteDate(执行时间)
        /// </summary>
        public DateTime? ExcuteDate { get; set; }
        /// <summary>
        /// FullAddress(联系人地址)
        /// </summary>
        public String FullAddress { get; set; }
        /// <summary>
        /// OfficePhone(联系电话)
        /// </summary>
        public String OfficePhone { get; set; }
        //处理结论：opinion
        public String Opinion { get; set; }
        /// <summary>
        /// Linkmandepartmnet (联系人部门)
        /// </summary>
        public String Linkmandepartmnet { get; set; }

        /// <summary>
        /// ServiceTypeID(服务类别ID-有系统默认及个人自定义的)
        /// </summary>
        public String ServiceTypeID { get; set; }
        /// <summary>
        /// Department(客服部门)
        /// </summary>
        public string Department { get; set; }
        /// <summary>是否使用Office控件</summary>
        public bool UseOfficeControl { get; set; }
        /// <summary>
        /// html文件物理路径
        /// </summary>
        public string HtmlFilePhyPath { get; set; }
    }
}
