/*
 * Synchronizes customer records between a CRM database and a K3 ERP database, in either direction,
 * through the IDataSync interface. ECTK3 holds one SqlDatabase for each side, both built from the
 * constructor's connection strings. Synchronization dispatches first on the object name, where
 * only "interunit" is handled, and then on Direction. It walks the source rows one at a time,
 * inserting or updating the matching target record, and collects failures for each row into one
 * message instead of stopping. Writes from CRM to K3 are literal SQL strings escaped by SqlText,
 * with the table name resolved by QuoteErpTable and a help code built by GetPYString and
 * GetPYChar. Writes from K3 to CRM go through CRM stored procedures and parameterised commands,
 * and ProductVerIsOK separately checks that the K3 database has a t_Organization table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

using ZalvoLio.Frame.Common;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// CRM到金蝶K3的数据同步接口
    /// </summary>
    public class ECTK3 : IDataSync
    {
        #region Fields
        private const string SOFT_NAME = "K3";
        private const string CRM_NAME = "CRM";
        /// <summary>
        /// Connection to the CRM database, built from the first constructor argument. The customer,
        /// contact and classification queries and the CRM stored procedures all run through it.
        /// </summary>
        private Database db;
        /// <summary>
        /// Connection to the K3 database, built from the second constructor argument. The K3
        /// lookups, the t_Item, t_Organization and t_Supplier writes, QuoteErpTable and
        /// ProductVerIsOK all use it.
        /// </summary>
        private Database erpdb;
        private static List<string> supportVer = new List<string>();
        private SoftVer hhver;
        #endregion

        #region Constructor
        /// <summary>
        /// Only constructs the two SqlDatabase wrappers and queries neither database. The first
        /// round trip to either side happens later, inside Synchronization or ProductVerIsOK.
        /// </summary>
        public ECTK3(string crmconstr, string erpconstr)
        {
            db = new SqlDatabase(crmconstr);
            erpdb = new SqlDatabase(erpconstr);
        }
        #endregion

        #region IDataSync Members

        /// <summary>
        /// 同步模块：客户
        /// </summary>
        /// <param name="Direction">同步：0从CRM到K3 1从K3到CRM</param>
        /// <param name="crmTypeid">从CRM到K3需要同步的客户分类的typeid 从K3到CRM则是CRM的typeid</param>
        /// <param name="erpTypeid">K3客户表名</param>
        /// <param name="strObject">模块名称</param>
        /// <param name="Dep">部门编码：用于crm</param>
        /// <param name="syncvip">同步VIP标志 1：同步 0：不同步</param>
        /// <param name="ErrMsg">错误消息</param>
        /// <param name="ErrCode">错误编号 0：成功 -1：失败</param>
        public void Synchronization(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode, int syncvip)
        {
            // ErrCode starts at 0 and becomes -1 only at the end, when at least one row logged an
            // error. The early returns for "nothing to sync" and "style not found" therefore also
            // report 0.
            ErrCode = 0;

            // Any Direction other than 0 gets the K3-to-CRM message. For values other than 0 or 1,
            // the interunit case runs neither branch, so nothing is read or written and this
            // message is returned unchanged.
            if (Direction == 0)
            {
                ErrMsg = "从CRM到K3数据同步完成";
            }
            else
            {
                ErrMsg = "从K3到CRM数据同步完成";
            }

            // Dep is used only as the chvDepartment argument of the CRM customer insert in the
            // K3-to-CRM branch. A null or empty value is replaced with "001" before that command
            // is built.
            if (string.IsNullOrEmpty(Dep))
            {
                Dep = "001";
            }

            StringBuilder errorMsg = new StringBuilder();
            // bizName is substituted for the {0} placeholder by the final string.Format. It is set
            // only by the interunit case, so it stays empty for unsupported object names.
            string bizName = string.Empty;    //业务名称:用于生成错误消息
            // The object name is matched case-insensitively through ToLower, so "Interunit" and
            // "INTERUNIT" both select the customer case. A null strObject throws a
            // NullReferenceException here, before any database work, and nothing in this method
            // catches it.
            switch (strObject.ToLower())
            {
                case "interunit":
                    bizName = "客户";
                    if (Direction == 0)
                    {
                        //1:查询需要推向K3的客户列表
                        DbCommand cmdInterunit = db.GetSqlStringCommand(@"
                                                            SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.interunitNamePy,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                          ");
                        db.AddInParameter(cmdInterunit, "Style", DbType.AnsiString, crmTypeid);
                        DataSet dsCRM = db.ExecuteDataSet(cmdInterunit);
                        // With no pending customers the method returns at once with ErrCode 0.
                        // This message has no placeholder, so skipping the final Format changes
                        // nothing.
                        if (dsCRM == null || dsCRM.Tables.Count == 0 || dsCRM.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                            ErrCode = 0;
                            return;
                        }

                        //2.1：查询CRM客户联系人
                        DbCommand cmdLinkMan = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        db.AddInParameter(cmdLinkMan, "InterunitTypeID", DbType.AnsiString);

                        //3.1：设置客户的更新时间为当前时间
                        DbCommand cmdInterunitUpdateTime = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(cmdInterunitUpdateTime, "TypeID", DbType.AnsiString);

                        // erpTypeid serves as the K3 table name in this branch. Table names cannot
                        // be bound as parameters, so the name is resolved and bracket-quoted once
                        // here, and the result is concatenated into the lookup SELECTs.
                        string K3Tablename = erpTypeid;
                        string k3QuotedTable = QuoteErpTable(K3Tablename);
                        // A K3 record is matched to a CRM customer by exact name. The parameter
                        // value is supplied for each row in the loop.
                        DbCommand cmdK3InterunitByName = erpdb.GetSqlStringCommand("SELECT top 1 * FROM " + k3QuotedTable + " where Fname=@FName");
                        erpdb.AddInParameter(cmdK3InterunitByName, "FName", DbType.AnsiString);

                        // The lookup by number is run only when the name lookup finds nothing. It
                        // detects a new customer whose serial number is already taken in the K3
                        // table.
                        DbCommand cmdK3InterunitByNumber = erpdb.GetSqlStringCommand("SELECT top 1 * FROM " + k3QuotedTable + " where Fnumber=@Fnumber");
                        erpdb.AddInParameter(cmdK3InterunitByNumber, "Fnumber", DbType.AnsiString);

                        //K3客户插入语句 机构版
                        DbCommand insertK3Organization = erpdb.GetSqlStringCommand("INSERT INTO t_Organization (FManageType,FdebtLevel,FCity,FFax,FStockIDKeep,FAddress,FPhone,FCoSupplierID,Fcorperate,Fdepartment,FHomePage,FRegion,FCountry,FCIQNumber,FCIQCode,FShortName,FCyID,FSetID,FBank,FTypeID,FContact,FNameEN,FCarryingAOS,FOtherAPAcctID,FOtherARAcctID,FRegionID,FProvince,FIsCreditMgr,FPayCondition,FTaxNum,FSaleID,FSaleMode,FTrade,FMobilePhone,FAccount,FAPAccountID,FPayTaxAcctID,FARAccountID,FAddrEn,FfavorPolicy,FPostalCode,FEmail,FPreAPAcctID,FPreAcctID,FValueAddRate,FHelpCode,Femployee,FStatus,FmaxDealAmount,FlastTradeAmount,FlastRPAmount,FminReserverate,FminForeReceiveRate,FShortNumber,FNumber,FName,FParentID,FItemID) VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14,@P15,@P16,@P17,@P18,@P19,@P20,@P21,@P22,@P23,@P24,@P25,@P26,@P27,@P28,@P29,@P30,@P31,@P32,@P33,@P34,@P35,@P36,@P37,@P38,@P39,@P40,@P41,@P42,@P43,@P44,@P45,@P46,@P47,@P48,@P49,@P50,@P51,@P52,@P53,@P54,@P55,@P56,@P57,@P58)");
                        erpdb.AddInParameter(insertK3Organization, "p1", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p2", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p3", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p4", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p5", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p6", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p7", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p8", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p9", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p10", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p11", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p12", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p13", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p14", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p15", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p16", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p17", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p18", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p19", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p20", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p21", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p22", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p23", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p24", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p25", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p26", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p27", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p28", DbType.Boolean);
                        erpdb.AddInParameter(insertK3Organization, "p29", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p30", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p31", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p32", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p33", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p34", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p35", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p36", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p37", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p38", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p39", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p40", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p41", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p42", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p43", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p44", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p45", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p46", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p47", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p48", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p49", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p50", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p51", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p52", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p53", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p54", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p55", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p56", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Organization, "p57", DbType.Int32);
                        erpdb.AddInParameter(insertK3Organization, "p58", DbType.Int32);

                        //K3客户插入语句 供应商版
                        DbCommand insertK3Supplier = db.GetSqlStringCommand("INSERT INTO t_Supplier (FVMIStockID,FManageType,FPOMode,FFax,FAddress,FPhone,Fcorperate,Fdepartment,FBr,FCreditDays,FCompanyType,FSupplyType,FSupplyGrade,FTypeID,FRegion,FCountry,FCIQCode,FShortName,FAutoCreateMR,FCyID,FSetID,FBank,FContact,FNameEN,FOtherAPAcctID,FOtherARAcctID,FSupplierCoroutineFlag,FRegionID,FProvince,FAbateDate,FStockIDAssignee,FTaxNum,FTrade,FMobilePhone,FAccount,FAPFrozenFlag,FAPAccountID,FPayTaxAcctID,FARAccountID,FAddrEn,FLicence,FfavorPolicy,FPostalCode,FEmail,FPreAcctID,FPreARAcctID,FValueAddRate,FDiscount,FHelpCode,FRegsterDate,FRegmark,Femployee,FStatus,FAutoValidateOrderFlag,FmaxDealAmount,FminForeReceiveRate,FlastRPAmount,FlastTradeAmount,FShortNumber,FNumber,FName,FParentID,FItemID) VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14,@P15,@P16,@P17,@P18,@P19,@P20,@P21,@P22,@P23,@P24,@P25,@P26,@P27,@P28,@P29,@P30,@P31,@P32,@P33,@P34,@P35,@P36,@P37,@P38,@P39,@P40,@P41,@P42,@P43,@P44,@P45,@P46,@P47,@P48,@P49,@P50,@P51,@P52,@P53,@P54,@P55,@P56,@P57,@P58,@P59,@P60,@P61,@P62,@P63)");
                        erpdb.AddInParameter(insertK3Supplier, "p1", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p2", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p3", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p4", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p5", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p6", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p7", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p8", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p9", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p10", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p11", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p12", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p13", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p14", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p15", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p16", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p17", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p18", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p19", DbType.Boolean);
                        erpdb.AddInParameter(insertK3Supplier, "p20", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p21", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p22", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p23", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p24", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p25", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p26", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p27", DbType.Boolean);
                        erpdb.AddInParameter(insertK3Supplier, "p28", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p29", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p30", DbType.DateTime);
                        erpdb.AddInParameter(insertK3Supplier, "p31", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p32", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p33", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p34", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p35", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p36", DbType.Boolean);
                        erpdb.AddInParameter(insertK3Supplier, "p37", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p38", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p39", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p40", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p41", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p42", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p43", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p44", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p45", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p46", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p47", DbType.Decimal);
                        erpdb.AddInParameter(insertK3Supplier, "p48", DbType.Decimal);
                        erpdb.AddInParameter(insertK3Supplier, "p49", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p50", DbType.DateTime);
                        erpdb.AddInParameter(insertK3Supplier, "p51", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p52", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p53", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p54", DbType.Boolean);
                        erpdb.AddInParameter(insertK3Supplier, "p55", DbType.Decimal);
                        erpdb.AddInParameter(insertK3Supplier, "p56", DbType.Decimal);
                        erpdb.AddInParameter(insertK3Supplier, "p57", DbType.Decimal);
                        erpdb.AddInParameter(insertK3Supplier, "p58", DbType.Decimal);
                        erpdb.AddInParameter(insertK3Supplier, "p59", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p60", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p61", DbType.AnsiString);
                        erpdb.AddInParameter(insertK3Supplier, "p62", DbType.Int32);
                        erpdb.AddInParameter(insertK3Supplier, "p63", DbType.Int32);

                        //K3客户更新语句 机构版
                        DbCommand updateK3Organization = erpdb.GetSqlStringCommand("UPDATE t_Organization SET FManageType=@P1,FdebtLevel=@P2,FCity=@P3,FFax=@P4,FStockIDKeep=@P5,FAddress=@P6,FPhone=@P7,FCoSupplierID=@P8,Fcorperate=@P9,Fdepartment=@P10,FHomePage=@P11,FRegion=@P12,FCountry=@P13,FCIQNumber=@P14,FCIQCode=@P15,FShortName=@P16,FCyID=@P17,FSetID=@P18,FBank=@P19,FTypeID=@P20,FContact=@P21,FNameEN=@P22,FCarryingAOS=@P23,FOtherAPAcctID=@P24,FOtherARAcctID=@P25,FRegionID=@P26,FProvince=@P27,FIsCreditMgr=@P28,FPayCondition=@P29,FTaxNum=@P30,FSaleID=@P31,FSaleMode=@P32,FTrade=@P33,FMobilePhone=@P34,FAccount=@P35,FAPAccountID=@P36,FPayTaxAcctID=@P37,FARAccountID=@P38,FAddrEn=@P39,FfavorPolicy=@P40,FPostalCode=@P41,FEmail=@P42,FPreAPAcctID=@P43,FPreAcctID=@P44,FValueAddRate=@P45,FHelpCode=@P46,Femployee=@P47,FStatus=@P48,FmaxDealAmount=@P49,FlastTradeAmount=@P50,FlastTradeDate=@P51,FlastRPAmount=@P52,FlastReceiveDate=@P53,FminReserverate=@P54,FminForeReceiveRate=@P55,FName=@P56  WHERE FItemID = " + erpTypeid);
                        erpdb.AddInParameter(updateK3Organization, "P1", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P2", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P3", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P4", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P5", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P6", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P7", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P8", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P9", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P10", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P11", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P12", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P13", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P14", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P15", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P16", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P17", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P18", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P19", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P20", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P21", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P22", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P23", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P24", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P25", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P26", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P27", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P28", DbType.Boolean);
                        erpdb.AddInParameter(updateK3Organization, "P29", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P30", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P31", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P32", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P33", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P34", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P35", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P36", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P37", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P38", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P39", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P40", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P41", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P42", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P43", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P44", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P45", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Organization, "P46", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Organization, "P47", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P48", DbType.Int32);
                        erpdb.AddInParameter(updateK3Organization, "P49", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Organization, "P50", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Organization, "P51", DbType.DateTime);
                        erpdb.AddInParameter(updateK3Organization, "P52", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Organization, "P53", DbType.DateTime);
                        erpdb.AddInParameter(updateK3Organization, "P54", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Organization, "P55", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Organization, "P56", DbType.AnsiString);

                        //K3客户更新语句 供应商版
                        DbCommand updateK3Supplier = erpdb.GetSqlStringCommand("UPDATE t_Supplier SET FVMIStockID=@P1,FManageType=@P2,FPOMode=@P3,FFax=@P4,FAddress=@P5,FPhone=@P6,Fcorperate=@P7,Fdepartment=@P8,FBr=@P9,FCreditDays=@P10,FCompanyType=@P11,FSupplyType=@P12,FSupplyGrade=@P13,FTypeID=@P14,FRegion=@P15,FCountry=@P16,FCIQCode=@P17,FShortName=@P18,FAutoCreateMR=@P19,FCyID=@P20,FSetID=@P21,FBank=@P22,FContact=@P23,FNameEN=@P24,FPassDate=@P25,FOtherAPAcctID=@P26,FOtherARAcctID=@P27,FSupplierCoroutineFlag=@P28,FRegionID=@P29,FInureDate=@P30,FProvince=@P31,FAbateDate=@P32,FStockIDAssignee=@P33,FTaxNum=@P34,FTrade=@P35,FMobilePhone=@P36,FAccount=@P37,FAPFrozenFlag=@P38,FAPAccountID=@P39,FPayTaxAcctID=@P40,FARAccountID=@P41,FAddrEn=@P42,FLicence=@P43,FfavorPolicy=@P44,FPostalCode=@P45,FEmail=@P46,FPreAcctID=@P47,FPreARAcctID=@P48,FValueAddRate=@P49,FDiscount=@P50,FHelpCode=@P51,FRegsterDate=@P52,FRegmark=@P53,Femployee=@P54,FStatus=@P55,FAutoValidateOrderFlag=@P56,FmaxDealAmount=@P57,FminForeReceiveRate=@P58,FlastRPAmount=@P59,FlastReceiveDate=@P60,FlastTradeAmount=@P61,FlastTradeDate=@P62,FName=@P63  WHERE FItemID = " + erpTypeid);
                        erpdb.AddInParameter(updateK3Supplier, "P1", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P2", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P3", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P4", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P5", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P6", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P7", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P8", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P9", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P10", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P11", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P12", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P13", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P14", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P15", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P16", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P17", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P18", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P19", DbType.Boolean);
                        erpdb.AddInParameter(updateK3Supplier, "P20", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P21", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P22", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P23", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P24", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P25", DbType.DateTime);
                        erpdb.AddInParameter(updateK3Supplier, "P26", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P27", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P28", DbType.Boolean);
                        erpdb.AddInParameter(updateK3Supplier, "P29", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P30", DbType.DateTime);
                        erpdb.AddInParameter(updateK3Supplier, "P31", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P32", DbType.DateTime);
                        erpdb.AddInParameter(updateK3Supplier, "P33", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P34", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P35", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P36", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P37", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P38", DbType.Boolean);
                        erpdb.AddInParameter(updateK3Supplier, "P39", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P40", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P41", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P42", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P43", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P44", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P45", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P46", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P47", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P48", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P49", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Supplier, "P50", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Supplier, "P51", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P52", DbType.DateTime);
                        erpdb.AddInParameter(updateK3Supplier, "P53", DbType.AnsiString);
                        erpdb.AddInParameter(updateK3Supplier, "P54", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P55", DbType.Int32);
                        erpdb.AddInParameter(updateK3Supplier, "P56", DbType.Boolean);
                        erpdb.AddInParameter(updateK3Supplier, "P57", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Supplier, "P58", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Supplier, "P59", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Supplier, "P60", DbType.DateTime);
                        erpdb.AddInParameter(updateK3Supplier, "P61", DbType.Decimal);
                        erpdb.AddInParameter(updateK3Supplier, "P62", DbType.DateTime);
                        erpdb.AddInParameter(updateK3Supplier, "P63", DbType.AnsiString);

                        // Each CRM row is handled on its own. Every path through the body ends in
                        // continue, and an exception is turned into a line in errorMsg, so one bad
                        // customer does not stop the remaining rows. Rows written before a failure
                        // stay written.
                        foreach (DataRow drCRMInterunit in dsCRM.Tables[0].Rows)
                        {
                            //从CRM查询该客户的联系人的第一个联系人
                            erpdb.SetParameterValue(cmdK3InterunitByName, "FName", drCRMInterunit["name"]);
                            // The contact query is keyed by the CRM customer's TypeID, while the
                            // K3 name lookup prepared just above uses the customer's name.
                            db.SetParameterValue(cmdLinkMan, "InterunitTypeID", drCRMInterunit["TypeID"]);

                            DataSet dsLinkMan = db.ExecuteDataSet(cmdLinkMan);
                            object k3LinkMan;
                            // k3LinkMan becomes the first contact's name passed through
                            // GetByteString with 50, or an empty string when the customer has no
                            // contact. The insert paths write it to K3's contact column. The
                            // update paths replace it with the contact already stored in K3.
                            if (dsLinkMan != null && dsLinkMan.Tables.Count != 0 && dsLinkMan.Tables[0].Rows.Count != 0)
                            {
                                DataRow drLinkMan = dsLinkMan.Tables[0].Rows[0];
                                k3LinkMan = FunCommon.GetByteString(drLinkMan["name"], 50);
                            }
                            else
                            {
                                k3LinkMan = string.Empty;
                            }

                            //查询客户是否在K3存在
                            DataSet dsK3 = erpdb.ExecuteDataSet(cmdK3InterunitByName);
                            //不存在则新增
                            if (dsK3.Tables[0].Rows.Count == 0)
                            {
                                erpdb.SetParameterValue(cmdK3InterunitByNumber, "Fnumber", drCRMInterunit["SerialNumber"]);
                                DataSet dsK3ByNumber = erpdb.ExecuteDataSet(cmdK3InterunitByNumber);
                                // The serial number is already used by a K3 record with a
                                // different name. The row is logged and skipped without stamping
                                // updateTime, so it is reported again on every run until the name
                                // or the number changes.
                                if (dsK3ByNumber.Tables[0].Rows.Count > 0)
                                {
                                    errorMsg.AppendLine(string.Format("从CRM到K3同步客户【{0}】发生错误：{1}！", drCRMInterunit["name"].ToString(), "编号重复"));
                                    continue;
                                }
                                //机构版
                                Guid k3GUID;
                                // The comparison is ordinal and case-sensitive. Only the exact
                                // table name "t_Organization" takes the organization path with
                                // item class 1. Any other name, including another casing of the
                                // same name, falls through to the supplier path, which uses item
                                // class 8.
                                if (K3Tablename == "t_Organization")
                                {
                                    try
                                    {
                                        // Creates the master t_Item row first: item class 1, level
                                        // 1, parent 0, detail 1, not deleted, and a fresh GUID as
                                        // UUID. The serial number fills FNumber, FShortNumber and
                                        // FFullNumber, and the name passes through GetByteString
                                        // with 80. All values are embedded as quoted literals,
                                        // with single quotes doubled by SqlText.
                                        erpdb.ExecuteNonQuery(CommandType.Text, "INSERT INTO t_Item (FItemClassID,FParentID,FLevel,FName,FNumber,FShortNumber,FFullNumber,FDetail,UUID,FDeleted) VALUES (1, 0, 1, '" + SqlText(FunCommon.GetByteString(drCRMInterunit["Name"], 80)) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "', 1, '" + (k3GUID = Guid.NewGuid()).ToString() + "', 0)");
                                        // Reads back the FItemID that K3 generated, by item class
                                        // and number. Despite the variable's name, this value is
                                        // written to the FItemID column of the t_Organization row,
                                        // and that row's own FParentID is written as 0. If no row
                                        // matches, the null result fails the int cast, and the
                                        // exception is logged for this customer.
                                        int FParentID = (int)erpdb.ExecuteScalar(CommandType.Text, "SELECT FItemID FROM t_Item WHERE FItemClassID=1 AND FNumber='" + SqlText(drCRMInterunit["SerialNumber"]) + "'");

                                        // sp_executesql receives the statement, its typed
                                        // parameter list, and then the values in order. String
                                        // values are single-quoted and escaped, and the rest are
                                        // fixed constants. From CRM come fax, address (field1),
                                        // phone, name as short name, bank (field6), tax number
                                        // (field3), account (field2), postal code (field5), email,
                                        // serial number and name. k3LinkMan becomes the contact,
                                        // and GetPYString of the name supplies the help code. This
                                        // insert runs separately from the t_Item insert above, so
                                        // if it throws, the t_Item row already written remains.
                                        erpdb.ExecuteNonQuery(CommandType.Text, "exec sp_executesql N'INSERT INTO t_Organization (FManageType,FdebtLevel,FCity,FFax,FStockIDKeep,FAddress,FPhone,FCoSupplierID,Fcorperate,Fdepartment,FHomePage,FRegion,FCountry,FCIQNumber,FCIQCode,FShortName,FCyID,FSetID,FBank,FTypeID,FContact,FNameEN,FCarryingAOS,FOtherAPAcctID,FOtherARAcctID,FRegionID,FProvince,FIsCreditMgr,FPayCondition,FTaxNum,FSaleID,FSaleMode,FTrade,FMobilePhone,FAccount,FAPAccountID,FPayTaxAcctID,FARAccountID,FAddrEn,FfavorPolicy,FPostalCode,FEmail,FPreAPAcctID,FPreAcctID,FValueAddRate,FHelpCode,Femployee,FStatus,FmaxDealAmount,FlastTradeAmount,FlastRPAmount,FminReserverate,FminForeReceiveRate,FShortNumber,FNumber,FName,FParentID,FItemID) VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14,@P15,@P16,@P17,@P18,@P19,@P20,@P21,@P22,@P23,@P24,@P25,@P26,@P27,@P28,@P29,@P30,@P31,@P32,@P33,@P34,@P35,@P36,@P37,@P38,@P39,@P40,@P41,@P42,@P43,@P44,@P45,@P46,@P47,@P48,@P49,@P50,@P51,@P52,@P53,@P54,@P55,@P56,@P57,@P58)', N'@P1 int,@P2 int,@P3 varchar(80),@P4 varchar(40),@P5 int,@P6 varchar(255),@P7 varchar(40),@P8 int,@P9 varchar(80),@P10 int,@P11 varchar(80),@P12 int,@P13 varchar(80),@P14 varchar(20),@P15 varchar(255),@P16 varchar(50),@P17 int,@P18 int,@P19 varchar(255),@P20 int,@P21 varchar(50),@P22 varchar(255),@P23 int,@P24 int,@P25 int,@P26 int,@P27 varchar(80),@P28 bit,@P29 int,@P30 varchar(50),@P31 int,@P32 int,@P33 int,@P34 varchar(11),@P35 varchar(80),@P36 int,@P37 int,@P38 int,@P39 varchar(255),@P40 varchar(255),@P41 varchar(20),@P42 varchar(40),@P43 int,@P44 int,@P45 float,@P46 varchar(20),@P47 int,@P48 int,@P49 float,@P50 float,@P51 float,@P52 float,@P53 float,@P54 varchar(80),@P55 varchar(80),@P56 varchar(80),@P57 int,@P58 int', 0, 0, NULL, '" + SqlText(drCRMInterunit["fax"]) + "', 0, '" + SqlText(drCRMInterunit["field1"]) + "', '" + SqlText(drCRMInterunit["telephone"]) + "', 0, NULL, 0, NULL, 0, NULL, NULL, NULL, '" + SqlText(drCRMInterunit["name"]) + "', 0, 0, '" + SqlText(drCRMInterunit["field6"]) + "', 0, '" + SqlText(k3LinkMan) + "', NULL, 0, 0, 0, 0, NULL, 0, 0, '" + SqlText(drCRMInterunit["field3"]) + "', 0, 1057, 0, NULL, '" + SqlText(drCRMInterunit["field2"]) + "', 0, 0, 0, NULL, NULL, '" + SqlText(drCRMInterunit["field5"]) + "', '" + SqlText(drCRMInterunit["email"]) + "', 0, 0, 1.700000000000000e+001, '" + SqlText(GetPYString(FunCommon.GetByteString(drCRMInterunit["name"], 66))) + "', 0, 1072, 0.000000000000000e+000, 0.000000000000000e+000, 0.000000000000000e+000, 1.000000000000000e+000, 1.000000000000000e+000, '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["name"]) + "', 0," + FParentID + ")");

                                        // Stamps updateTime only after both K3 inserts have
                                        // succeeded, which removes the customer from the pending
                                        // query until it is modified again.
                                        db.SetParameterValue(cmdInterunitUpdateTime, "TypeID", drCRMInterunit["TypeID"]);
                                        db.ExecuteNonQuery(cmdInterunitUpdateTime);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The catch covers both inserts and the stamp. The
                                        // customer's name and the exception text are appended, and
                                        // the outer continue then skips the supplier path below.
                                        errorMsg.AppendLine(string.Format("从CRM到K3同步客户【{0}】发生错误：{1}！", drCRMInterunit["name"].ToString(), ex.Message));
                                    }
                                    continue;
                                }
                                //供应商版
                                try
                                {
                                    // Supplier path for any table other than t_Organization. It
                                    // builds the same t_Item row as the organization path, but
                                    // with item class 8, again with a new GUID and the serial
                                    // number used for all three number columns.
                                    erpdb.ExecuteNonQuery(CommandType.Text, "INSERT INTO t_Item (FItemClassID,FParentID,FLevel,FName,FNumber,FShortNumber,FFullNumber,FDetail,UUID,FDeleted) VALUES (8, 0, 1, '" + SqlText(FunCommon.GetByteString(drCRMInterunit["Name"], 80)) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "', 1, '" + (k3GUID = Guid.NewGuid()).ToString() + "', 0)");
                                    // Looks up the new item's id by class 8 and number. As in the
                                    // organization path, it becomes the FItemID of the t_Supplier
                                    // row, and FParentID is written as 0.
                                    int FParentID = (int)erpdb.ExecuteScalar(CommandType.Text, "SELECT FItemID FROM t_Item WHERE FItemClassID=8 AND FNumber='" + SqlText(drCRMInterunit["SerialNumber"]) + "'");

                                    // Same pattern as the organization insert, but against
                                    // t_Supplier with 64 declared parameters. The CRM fax,
                                    // address, phone, name, bank, tax number, account, postal code
                                    // and email are embedded as escaped literals. k3LinkMan fills
                                    // the contact column, and GetPYString of the name fills the
                                    // help code. The remaining columns get the fixed constants or
                                    // NULL listed in the string.
                                    erpdb.ExecuteNonQuery(CommandType.Text, "exec sp_executesql N'INSERT INTO t_Supplier (FVMIStockID,FManageType,FPOMode,FFax,FAddress,FPhone,Fcorperate,Fdepartment,FBr,FCreditDays,FCompanyType,FSupplyType,FSupplyGrade,FTypeID,FRegion,FCountry,FCIQCode,FShortName,FAutoCreateMR,FCyID,FSetID,FBank,FContact,FNameEN,FOtherAPAcctID,FOtherARAcctID,FSupplierCoroutineFlag,FRegionID,FProvince,FAbateDate,F_101,FStockIDAssignee,FTaxNum,FTrade,FMobilePhone,FAccount,FAPFrozenFlag,FAPAccountID,FPayTaxAcctID,FARAccountID,FAddrEn,FLicence,FfavorPolicy,FPostalCode,FEmail,FPreAcctID,FPreARAcctID,FValueAddRate,FDiscount,FHelpCode,FRegsterDate,FRegmark,Femployee,FStatus,FAutoValidateOrderFlag,FmaxDealAmount,FminForeReceiveRate,FlastRPAmount,FlastTradeAmount,FShortNumber,FNumber,FName,FParentID,FItemID) VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14,@P15,@P16,@P17,@P18,@P19,@P20,@P21,@P22,@P23,@P24,@P25,@P26,@P27,@P28,@P29,@P30,@P31,@P32,@P33,@P34,@P35,@P36,@P37,@P38,@P39,@P40,@P41,@P42,@P43,@P44,@P45,@P46,@P47,@P48,@P49,@P50,@P51,@P52,@P53,@P54,@P55,@P56,@P57,@P58,@P59,@P60,@P61,@P62,@P63,@P64)', N'@P1 int,@P2 int,@P3 int,@P4 varchar(40),@P5 varchar(255),@P6 varchar(40),@P7 varchar(80),@P8 int,@P9 int,@P10 int,@P11 int,@P12 int,@P13 int,@P14 int,@P15 int,@P16 varchar(255),@P17 varchar(255),@P18 varchar(50),@P19 bit,@P20 int,@P21 int,@P22 varchar(255),@P23 varchar(50),@P24 varchar(255),@P25 int,@P26 int,@P27 bit,@P28 int,@P29 varchar(255),@P30 datetime,@P31 varchar(10),@P32 int,@P33 varchar(50),@P34 int,@P35 varchar(11),@P36 varchar(80),@P37 bit,@P38 int,@P39 int,@P40 int,@P41 varchar(255),@P42 varchar(255),@P43 varchar(255),@P44 varchar(20),@P45 varchar(40),@P46 int,@P47 int,@P48 float,@P49 float,@P50 varchar(20),@P51 datetime,@P52 varchar(255),@P53 int,@P54 int,@P55 bit,@P56 float,@P57 float,@P58 float,@P59 float,@P60 varchar(80),@P61 varchar(80),@P62 varchar(80),@P63 int,@P64 int', 0, 0, 0, '" + SqlText(drCRMInterunit["fax"]) + "', '" + SqlText(drCRMInterunit["field1"]) + "', '" + SqlText(drCRMInterunit["telephone"]) + "', NULL, 0, 0, 0, 0, 0, 0, 0, 0, NULL, NULL, '" + SqlText(drCRMInterunit["name"]) + "', 0, 0, 0, '" + SqlText(drCRMInterunit["field6"]) + "', '" + SqlText(k3LinkMan) + "', NULL, 0, 0, 0, 0, NULL, '12 31 2100 12:00:00:000AM', NULL, 0, '" + SqlText(drCRMInterunit["field3"]) + "', 0, NULL, '" + SqlText(drCRMInterunit["field2"]) + "', 0, 0, 0, 0, NULL, NULL, NULL, '" + SqlText(drCRMInterunit["field5"]) + "', '" + SqlText(drCRMInterunit["email"]) + "', 0, 0, 1.700000000000000e+001, 0.000000000000000e+000, '" + SqlText(GetPYString(FunCommon.GetByteString(drCRMInterunit["name"], 66))) + "', NULL, NULL, 0, 1072, 0, 0.000000000000000e+000, 1.000000000000000e+000, 0.000000000000000e+000, 0.000000000000000e+000, '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["name"]) + "', 0, " + FParentID + ")");

                                    // As on the organization path, the CRM stamp is written only
                                    // once the t_Item and t_Supplier inserts have both succeeded.
                                    db.SetParameterValue(cmdInterunitUpdateTime, "TypeID", drCRMInterunit["TypeID"]);
                                    db.ExecuteNonQuery(cmdInterunitUpdateTime);
                                }
                                catch (Exception ex)
                                {
                                    // The exception text is appended with the customer's name. The
                                    // continue after it and the one below both move on to the next
                                    // CRM row.
                                    errorMsg.AppendLine(string.Format("从CRM到K3同步客户【{0}】发生错误：{1}！", drCRMInterunit["name"].ToString(), ex.Message));
                                    continue;
                                }
                                continue;
                            }
                            else
                            {
                                // The first K3 record with this exact name is taken. Its FItemId
                                // keys both UPDATE statements, and its stored contact replaces the
                                // CRM contact for the rest of this row.
                                DataRow drK3 = dsK3.Tables[0].Rows[0];
                                k3LinkMan = drK3["Fcontact"];
                                //机构版
                                if (K3Tablename == "t_Organization")
                                {
                                    try
                                    {
                                        //更新客户信息
                                        erpdb.ExecuteNonQuery(CommandType.Text, "exec sp_executesql N'UPDATE t_Item SET FName=@P2,FFullNumber=@P3,FShortNumber=@P4 WHERE FItemID=" + drK3["FItemId"].ToString() + "', N'@P2 varchar(80),@P3 varchar(80),@P4 varchar(80)', '" + SqlText(drCRMInterunit["Name"]) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "'");
                                        // Only FName, FHelpCode (the name through GetByteString
                                        // with 80) and FAddress take CRM values. FShortName is
                                        // copied back from the K3 row itself. Every other column
                                        // in the SET list, including phone, fax and contact, is
                                        // overwritten on each sync with the fixed constant or NULL
                                        // written here.
                                        erpdb.ExecuteNonQuery(CommandType.Text, "exec sp_executesql N'UPDATE t_Organization SET FManageType=@P1,FdebtLevel=@P2,FCity=@P3,FFax=@P4,FStockIDKeep=@P5,FAddress=@P6,FPhone=@P7,FCoSupplierID=@P8,Fcorperate=@P9,Fdepartment=@P10,FHomePage=@P11,FRegion=@P12,FCountry=@P13,FCIQNumber=@P14,FCIQCode=@P15,FShortName=@P16,FCyID=@P17,FSetID=@P18,FBank=@P19,FTypeID=@P20,FContact=@P21,FNameEN=@P22,FCarryingAOS=@P23,FOtherAPAcctID=@P24,FOtherARAcctID=@P25,FRegionID=@P26,FProvince=@P27,FIsCreditMgr=@P28,FPayCondition=@P29,FTaxNum=@P30,FSaleID=@P31,FSaleMode=@P32,FTrade=@P33,FMobilePhone=@P34,FAccount=@P35,FAPAccountID=@P36,FPayTaxAcctID=@P37,FARAccountID=@P38,FAddrEn=@P39,FfavorPolicy=@P40,FPostalCode=@P41,FEmail=@P42,FPreAPAcctID=@P43,FPreAcctID=@P44,FValueAddRate=@P45,FHelpCode=@P46,Femployee=@P47,FStatus=@P48,FmaxDealAmount=@P49,FlastTradeAmount=@P50,FlastTradeDate=@P51,FlastRPAmount=@P52,FlastReceiveDate=@P53,FminReserverate=@P54,FminForeReceiveRate=@P55,FName=@P56  WHERE FItemID = " + drK3["FItemId"].ToString() + "', N'@P1 int,@P2 int,@P3 varchar(80),@P4 varchar(40),@P5 int,@P6 varchar(255),@P7 varchar(40),@P8 int,@P9 varchar(80),@P10 int,@P11 varchar(80),@P12 int,@P13 varchar(80),@P14 varchar(20),@P15 varchar(255),@P16 varchar(50),@P17 int,@P18 int,@P19 varchar(255),@P20 int,@P21 varchar(50),@P22 varchar(255),@P23 int,@P24 int,@P25 int,@P26 int,@P27 varchar(80),@P28 bit,@P29 int,@P30 varchar(50),@P31 int,@P32 int,@P33 int,@P34 varchar(11),@P35 varchar(80),@P36 int,@P37 int,@P38 int,@P39 varchar(255),@P40 varchar(255),@P41 varchar(20),@P42 varchar(40),@P43 int,@P44 int,@P45 float,@P46 varchar(20),@P47 int,@P48 int,@P49 float,@P50 float,@P51 datetime,@P52 float,@P53 datetime,@P54 float,@P55 float,@P56 varchar(80)', 0, 0, NULL, NULL, 0, '" + SqlText(drCRMInterunit["Name"]) + "', NULL, 0, NULL, 0, NULL, 0, NULL, NULL, NULL, '" + SqlText(drK3["FshortName"]) + "', 0, 0, NULL, 20011, NULL, NULL, 0, 0, 0, 0, NULL, 0, 0, NULL, 0, 1057, 0, NULL, NULL, 0, 0, 0, NULL, NULL, NULL, NULL, 0, 0, 1.700000000000000e+001, '" + SqlText(FunCommon.GetByteString(drCRMInterunit["Name"], 80)) + "', 0, 1072, 0.000000000000000e+000, 0.000000000000000e+000, NULL, 0.000000000000000e+000, NULL, 1.000000000000000e+000, 1.000000000000000e+000, '" + SqlText(drCRMInterunit["Name"]) + "'");

                                        // The CRM stamp follows both K3 updates, so a failure in
                                        // either leaves the customer pending for the next run.
                                        db.SetParameterValue(cmdInterunitUpdateTime, "TypeID", drCRMInterunit["TypeID"]);
                                        db.ExecuteNonQuery(cmdInterunitUpdateTime);
                                    }
                                    catch (Exception ex)
                                    {
                                        errorMsg.AppendLine(string.Format("从CRM到K3同步客户【{0}】发生错误：{1}！", drCRMInterunit["name"].ToString(), ex.Message));
                                    }
                                    continue;
                                }
                                //供应商版
                                try
                                {
                                    //更新客户信息
                                    erpdb.ExecuteNonQuery(CommandType.Text, "exec sp_executesql N'UPDATE t_Item SET FNumber=@P1,FName=@P2,FParentID=@P3,FFullNumber=@P4,FShortNumber=@P5 WHERE FItemID=" + drK3["FItemId"].ToString() + "', N'@P1 varchar(80),@P2 varchar(80),@P3 int,@P4 varchar(80),@P5 varchar(80)', '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["Name"]) + "', 0, '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "'");
                                    // FShortName is copied back from the K3 row, and FContact is
                                    // written with the contact read from K3, so the stored contact
                                    // is kept. The help code is rebuilt from the CRM name through
                                    // GetPYString, and FNumber, FShortNumber and FName come from
                                    // CRM. The remaining columns, including fax, address and
                                    // phone, are reset to the constants or NULL listed.
                                    erpdb.ExecuteNonQuery(CommandType.Text, "exec sp_executesql N'UPDATE t_Supplier SET FVMIStockID=@P1,FManageType=@P2,FPOMode=@P3,FFax=@P4,FAddress=@P5,FPhone=@P6,Fcorperate=@P7,Fdepartment=@P8,FBr=@P9,FCreditDays=@P10,FCompanyType=@P11,FSupplyType=@P12,FSupplyGrade=@P13,FTypeID=@P14,FRegion=@P15,FCountry=@P16,FCIQCode=@P17,FShortName=@P18,FAutoCreateMR=@P19,FCyID=@P20,FSetID=@P21,FBank=@P22,FContact=@P23,FNameEN=@P24,FPassDate=@P25,FOtherAPAcctID=@P26,FOtherARAcctID=@P27,FSupplierCoroutineFlag=@P28,FRegionID=@P29,FInureDate=@P30,FProvince=@P31,FAbateDate=@P32,FStockIDAssignee=@P33,FTaxNum=@P34,FTrade=@P35,FMobilePhone=@P36,FAccount=@P37,FAPFrozenFlag=@P38,FAPAccountID=@P39,FPayTaxAcctID=@P40,FARAccountID=@P41,FAddrEn=@P42,FLicence=@P43,FfavorPolicy=@P44,FPostalCode=@P45,FEmail=@P46,FPreAcctID=@P47,FPreARAcctID=@P48,FValueAddRate=@P49,FDiscount=@P50,FHelpCode=@P51,FRegsterDate=@P52,FRegmark=@P53,Femployee=@P54,FStatus=@P55,FAutoValidateOrderFlag=@P56,FmaxDealAmount=@P57,FminForeReceiveRate=@P58,FlastRPAmount=@P59,FlastReceiveDate=@P60,FlastTradeAmount=@P61,FlastTradeDate=@P62,FShortNumber=@P63,FNumber=@P64,FName=@P65  WHERE FItemID = " + drK3["FItemId"].ToString() + "', N'@P1 int,@P2 int,@P3 int,@P4 varchar(40),@P5 varchar(255),@P6 varchar(40),@P7 varchar(80),@P8 int,@P9 int,@P10 int,@P11 int,@P12 int,@P13 int,@P14 int,@P15 int,@P16 varchar(255),@P17 varchar(255),@P18 varchar(50),@P19 bit,@P20 int,@P21 int,@P22 varchar(255),@P23 varchar(50),@P24 varchar(255),@P25 datetime,@P26 int,@P27 int,@P28 bit,@P29 int,@P30 datetime,@P31 varchar(255),@P32 datetime,@P33 int,@P34 varchar(50),@P35 int,@P36 varchar(11),@P37 varchar(80),@P38 bit,@P39 int,@P40 int,@P41 int,@P42 varchar(255),@P43 varchar(255),@P44 varchar(255),@P45 varchar(20),@P46 varchar(40),@P47 int,@P48 int,@P49 float,@P50 float,@P51 varchar(20),@P52 datetime,@P53 varchar(255),@P54 int,@P55 int,@P56 bit,@P57 float,@P58 float,@P59 float,@P60 datetime,@P61 float,@P62 datetime,@P63 varchar(80),@P64 varchar(80),@P65 varchar(80)', 0, 0, 0, NULL, NULL, NULL, NULL, 0, 0, 0, 0, 0, 0, 0, 0, NULL, NULL, '" + SqlText(drK3["FshortName"]) + "', 0, 0, 0, NULL, '" + SqlText(k3LinkMan) + "', NULL, NULL, 0, 0, 0, 0, NULL, NULL, '12 31 2100 12:00:00:000AM', 0, NULL, 0, NULL, NULL, 0, 0, 0, 0, NULL, NULL, NULL, NULL, NULL, 0, 0, 1.700000000000000e+001, 0.000000000000000e+000, '" + SqlText(GetPYString(FunCommon.GetByteString(drCRMInterunit["name"], 66))) + "', NULL, NULL, 0, 1072, 0, 0.000000000000000e+000, 1.000000000000000e+000, 0.000000000000000e+000, NULL, 0.000000000000000e+000, NULL, '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["SerialNumber"]) + "', '" + SqlText(drCRMInterunit["name"]) + "'");

                                    // After both supplier updates succeed, the CRM row's
                                    // updateTime is stamped, so the pending query skips it until
                                    // it is modified again.
                                    db.SetParameterValue(cmdInterunitUpdateTime, "TypeID", drCRMInterunit["TypeID"]);
                                    db.ExecuteNonQuery(cmdInterunitUpdateTime);
                                }
                                catch (Exception ex)
                                {
                                    errorMsg.AppendLine(string.Format("从CRM到K3同步客户【{0}】发生错误：{1}！", drCRMInterunit["name"].ToString(), ex.Message));
                                }
                                continue;
                            }
                        }//结束循环
                    }
                    else if (Direction == 1)
                    {
                        // Reads every row of the K3 table named by erpTypeid. This direction has
                        // no change filter, so each run revisits all K3 records and either inserts
                        // or updates a CRM customer for each.
                        DbCommand cmdK3 = erpdb.GetSqlStringCommand("select * from " + QuoteErpTable(erpTypeid));
                        DataSet dsK3 = erpdb.ExecuteDataSet(cmdK3);
                        if (dsK3 == null || dsK3.Tables.Count == 0 || dsK3.Tables[0].Rows.Count == 0)
                        {
                            // An empty K3 table ends the call with ErrCode 0 and a message without
                            // a placeholder.
                            ErrMsg = "指定K3版点下没有数据！";
                            ErrCode = 0;
                            return;
                        }

                        //查询该客户所在crm的组织ID
                        DbCommand cmdOrganizationid = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                        db.AddInParameter(cmdOrganizationid, "TypeID", DbType.AnsiString, crmTypeid);
                        object organizationid = db.ExecuteScalar(cmdOrganizationid);

                        // ExecuteScalar returns null only when no style row matches crmTypeid.
                        // That case ends the call with ErrCode 0 and nothing written.
                        if (organizationid == null)
                        {
                            ErrMsg = "指定的crm主分类不存在！";
                            ErrCode = 0;
                            return;
                        }
                        //默认取第一个分类
                        object c1 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification1 where CoTempletID=" + organizationid.ToString() + " order by SortOrder asc");
                        object c2 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification2 where CoTempletID=" + organizationid.ToString() + " order by SortOrder asc");
                        object c3 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification3 where CoTempletID=" + organizationid.ToString() + " order by SortOrder asc");
                        object c4 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification4 where CoTempletID=" + organizationid.ToString() + " order by SortOrder asc");
                        object c6 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification6 where CoTempletID=" + organizationid.ToString() + " order by SortOrder asc");
                        object c7 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification7 where CoTempletID=" + organizationid.ToString() + " order by SortOrder asc");
                        object c8 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification8 where CoTempletID=" + organizationid.ToString() + " order by SortOrder asc");
                        // The first contact classification by SortOrder. It is passed as
                        // Classification1 to every contact this branch inserts.
                        object linkman1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                        // From here on, c1 to c8 hold empty strings, and these are what the
                        // customer insert procedure receives as its classification ids.
                        c1 = string.Empty;
                        c2 = string.Empty;
                        c3 = string.Empty;
                        c4 = string.Empty;
                        c6 = string.Empty;
                        c7 = string.Empty;
                        c8 = string.Empty;

                        //客户查询语句
                        DbCommand cmdCRMInterunit = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                        db.AddInParameter(cmdCRMInterunit, "Name", DbType.AnsiString);

                        //客户联系人查询语句
                        DbCommand cmdLinkMan = db.GetSqlStringCommand(@"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                        db.AddInParameter(cmdLinkMan, "InterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cmdLinkMan, "name", DbType.AnsiString);

                        //客户插入语句
                        DbCommand cmdInterunitInsert = db.GetStoredProcCommand("spCRM_InterunitAdd");
                        db.AddParameter(cmdInterunitInsert, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, String.Empty, DataRowVersion.Default, DBNull.Value);

                        db.AddInParameter(cmdInterunitInsert, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitInsert, "chvCreatorTypeID", DbType.AnsiString, ConstDefined.AdminTypeID);
                        db.AddInParameter(cmdInterunitInsert, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitInsert, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitInsert, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitInsert, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitInsert, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitInsert, "chvStyle", DbType.AnsiString, crmTypeid);

                        db.AddInParameter(cmdInterunitInsert, "c1TypeID", DbType.String, c1);
                        db.AddInParameter(cmdInterunitInsert, "c2TypeID", DbType.String, c2);
                        db.AddInParameter(cmdInterunitInsert, "c3TypeID", DbType.String, c3);
                        db.AddInParameter(cmdInterunitInsert, "c4TypeID", DbType.String, c4);
                        db.AddInParameter(cmdInterunitInsert, "c5TypeID", DbType.String);
                        db.AddInParameter(cmdInterunitInsert, "c6TypeID", DbType.String, c6);
                        db.AddInParameter(cmdInterunitInsert, "c7TypeID", DbType.String, c7);
                        db.AddInParameter(cmdInterunitInsert, "c8TypeID", DbType.String, c8);
                        db.AddInParameter(cmdInterunitInsert, "numDbl1", DbType.Decimal, 0);
                        db.AddInParameter(cmdInterunitInsert, "numDbl2", DbType.Decimal, 0);
                        db.AddInParameter(cmdInterunitInsert, "numDbl3", DbType.Decimal, 0);
                        db.AddInParameter(cmdInterunitInsert, "numDbl4", DbType.Decimal, 0);
                        db.AddInParameter(cmdInterunitInsert, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitInsert, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitInsert, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitInsert, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitInsert, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitInsert, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField21", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField22", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField23", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField24", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField25", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField26", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField27", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField28", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField29", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField30", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField31", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField32", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField33", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField34", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvField35", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "chvDepartment", DbType.AnsiString, Dep);
                        db.AddInParameter(cmdInterunitInsert, "intDepartmentRange", DbType.Int32, 0);
                        db.AddInParameter(cmdInterunitInsert, "chvDepartment1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "intDepartment1Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInterunitInsert, "chvDepartment2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "intDepartment2Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInterunitInsert, "chvDepartment3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "intDepartment3Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInterunitInsert, "chvDepartment4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "intDepartment4Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInterunitInsert, "chvModifyer", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "Classification4Name_DESCRIPTION", DbType.AnsiString, string.Empty);

                        db.AddInParameter(cmdInterunitInsert, "@ManagerTypeID", DbType.String, ConstDefined.AdminTypeID);
                        db.AddInParameter(cmdInterunitInsert, "@UserTypeID1", DbType.String, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "@UserTypeID2", DbType.String, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "@InterunitMobilePhone", DbType.String, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "@InterunitQQNum", DbType.String, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "@InterunitSex", DbType.String, string.Empty);
                        db.AddInParameter(cmdInterunitInsert, "@InterunitBirthday", DbType.DateTime, null);
                        db.AddInParameter(cmdInterunitInsert, "@Holiday1", DbType.DateTime, null);
                        db.AddInParameter(cmdInterunitInsert, "@Holiday2", DbType.DateTime, null);
                        db.AddInParameter(cmdInterunitInsert, "@Holiday3", DbType.DateTime, null);
                        db.AddInParameter(cmdInterunitInsert, "@Holiday4", DbType.DateTime, null);
                        db.AddInParameter(cmdInterunitInsert, "@Holiday5", DbType.DateTime, null);

                        db.AddInParameter(cmdInterunitInsert, "@IsEssenceCRM", DbType.Boolean, false);
                        // Output that receives the new customer's TypeID, up to 30 characters. It
                        // links the K3 contact to the created customer.
                        db.AddOutParameter(cmdInterunitInsert, "chvTypeID", DbType.AnsiString, 30);

                        //客户联系人插入语句
                        DbCommand cmdLinkManInsert = db.GetStoredProcCommand("spCRM_LinkManAdd");
                        db.AddInParameter(cmdLinkManInsert, "chvInterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cmdLinkManInsert, "chvCreatorTypeID", DbType.AnsiString, ConstDefined.AdminTypeID);
                        db.AddInParameter(cmdLinkManInsert, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdLinkManInsert, "chvSex", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "dtmBirthday", DbType.DateTime, "1900-1-1");
                        db.AddInParameter(cmdLinkManInsert, "chvJob", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvDepartment", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvOfficePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvFax", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvOfficeEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvPersonEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvMailAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvPostalCode", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvHomePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvCall", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvMobilePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvMimiPhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvDescription", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvDefaultLinkMan", DbType.Int32, 1);
                        db.AddInParameter(cmdLinkManInsert, "QQNum", DbType.String, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "Instrist", DbType.String, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "Hometown", DbType.String, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField5", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField6", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkManInsert, "isSL", DbType.Int32, 1);

                        db.AddInParameter(cmdLinkManInsert, "Classification1", DbType.Int32, linkman1);

                        db.AddOutParameter(cmdLinkManInsert, "chvTypeID", DbType.AnsiString, 30);

                        //客户更新语句
                        DbCommand cmdInterunitUpdate = db.GetSqlStringCommand(@"update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,
                            	                                            [Fax] = @chvFax,
	                                                                        [Email] = @chvEmail,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2,
	                                                                        [Field3] = @chvField3,
	                                                                        [Field5] = @chvField5,
	                                                                        [Field6] = @chvField6 where TypeID=@Typeid");
                        db.AddInParameter(cmdInterunitUpdate, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitUpdate, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitUpdate, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitUpdate, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitUpdate, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitUpdate, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitUpdate, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitUpdate, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitUpdate, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitUpdate, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitUpdate, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cmdInterunitUpdate, "Typeid", DbType.AnsiString);

                        // Each K3 row is handled on its own. Any exception inside the try is
                        // logged with the K3 name, and processing moves on to the next row.
                        foreach (DataRow drk3 in dsK3.Tables[0].Rows)
                        {
                            db.SetParameterValue(cmdCRMInterunit, "Name", drk3["FName"]);
                            // ExecuteScalar yields null when no CRM customer has this name, which
                            // selects the insert path. Any non-null result is treated as the
                            // existing TypeID.
                            object typeID = db.ExecuteScalar(cmdCRMInterunit);
                            try
                            {
                                if (typeID == null)
                                {
                                    // Each per-row value is taken from the K3 column, converted
                                    // with Utility.ConvertToStr and, for most fields, passed
                                    // through GetByteString with the size given. Address goes to
                                    // Field1, account to Field2, tax number to Field3, postal code
                                    // to Field5 and bank to Field6.
                                    db.SetParameterValue(cmdInterunitInsert, "chvSerialNumber", Utility.ConvertToStr(drk3["Fnumber"].ToString()));
                                    db.SetParameterValue(cmdInterunitInsert, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Fname"]), 400));
                                    db.SetParameterValue(cmdInterunitInsert, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Fphone"]), 200));
                                    db.SetParameterValue(cmdInterunitInsert, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Ffax"]), 200));
                                    db.SetParameterValue(cmdInterunitInsert, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Femail"]), 100));
                                    db.SetParameterValue(cmdInterunitInsert, "chvDescription", "");

                                    db.SetParameterValue(cmdInterunitInsert, "chvField1", Utility.ConvertToStr(drk3["FAddress"]));
                                    db.SetParameterValue(cmdInterunitInsert, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Faccount"]), 100));
                                    db.SetParameterValue(cmdInterunitInsert, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(drk3["FTaxNum"]), 100));
                                    db.SetParameterValue(cmdInterunitInsert, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(drk3["FPostalCode"]), 100));
                                    db.SetParameterValue(cmdInterunitInsert, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Fbank"]), 100));

                                    // The insert procedure runs first. Its output TypeID and its
                                    // return code are read only after ExecuteNonQuery completes.
                                    db.ExecuteNonQuery(cmdInterunitInsert);

                                    typeID = db.GetParameterValue(cmdInterunitInsert, "chvTypeID");
                                    int returnValue = Convert.ToInt32(erpdb.GetParameterValue(cmdInterunitInsert, "ReturnValue"));
                                    // A return value of 0 means success. -102 and -101 are
                                    // reported with the texts shown, and any other nonzero code as
                                    // an unknown error. On any nonzero code, no contact is added
                                    // for this K3 row.
                                    if (returnValue != 0)
                                    {
                                        if (returnValue == -102)
                                        {
                                            errorMsg.AppendLine(string.Format("从K3到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(drk3["FName"])));
                                        }
                                        else if (returnValue == -101)
                                        {
                                            errorMsg.AppendLine(string.Format("从K3到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(drk3["FName"])));
                                        }
                                        else
                                        {
                                            errorMsg.AppendLine(string.Format("从K3到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(drk3["FName"])));
                                        }
                                    }
                                    else
                                    {
                                        // A contact is created only when the K3 contact text is
                                        // non-empty after conversion. It is attached to the TypeID
                                        // just returned by the procedure.
                                        if (Utility.ConvertToStr(drk3["Fcontact"]).Length > 0)
                                        {
                                            db.SetParameterValue(cmdLinkManInsert, "chvInterunitTypeID", typeID);
                                            db.SetParameterValue(cmdLinkManInsert, "chvName", drk3["Fcontact"]);
                                            db.ExecuteNonQuery(cmdLinkManInsert);
                                        }
                                    }
                                }
                                else
                                {
                                    // The existing customer's CRM fields are overwritten with the
                                    // current K3 values, using the same column mapping as the
                                    // insert. Description is cleared to an empty string.
                                    db.SetParameterValue(cmdInterunitUpdate, "chvSerialNumber", Utility.ConvertToStr(drk3["Fnumber"].ToString()));
                                    db.SetParameterValue(cmdInterunitUpdate, "Typeid", typeID);
                                    db.SetParameterValue(cmdInterunitUpdate, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Fname"]), 400));
                                    db.SetParameterValue(cmdInterunitUpdate, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Fphone"]), 200));
                                    db.SetParameterValue(cmdInterunitUpdate, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Ffax"]), 200));
                                    db.SetParameterValue(cmdInterunitUpdate, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Femail"]), 100));
                                    db.SetParameterValue(cmdInterunitUpdate, "chvDescription", "");

                                    db.SetParameterValue(cmdInterunitUpdate, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(drk3["FAddress"]), 100));
                                    db.SetParameterValue(cmdInterunitUpdate, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Faccount"]), 100));
                                    db.SetParameterValue(cmdInterunitUpdate, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(drk3["FTaxNum"]), 100));
                                    db.SetParameterValue(cmdInterunitUpdate, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(drk3["FPostalCode"]), 100));
                                    db.SetParameterValue(cmdInterunitUpdate, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(drk3["Fbank"]), 100));

                                    db.ExecuteNonQuery(cmdInterunitUpdate);

                                    // For an existing customer, the K3 contact is added only if
                                    // this customer has no contact with exactly that name.
                                    // Existing contacts are never changed or removed here.
                                    if (Utility.ConvertToStr(drk3["Fcontact"]).Length > 0)
                                    {
                                        db.SetParameterValue(cmdLinkMan, "InterunitTypeID", typeID);
                                        db.SetParameterValue(cmdLinkMan, "name", drk3["Fcontact"]);
                                        if (db.ExecuteScalar(cmdLinkMan) == null)
                                        {
                                            db.SetParameterValue(cmdLinkManInsert, "chvInterunitTypeID", typeID);
                                            db.SetParameterValue(cmdLinkManInsert, "chvName", drk3["Fcontact"]);
                                            db.ExecuteNonQuery(cmdLinkManInsert);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logs the K3 name with the exception text. Database work already
                                // done for this row is not undone.
                                errorMsg.AppendLine(string.Format("从K3到CRM同步客户【{0}】发生错误：{1}！", drk3["Fname"].ToString(), ex.Message));
                                continue;
                            }
                        }
                    }//从k3到crm结束
                    break;

                // Any object name other than interunit ends here with bizName still empty. This
                // message has no placeholder, so the final Format leaves it as it is.
                default:
                    ErrMsg = "不支持该类型数据同步";
                    break;

            }//客户结束

            // When any row failed, the summary is replaced with a direction-specific header
            // containing {0}, followed by the collected lines. ErrCode becomes -1 even if other
            // rows succeeded.
            if (errorMsg.Length > 0)
            {
                if (Direction == 0)
                {
                    // Braces in the collected text are doubled so that the final string.Format
                    // treats them as literal text. For example, a customer named A{1} is logged as
                    // A{{1}} here and comes out as A{1}, instead of making Format throw a
                    // FormatException.
                    ErrMsg = "从CRM到K3同步完成，下列{0}同步发生错误：" + errorMsg.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    ErrMsg = "从K3到CRM同步完成，下列{0}同步发生错误：" + errorMsg.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                ErrCode = -1;
            }

            // Fills {0} with bizName, for example 客户 in the interunit case. Messages without a
            // placeholder pass through unchanged, apart from any doubled braces collapsing back to
            // single ones.
            ErrMsg = string.Format(ErrMsg, bizName);
        }

        /// <summary>
        /// 检查金蝶K3的产品版本是否兼容此接口
        /// </summary>
        /// <param name="ErrMsg">错误消息</param>
        /// <returns>兼容返回true 不兼容返回false</returns>
        public bool ProductVerIsOK(out string ErrMsg)
        {
            // ErrMsg stays empty when the check passes.
            ErrMsg = "";

            try
            {
                // The only test is whether dbo.t_Organization exists as a user table. A K3
                // database that has t_Supplier but no t_Organization is rejected, even though
                // Synchronization can also target other table names.
                object obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[t_Organization]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
                // ExecuteScalar returns null when the query yields no row, meaning the table is
                // absent.
                if (obj == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的K3版数据库!";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Connection and query errors are not rethrown. They are reported through ErrMsg
                // with a false result, the same way as a missing table.
                ErrMsg = "发生错误：" + ex.Message;
                return false;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        private static string SqlText(object value)
        {
            // Doubles single quotes so a value can sit inside a '...' SQL literal. For example,
            // O'Neil becomes O''Neil. Null gives an empty string, and DBNull.Value also ends up as
            // an empty string through its ToString.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 取得K3表的带方括号的完整名称
        /// </summary>
        private string QuoteErpTable(string name)
        {
            // Resolves the name with OBJECT_ID and rebuilds it from sys.objects as a
            // schema-qualified, QUOTENAME-bracketed name. For example, t_Supplier in schema dbo
            // becomes [dbo].[t_Supplier]. The name is bound as a parameter, so it is never
            // concatenated into this query.
            DbCommand cmd = erpdb.GetSqlStringCommand("SELECT QUOTENAME(SCHEMA_NAME(schema_id)) + '.' + QUOTENAME(name) FROM sys.objects WHERE object_id = OBJECT_ID(@Name)");
            erpdb.AddInParameter(cmd, "Name", DbType.String, name);
            object quoted = erpdb.ExecuteScalar(cmd);
            // When the name resolves to no object, OBJECT_ID gives NULL and the query returns no
            // row, so ExecuteScalar yields null. A DBNull result is treated the same way.
            if (quoted == null || quoted == DBNull.Value)
            {
                // Fallback quoting: the name is wrapped in brackets, with any closing bracket
                // doubled, and null is treated as empty. For example, a]b becomes [a]]b], and a
                // null name becomes [].
                return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
            }
            return quoted.ToString();
        }

        /// <summary>
        /// Builds a one-character-per-input-character code from a string, used as the help code in
        /// the K3 writes. Spaces, line breaks and backslashes are removed first. Printable ASCII is
        /// then kept as is, and every other character is mapped through GetPYChar.
        /// </summary>
        public string GetPYString(string str)
        {
            string tempStr = "";
            try
            {
                // Removes spaces, line feeds, carriage returns and backslashes before mapping. For
                // example, "A B\r\n1" becomes "AB1". A null argument throws here and is caught
                // below.
                str = str.Replace(" ", "").Replace("\n", "").Replace("\r", "").Replace("\\","");
                foreach (char c in str)
                {
                    // Keeps the printable ASCII range 0x21 '!' to 0x7E '~' unchanged. Space (0x20)
                    // has already been removed, so it never reaches this check.
                    if ((int)c >= 0x21 && (int)c <= 0x7e)
                    {
                        tempStr += c.ToString();
                    }
                    else
                    {
                        // Each remaining character contributes exactly one character from
                        // GetPYChar, so the result's length equals the length of the stripped
                        // input.
                        tempStr += GetPYChar(c.ToString());
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including one from a null argument or from the encoding lookup,
                // produces an empty result rather than propagating.
                tempStr = "";
            }

            return tempStr;
        }

        /// <summary>
        /// Maps one character to a single lowercase letter or "*". It does this by encoding the
        /// character as GB2312, combining the first two bytes into one number, and finding the
        /// first threshold in an ascending ladder that the number is below.
        /// </summary>
        public string GetPYChar(string c)
        {
            byte[] array;
            // ASCII characters encode to one byte. Characters outside GB2312 are replaced by the
            // encoding's default one-byte '?' fallback. Either way the array is shorter than two
            // bytes, and the result is "*".
            array = System.Text.Encoding.GetEncoding("GB2312").GetBytes(c);
            if (array.Length < 2)
            {
                return "*";
            }
            // The first byte is the high part and the second the low part, and any further bytes
            // are ignored. For example, bytes 0xB0 0xA1 give 176 × 256 + 161 = 45217. That is not
            // below 45217 but is below 45253, so the result is "a".
            int i = array[0] * 256 + array[1];

            // The thresholds rise strictly, so the first bound that i is below decides the letter.
            // Values below 45217 give "*". The ladder jumps from h to j, from t to w, and has no
            // branch for i, u or v, so those three letters are never returned.
            if (i < 45217)
            {
                return "*";
            }
            if (i < 45253)
            {
                return "a";
            }
            if (i < 45761)
            {
                return "b";
            }
            if (i < 46318)
            {
                return "c";
            }
            if (i < 46826)
            {
                return "d";
            }
            if (i < 47010)
            {
                return "e";
            }
            if (i < 47297)
            {
                return "f";
            }
            if (i < 47614)
            {
                return "g";
            }
            if (i < 48119)
            {
                return "h";
            }
            if (i < 49062)
            {
                return "j";
            }
            if (i < 49324)
            {
                return "k";
            }
            if (i < 49896)
            {
                return "l";
            }
            if (i < 50371)
            {
                return "m";
            }
            if (i < 50614)
            {
                return "n";
            }
            if (i < 50622)
            {
                return "o";
            }
            if (i < 50906)
            {
                return "p";
            }
            if (i < 51387)
            {
                return "q";
            }
            if (i < 51446)
            {
                return "r";
            }
            if (i < 52218)
            {
                return "s";
            }
            if (i < 52698)
            {
                return "t";
            }
            if (i < 52980)
            {
                return "w";
            }
            if (i < 53689)
            {
                return "x";
            }
            if (i < 54481)
            {
                return "y";
            }
            if (i < 55290)
            {
                return "z";
            }

            // Values of 55290 and above fall past the last threshold and, like the low range, give
            // "*".
            return "*";
        }
        #endregion
    }
}
