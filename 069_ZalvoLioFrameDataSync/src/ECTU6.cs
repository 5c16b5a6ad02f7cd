/*
 * Copies customer and vendor records ("interunit") and commodity records between a CRM database
 * and an ERP database, and checks that the ERP connection has the expected schema. The constructor
 * creates one SqlDatabase per side. Synchronization then branches on the lower-cased object kind
 * and on Direction: 0 pushes CRM rows into the ERP Customer, Vendor or Inventory tables, 1 pulls
 * ERP rows into CRM through CRM stored procedures, and any other value does no work. Rows are
 * handled one at a time, so most per-row failures become a line in a StringBuilder and the loop
 * moves on. Those lines decide ErrMsg and ErrCode at the end. Rows pushed to the ERP side get an
 * updateTime stamp in CRM, so later runs pick up only rows modified after the last push.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data;
using System.Data.Common;
using ZalvoLio.Frame.Common;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Implements IDataSync for one CRM/ERP pair. The only instance state is the two Database
    /// handles. Each call to Synchronization builds its commands afresh, so nothing passes from one
    /// call to the next except those two handles.
    /// </summary>
    public class ECTU6 : IDataSync
    {
        /// <summary>
        /// Name of the ERP side. It is used only to compose the user-facing messages in
        /// Synchronization and ProductVerIsOK.
        /// </summary>
        private const string SOFT_NAME = "U6";
        /// <summary>
        /// Name of the CRM side, likewise used only inside the direction and error texts.
        /// </summary>
        private const string CRM_NAME = "CRM";

        /// <summary>
        /// Handle on the CRM database. Every CRM_ table query, the spCRM_ stored procedures and the
        /// updateTime stamps go through it.
        /// </summary>
        private Database db;
        /// <summary>
        /// Handle on the ERP database that holds the Customer, Vendor and Inventory tables. The
        /// per-row lookups and inserts against those tables use this handle.
        /// </summary>
        private Database erpdb;

        private static List<string> supportVer = new List<string>();
 
        /// <summary>
        /// The first argument feeds db (CRM tables) and the second feeds erpdb (ERP tables).
        /// Swapping them sends every CRM_ query to the ERP database. ProductVerIsOK only looks at
        /// erpdb, so it would not notice the swap if the CRM database also had an Inventory table.
        /// </summary>
        public ECTU6( string crmconstr, string erpconstr)
        {
            db = new SqlDatabase(crmconstr);
            erpdb = new SqlDatabase(erpconstr);
        }

        /// <summary>
        /// Turns any value into text that can sit inside a single-quoted T-SQL literal by doubling
        /// each single quote. For example, O'Neil becomes O''Neil, which SQL Server reads back as
        /// O'Neil. Convert.ToString returns an empty string for both null and DBNull, so a missing
        /// column becomes '' rather than NULL in the generated SQL. Values spliced without this
        /// helper, such as the commodity price and the date strings, reach the SQL text as their
        /// plain ToString output.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        #region 同步数据
        #region IDataSync 成员

        /// <summary>
        /// strObject picks the record kind ("interunit" or "commodity", in any letter case) and
        /// Direction picks the flow. crmTypeid names the CRM style and erpTypeid the ERP node.
        /// ErrCode ends at 0 unless a row failed or the commodity target node is missing; in those
        /// cases it is -1. ErrMsg carries either a completion text or the collected failures.
        /// Exceptions raised by steps outside the per-row try blocks, such as the initial selects
        /// and the per-row name lookups, are not caught here and reach the caller.
        /// </summary>
        public void Synchronization(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode,int syncvip)
        {
            ErrCode = 0;
            // The default message assumes success for the chosen direction. Early exits overwrite
            // it with their own text, and the tail replaces it whenever ErrInfo is non-empty.
            if (Direction == 0)
            {
                ErrMsg = "从" + CRM_NAME + "到" + SOFT_NAME + "数据同步完成";
            }
            else
            {
                ErrMsg = "从" + SOFT_NAME + "到" + CRM_NAME + "数据同步完成";
            }
            // An empty department falls back to a fixed code. Dep reaches only the chvDepartment
            // parameters of the CRM add procedures in the ERP-to-CRM branches; the CRM-to-ERP
            // branches ignore it.
            if (string.IsNullOrEmpty(Dep))
            {
                Dep = "001";
            }

            // Collects one line per failed or rejected row, appended from the catch blocks and the
            // duplicate-code check. At the end, its length alone decides whether the run reports
            // errors.
            StringBuilder ErrInfo = new StringBuilder();
            // These commands and datasets are declared once and mean different things in different
            // branches. For example, cmd3 is a Customer UPDATE in the CRM-to-ERP interunit branch
            // but spCRM_LinkManAdd in the reverse branch, and cmd1 is an ERP select in one place
            // and a CRM linkman lookup in another. Read the branch's own assignment before relying
            // on one of them.
            DbCommand cmd = null, cmd1 = null, cmd2 = null, cmd3 = null, cmd4 = null, cmd5 = null, cmdu = null,cmdLink=null,cmdUpU6=null;
            DbCommand ERPCmd = null, ERPCmd2 = null, ERPCmd3 = null, ERPCmd4 = null, ERPCmd5 = null, ERPCmd6 = null;
            DataSet ERPData = null, ds = null, ds1 = null, ds2 = null, ds7 = null, ds3 = null;
            object cusid = null, venid = null, inventid = null, Classification1 = null, Classification2 = null, Classification3 = null, Classification4 = null, Classification6 = null,
                Classification7, Classification8, Classification5, Linkman, getval;
            int retValue = 0;
            // strCommand is the record-kind word that the final string.Format puts into {0}. It
            // stays empty when the kind is not supported.
            string strCommand = "", venOrcus = "", venOrcusName="", sqlText = "";
            // ToLower is what makes the kind match case-insensitive. A null strObject throws here,
            // before any database work.
            string strObj = strObject.ToLower();
            switch (strObj)
            {
                case "interunit":
                    strCommand = "客户";
                        // Interunit sync needs an ERP node. Without one the method returns at
                        // once, keeping the default success message and ErrCode 0.
                        if (string.IsNullOrEmpty(erpTypeid))
                        {
                            return;
                        }
                        // erpTypeid is read as prefix_code. A C before the first underscore
                        // selects the Customer table and its name column; anything else selects
                        // Vendor. For C_01 the table is Customer and 01 is the code used later as
                        // the class or vendor code. An id without an underscore passes this test,
                        // but every later Split('_')[1] then throws IndexOutOfRangeException.
                        if (erpTypeid.Split('_')[0] == "C")
                        {
                            venOrcus = "Customer";
                            venOrcusName = "cCusName";
                        }
                        else
                        {
                            venOrcus = "Vendor";
                            venOrcusName = "cvenName";
                        }

                    // Only Direction 0 and 1 have cases. Any other value skips all interunit work
                    // and ends with the default message and ErrCode 0.
                    switch (Direction)
                    {
                        case 0:
                            // Selects CRM interunits of the requested style that are not deleted,
                            // that are audited when their style requires auditing, and that are
                            // pending. The CASE lets every row through when the style's IsAudit is
                            // 0. A row is pending when it was never pushed (updateTime null) or
                            // was modified after the last push (updateTime older than ModifyDate).
                            // The stamp written by cmdUpU6 after a successful insert takes a row
                            // out of this set until it is edited again.
                            cmd = db.GetSqlStringCommand(@"SELECT  a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                          ");
                            db.AddInParameter(cmd, "Style", DbType.AnsiString, crmTypeid);

                            ds = db.ExecuteDataSet(cmd);
                            // Finding nothing pending is not an error. ErrCode stays 0 and the
                            // message says there is no customer data to sync.
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                                ErrCode = 0;
                                return;
                            }
                            // Prepared once and re-run for each row. It fetches a single linkman
                            // of the current interunit, ordered by DefaultLinkMan descending so a
                            // linkman flagged as default comes first. Only that linkman's name is
                            // used, as the contact person of the ERP record.
                            cmdLink = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                            db.AddInParameter(cmdLink, "InterunitTypeID", DbType.AnsiString);
                            // Stamps updateTime with the CRM server's clock. It runs only after
                            // the ERP insert has returned without an exception, so a failed row
                            // stays pending and is tried again on the next run.
                            cmdUpU6 = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(cmdUpU6, "TypeID", DbType.AnsiString);

                            // Table and column names are spliced in from venOrcus and
                            // venOrcusName, which only ever hold one of two fixed pairs, while the
                            // searched value goes in as a parameter. ERPCmd finds an ERP record
                            // with the same name and ERPCmd2 one with the same code. Together they
                            // decide whether a row is skipped, rejected as a duplicate or
                            // inserted.
                            ERPCmd = erpdb.GetSqlStringCommand("SELECT top 1 * FROM " + venOrcus + " where " + venOrcusName + "=@FName");
                            erpdb.AddInParameter(ERPCmd, "FName", DbType.AnsiString);
                            ERPCmd2 = erpdb.GetSqlStringCommand("SELECT top 1 * FROM " + venOrcus + " where " + (venOrcus == "Customer" ? "cCusCode" : "cVenCode") + "=@Fnumber");
                            erpdb.AddInParameter(ERPCmd2, "Fnumber", DbType.AnsiString);

                            // Parameterized Customer INSERT with one @P placeholder per listed
                            // column, from @P1 to @P78. The declarations that follow add p1 to p78
                            // in that same order, each with a DbType.
                            ERPCmd3 = erpdb.GetSqlStringCommand(@"INSERT INTO  Customer (cCusCode,cCusName,cCusAbbName,cCCCode,cDCCode,cTrade,cCusAddress,cCusPostCode,cCusRegCode,cCusBank,cCusAccount,dCusDevDate,cCusLPerson,cCusEmail,cCusPerson,cCusPhone,cCusFax,cCusBP,cCusHand,cCusPPerson,iCusDisRate,cCusCreGrade,iCusCreLine,iCusCreDate,cCusPayCond,cCusOAddress,cCusOType,cCusHeadCode,cCusWhCode,cCusDepart,iARMoney,dLastDate,iLastMoney,dLRDate,iLRMoney,dEndDate,iFrequency,cCusDefine1,cCusDefine2,cCusDefine3,iCostGrade,cCreatePerson,cModifyPerson,dModifyDate,cRelVendor,cPriceGroup,cOfferGrade,iOfferRate,cCusDefine4,cCusDefine5,cCusDefine6,cCusDefine7,cCusDefine8,cCusDefine9,cCusDefine10,cCusDefine11,cCusDefine12,cCusDefine13,cCusDefine14,cCusDefine15,cCusDefine16,cInvoiceCompany,bCredit,bCreditDate,bCreditByHead,bLicenceDate,dLicenceSDate,dLicenceEDate,iLicenceADays,bBusinessDate,dBusinessSDate,dBusinessEDate,iBusinessADays,bProxy,dProxySDate,dProxyEDate,iProxyADays,cMemo) VALUES 
                               (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14,@P15,@P16,@P17,@P18,@P19,@P20,@P21,@P22,@P23,@P24,@P25,@P26,@P27,@P28,@P29,@P30,@P31,@P32,@P33,@P34,@P35,@P36,@P37,@P38,@P39,@P40,@P41,@P42,@P43,@P44,@P45,@P46,@P47,@P48,@P49,@P50,@P51,@P52,@P53,@P54,@P55,@P56,@P57,@P58,@P59,@P60,@P61,@P62,@P63,@P64,@P65,@P66,@P67,@P68,@P69,@P70,@P71,@P72,@P73,@P74,@P75,@P76,@P77,@P78)");
                            erpdb.AddInParameter(ERPCmd3, "p1", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p2", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p3", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p4", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p5", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p6", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p7", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p8", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p9", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p10", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p11", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p12", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p13", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p14", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p15", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p16", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p17", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p18", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p19", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p20", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p21", DbType.Decimal);
                            erpdb.AddInParameter(ERPCmd3, "p22", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p23", DbType.Decimal);
                            erpdb.AddInParameter(ERPCmd3, "p24", DbType.Int32);
                            erpdb.AddInParameter(ERPCmd3, "p25", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p26", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p27", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p28", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p29", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p30", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p31", DbType.Decimal);
                            erpdb.AddInParameter(ERPCmd3, "p32", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p33", DbType.Decimal);
                            erpdb.AddInParameter(ERPCmd3, "p34", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p35", DbType.Decimal);
                            erpdb.AddInParameter(ERPCmd3, "p36", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p37", DbType.Int32);
                            erpdb.AddInParameter(ERPCmd3, "p38", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p39", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p40", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p41", DbType.Int32);
                            erpdb.AddInParameter(ERPCmd3, "p42", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p43", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p44", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p45", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p46", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p47", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p48", DbType.Decimal);
                            erpdb.AddInParameter(ERPCmd3, "p49", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p50", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p51", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p52", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p53", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p54", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p55", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p56", DbType.Int32);
                            erpdb.AddInParameter(ERPCmd3, "p57", DbType.Int32);
                            erpdb.AddInParameter(ERPCmd3, "p58", DbType.Decimal);
                            erpdb.AddInParameter(ERPCmd3, "p59", DbType.Decimal);
                            erpdb.AddInParameter(ERPCmd3, "p60", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p61", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p62", DbType.AnsiString);
                            erpdb.AddInParameter(ERPCmd3, "p63", DbType.Boolean);
                            erpdb.AddInParameter(ERPCmd3, "p64", DbType.Boolean);
                            erpdb.AddInParameter(ERPCmd3, "p65", DbType.Boolean);
                            erpdb.AddInParameter(ERPCmd3, "p66", DbType.Boolean);
                            erpdb.AddInParameter(ERPCmd3, "p67", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p68", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p69", DbType.Int32);
                            erpdb.AddInParameter(ERPCmd3, "p70", DbType.Boolean);
                            erpdb.AddInParameter(ERPCmd3, "p71", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p72", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p73", DbType.Int32);
                            erpdb.AddInParameter(ERPCmd3, "p74", DbType.Boolean);
                            erpdb.AddInParameter(ERPCmd3, "p75", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p76", DbType.DateTime);
                            erpdb.AddInParameter(ERPCmd3, "p77", DbType.Int32);
                            erpdb.AddInParameter(ERPCmd3, "p78", DbType.AnsiString);
                            cmd2 = db.GetSqlStringCommand(@"INSERT INTO Vendor(cVenCode,cVenName,cVenAbbName,cVCCode,cDCCode,cTrade,cVenAddress,cVenPostCode,cVenRegCode,cVenBank,cVenAccount,dVenDevDate,cVenLPerson,cVenPhone,cVenFax,cVenEmail,cVenPerson,cVenBP,cVenHand,cVenPPerson,iVenDisRate,iVenCreGrade,iVenCreLine,iVenCreDate,cVenPayCond,cVenIAddress,cVenIType,cVenHeadCode,cVenWhCode,cVenDepart,iAPMoney,dLastDate,iLastMoney,dLRDate,iLRMoney,dEndDate,iFrequency,bVenTax,cVenDefine1,cVenDefine2,cVenDefine3,cCreatePerson,cModifyPerson,dModifyDate,cRelCustomer,cBarCode,cVenDefine4,cVenDefine5,cVenDefine6,cVenDefine7,cVenDefine8,cVenDefine9,cVenDefine10,cVenDefine11,cVenDefine12,cVenDefine13,cVenDefine14,cVenDefine15,cVenDefine16,fRegistFund,iEmployeeNum,iGradeABC,cMemo,bLicenceDate,dLicenceSDate,dLicenceEDate,iLicenceADays,bBusinessDate,dBusinessSDate,dBusinessEDate,iBusinessADays,bProxyDate,dProxySDate,dProxyEDate,iProxyADays,bPassGMP) VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14,@P15,@P16,@P17,@P18,@P19,@P20,@P21,@P22,@P23,@P24,@P25,@P26,@P27,@P28,@P29,@P30,@P31,@P32,@P33,@P34,@P35,@P36,@P37,@P38,@P39,@P40,@P41,@P42,@P43,@P44,@P45,@P46,@P47,@P48,@P49,@P50,@P51,@P52,@P53,@P54,@P55,@P56,@P57,@P58,@P59,@P60,@P61,@P62,@P63,@P64,@P65,@P66,@P67,@P68,@P69,@P70,@P71,@P72,@P73,@P74,@P75,@P76)");
                            erpdb.AddInParameter(cmd2, "p1", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p2", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p3", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p4", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p5", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p6", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p7", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p8", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p9", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p10", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p11", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p12", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p13", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p14", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p15", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p16", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p17", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p18", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p19", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p20", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p21", DbType.Decimal);
                            erpdb.AddInParameter(cmd2, "p22", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p23", DbType.Decimal);
                            erpdb.AddInParameter(cmd2, "p24", DbType.Int32);
                            erpdb.AddInParameter(cmd2, "p25", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p26", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p27", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p28", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p29", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p30", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p31", DbType.Decimal);
                            erpdb.AddInParameter(cmd2, "p32", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p33", DbType.Decimal);
                            erpdb.AddInParameter(cmd2, "p34", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p35", DbType.Decimal);
                            erpdb.AddInParameter(cmd2, "p36", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p37", DbType.Int32);
                            erpdb.AddInParameter(cmd2, "p38", DbType.Boolean);
                            erpdb.AddInParameter(cmd2, "p39", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p40", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p41", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p42", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p43", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p44", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p45", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p46", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p47", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p48", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p49", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p50", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p51", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p52", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p53", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p54", DbType.Int32);
                            erpdb.AddInParameter(cmd2, "p55", DbType.Int32);
                            erpdb.AddInParameter(cmd2, "p56", DbType.Decimal);
                            erpdb.AddInParameter(cmd2, "p57", DbType.Decimal);
                            erpdb.AddInParameter(cmd2, "p58", DbType.Decimal);
                            erpdb.AddInParameter(cmd2, "p59", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p60", DbType.Decimal);
                            erpdb.AddInParameter(cmd2, "p61", DbType.Int32);
                            erpdb.AddInParameter(cmd2, "p62", DbType.Int32);
                            erpdb.AddInParameter(cmd2, "p63", DbType.AnsiString);
                            erpdb.AddInParameter(cmd2, "p64", DbType.Boolean);
                            erpdb.AddInParameter(cmd2, "p65", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p66", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p67", DbType.Int32);
                            erpdb.AddInParameter(cmd2, "p68", DbType.Boolean);
                            erpdb.AddInParameter(cmd2, "p69", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p70", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p71", DbType.Int32);
                            erpdb.AddInParameter(cmd2, "p72", DbType.Boolean);
                            erpdb.AddInParameter(cmd2, "p73", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p74", DbType.DateTime);
                            erpdb.AddInParameter(cmd2, "p75", DbType.Int32);
                            erpdb.AddInParameter(cmd2, "p76", DbType.Boolean);

                            // Update whose SET clause takes new values from @P1 to @P77 and whose
                            // WHERE clause compares columns against @P78 onward, with several
                            // columns required to be NULL. A row changes only if it still holds
                            // every compared value. In SQL a test of the form column = @P is not
                            // true when either side is NULL, so those comparisons never match a
                            // NULL column.
                            cmd3 = erpdb.GetSqlStringCommand(@"UPDATE Customer SET cCusCode=@P1,cCusName=@P2,cCusAbbName=@P3,cCCCode=@P4,cDCCode=@P5,cTrade=@P6,cCusAddress=@P7,cCusPostCode=@P8,cCusRegCode=@P9,cCusBank=@P10,cCusAccount=@P11,dCusDevDate=@P12,cCusLPerson=@P13,cCusEmail=@P14,cCusPerson=@P15,cCusPhone=@P16,cCusFax=@P17,cCusBP=@P18,cCusHand=@P19,cCusPPerson=@P20,iCusDisRate=@P21,cCusCreGrade=@P22,iCusCreLine=@P23,iCusCreDate=@P24,cCusPayCond=@P25,cCusOAddress=@P26,cCusOType=@P27,cCusHeadCode=@P28,cCusWhCode=@P29,cCusDepart=@P30,iARMoney=@P31,dLastDate=@P32,iLastMoney=@P33,dLRDate=@P34,iLRMoney=@P35,dEndDate=@P36,iFrequency=@P37,cCusDefine1=@P38,cCusDefine2=@P39,cCusDefine3=@P40,iCostGrade=@P41,cModifyPerson=@P42,dModifyDate=@P43,cRelVendor=@P44,cPriceGroup=@P45,cOfferGrade=@P46,iOfferRate=@P47,cCusDefine4=@P48,cCusDefine5=@P49,cCusDefine6=@P50,cCusDefine7=@P51,cCusDefine8=@P52,cCusDefine9=@P53,cCusDefine10=@P54,cCusDefine11=@P55,cCusDefine12=@P56,cCusDefine13=@P57,cCusDefine14=@P58,cCusDefine15=@P59,cCusDefine16=@P60,cInvoiceCompany=@P61,bCredit=@P62,bCreditDate=@P63,bCreditByHead=@P64,bLicenceDate=@P65,dLicenceSDate=@P66,dLicenceEDate=@P67,iLicenceADays=@P68,bBusinessDate=@P69,dBusinessSDate=@P70,dBusinessEDate=@P71,iBusinessADays=@P72,bProxy=@P73,dProxySDate=@P74,dProxyEDate=@P75,iProxyADays=@P76,cMemo=@P77 WHERE cCusCode=@P78 AND cCusName=@P79 AND cCusAbbName=@P80 AND cCCCode=@P81 AND cDCCode IS NULL AND cTrade=@P82 AND cCusAddress=@P83 AND cCusPostCode IS NULL AND cCusRegCode=@P84 AND cCusBank=@P85 AND cCusAccount=@P86 AND dCusDevDate=@P87 AND cCusLPerson=@P88 AND cCusEmail=@P89 AND cCusPerson=@P90 AND cCusPhone=@P91 AND cCusFax=@P92 AND cCusBP IS NULL AND cCusHand=@P93 AND cCusPPerson IS NULL AND iCusDisRate=@P94 AND cCusCreGrade IS NULL AND iCusCreLine=@P95 AND iCusCreDate=@P96 AND cCusPayCond IS NULL AND cCusOAddress IS NULL AND cCusOType IS NULL AND cCusHeadCode=@P97 AND cCusWhCode IS NULL AND cCusDepart IS NULL AND iARMoney=@P98 AND dLastDate IS NULL AND iLastMoney=@P99 AND dLRDate IS NULL AND iLRMoney=@P100 AND dEndDate IS NULL AND iFrequency=@P101 AND cCusDefine1 IS NULL AND cCusDefine2 IS NULL AND cCusDefine3 IS NULL AND iCostGrade=@P102 AND cModifyPerson=@P103 AND dModifyDate=@P104 AND cRelVendor IS NULL AND cPriceGroup IS NULL AND cOfferGrade IS NULL AND iOfferRate IS NULL AND cCusDefine4 IS NULL AND cCusDefine5 IS NULL AND cCusDefine6 IS NULL AND cCusDefine7 IS NULL AND cCusDefine8 IS NULL AND cCusDefine9 IS NULL AND cCusDefine10 IS NULL AND cCusDefine11 IS NULL AND cCusDefine12 IS NULL AND cCusDefine13 IS NULL AND cCusDefine14 IS NULL AND cCusDefine15 IS NULL AND cCusDefine16 IS NULL AND cInvoiceCompany=@P105 AND bCredit=@P106 AND bCreditDate=@P107 AND bCreditByHead=@P108 AND bLicenceDate=@P109 AND dLicenceSDate IS NULL AND dLicenceEDate IS NULL AND iLicenceADays IS NULL AND bBusinessDate=@P110 AND dBusinessSDate IS NULL AND dBusinessEDate IS NULL AND iBusinessADays IS NULL AND bProxy=@P111 AND dProxySDate IS NULL AND dProxyEDate IS NULL AND iProxyADays IS NULL AND cMemo=@P112");
                            // Declared in placeholder order: the first group carries the values
                            // written by SET and the later group carries the values that the WHERE
                            // clause compares against.
                            erpdb.AddInParameter(cmd3, "p1", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p2", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p3", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p4", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p5", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p6", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p7", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p8", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p9", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p10", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p11", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p12", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p13", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p14", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p15", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p16", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p17", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p18", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p19", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p20", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p21", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p22", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p23", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p24", DbType.Int32);
                            erpdb.AddInParameter(cmd3, "p25", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p26", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p27", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p28", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p29", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p30", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p31", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p32", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p33", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p34", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p35", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p36", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p37", DbType.Int32);
                            erpdb.AddInParameter(cmd3, "p38", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p39", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p40", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p41", DbType.Int32);
                            erpdb.AddInParameter(cmd3, "p42", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p43", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p44", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p45", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p46", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p47", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p48", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p49", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p50", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p51", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p52", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p53", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p54", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p55", DbType.Int32);
                            erpdb.AddInParameter(cmd3, "p56", DbType.Int32);
                            erpdb.AddInParameter(cmd3, "p57", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p58", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p59", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p60", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p61", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p62", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p63", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p64", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p65", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p66", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p67", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p68", DbType.Int32);
                            erpdb.AddInParameter(cmd3, "p69", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p70", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p71", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p72", DbType.Int32);
                            erpdb.AddInParameter(cmd3, "p73", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p74", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p75", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p76", DbType.Int32);
                            erpdb.AddInParameter(cmd3, "p77", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p78", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p79", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p80", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p81", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p83", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p83", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p84", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p85", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p86", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p87", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p88", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p89", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p90", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p91", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p92", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p93", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p94", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p95", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p96", DbType.Int32);
                            erpdb.AddInParameter(cmd3, "p97", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p98", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p99", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p100", DbType.Decimal);
                            erpdb.AddInParameter(cmd3, "p101", DbType.Int32);
                            erpdb.AddInParameter(cmd3, "p102", DbType.Int32);
                            erpdb.AddInParameter(cmd3, "p103", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p104", DbType.DateTime);
                            erpdb.AddInParameter(cmd3, "p105", DbType.AnsiString);
                            erpdb.AddInParameter(cmd3, "p106", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p107", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p108", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p108", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p110", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p111", DbType.Boolean);
                            erpdb.AddInParameter(cmd3, "p112", DbType.AnsiString);

                            // Vendor form of the same pattern: SET takes @P1 to @P75, and the
                            // WHERE clause compares columns against @P76 onward plus a set of IS
                            // NULL checks.
                            cmd4 = erpdb.GetSqlStringCommand(@"UPDATE Vendor SET cVenCode=@P1,cVenName=@P2,cVenAbbName=@P3,cVCCode=@P4,cDCCode=@P5,cTrade=@P6,cVenAddress=@P7,cVenPostCode=@P8,cVenRegCode=@P9,cVenBank=@P10,cVenAccount=@P11,dVenDevDate=@P12,cVenLPerson=@P13,cVenPhone=@P14,cVenFax=@P15,cVenEmail=@P16,cVenPerson=@P17,cVenBP=@P18,cVenHand=@P19,cVenPPerson=@P20,iVenDisRate=@P21,iVenCreGrade=@P22,iVenCreLine=@P23,iVenCreDate=@P24,cVenPayCond=@P25,cVenIAddress=@P26,cVenIType=@P27,cVenHeadCode=@P28,cVenWhCode=@P29,cVenDepart=@P30,iAPMoney=@P31,dLastDate=@P32,iLastMoney=@P33,dLRDate=@P34,iLRMoney=@P35,dEndDate=@P36,iFrequency=@P37,bVenTax=@P38,cVenDefine1=@P39,cVenDefine2=@P40,cVenDefine3=@P41,cModifyPerson=@P42,dModifyDate=@P43,cRelCustomer=@P44,cBarCode=@P45,cVenDefine4=@P46,cVenDefine5=@P47,cVenDefine6=@P48,cVenDefine7=@P49,cVenDefine8=@P50,cVenDefine9=@P51,cVenDefine10=@P52,cVenDefine11=@P53,cVenDefine12=@P54,cVenDefine13=@P55,cVenDefine14=@P56,cVenDefine15=@P57,cVenDefine16=@P58,fRegistFund=@P59,iEmployeeNum=@P60,iGradeABC=@P61,cMemo=@P62,bLicenceDate=@P63,dLicenceSDate=@P64,dLicenceEDate=@P65,iLicenceADays=@P66,bBusinessDate=@P67,dBusinessSDate=@P68,dBusinessEDate=@P69,iBusinessADays=@P70,bProxyDate=@P71,dProxySDate=@P72,dProxyEDate=@P73,iProxyADays=@P74,bPassGMP=@P75 WHERE cVenCode=@P76 AND cVenName=@P77 AND cVenAbbName=@P78 AND cVCCode=@P79 AND cDCCode IS NULL AND cTrade=@P80 AND cVenAddress=@P81 AND cVenPostCode=@P82 AND cVenRegCode=@P83 AND cVenBank=@P84 AND cVenAccount=@P85 AND dVenDevDate=@P86 AND cVenLPerson=@P87 AND cVenPhone=@P88 AND cVenFax IS NULL AND cVenEmail=@P89 AND cVenPerson=@P90 AND cVenBP IS NULL AND cVenHand=@P91 AND cVenPPerson IS NULL AND iVenDisRate=@P92 AND iVenCreGrade IS NULL AND iVenCreLine=@P93 AND iVenCreDate=@P94 AND cVenPayCond IS NULL AND cVenIAddress IS NULL AND cVenIType IS NULL AND cVenHeadCode=@P95 AND cVenWhCode IS NULL AND cVenDepart IS NULL AND iAPMoney=@P96 AND dLastDate IS NULL AND iLastMoney=@P97 AND dLRDate IS NULL AND iLRMoney=@P98 AND dEndDate IS NULL AND iFrequency=@P99 AND bVenTax=@P100 AND cVenDefine1 IS NULL AND cVenDefine2 IS NULL AND cVenDefine3 IS NULL AND cModifyPerson=@P101 AND dModifyDate=@P102 AND cRelCustomer IS NULL AND cBarCode IS NULL AND cVenDefine4 IS NULL AND cVenDefine5 IS NULL AND cVenDefine6 IS NULL AND cVenDefine7 IS NULL AND cVenDefine8 IS NULL AND cVenDefine9 IS NULL AND cVenDefine10 IS NULL AND cVenDefine11 IS NULL AND cVenDefine12 IS NULL AND cVenDefine13 IS NULL AND cVenDefine14 IS NULL AND cVenDefine15 IS NULL AND cVenDefine16 IS NULL AND fRegistFund=@P103 AND iEmployeeNum IS NULL AND iGradeABC=@P104 AND cMemo=@P105 AND bLicenceDate=@P106 AND dLicenceSDate IS NULL AND dLicenceEDate IS NULL AND iLicenceADays IS NULL AND bBusinessDate=@P107 AND dBusinessSDate IS NULL AND dBusinessEDate IS NULL AND iBusinessADays IS NULL AND bProxyDate=@P108 AND dProxySDate IS NULL AND dProxyEDate IS NULL AND iProxyADays IS NULL AND bPassGMP=@P109");
                            erpdb.AddInParameter(cmd4, "p1", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p2", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p3", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p4", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p5", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p6", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p7", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p8", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p9", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p10", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p11", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p12", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p13", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p14", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p15", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p16", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p17", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p18", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p19", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p21", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p22", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p23", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p24", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p25", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p26", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p27", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p28", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p29", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p30", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p31", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p32", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p33", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p34", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p35", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p36", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p37", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p38", DbType.Boolean);
                            erpdb.AddInParameter(cmd4, "p39", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p40", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p41", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p42", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p43", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p44", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p45", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p46", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p47", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p48", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p49", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p50", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p51", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p52", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p53", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p54", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p55", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p56", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p57", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p58", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p59", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p60", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p61", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p62", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p63", DbType.Boolean);
                            erpdb.AddInParameter(cmd4, "p64", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p65", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p66", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p67", DbType.Boolean);
                            erpdb.AddInParameter(cmd4, "p68", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p69", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p70", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p71", DbType.Boolean);
                            erpdb.AddInParameter(cmd4, "p72", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p73", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p74", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p75", DbType.Boolean);
                            erpdb.AddInParameter(cmd4, "p76", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p77", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p78", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p79", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p80", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p81", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p82", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p83", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p84", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p85", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p86", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p87", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p88", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p89", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p90", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p91", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p92", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p93", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p94", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p95", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p96", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p97", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p98", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p99", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p100", DbType.Boolean);
                            erpdb.AddInParameter(cmd4, "p101", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p102", DbType.DateTime);
                            erpdb.AddInParameter(cmd4, "p103", DbType.Decimal);
                            erpdb.AddInParameter(cmd4, "p104", DbType.Int32);
                            erpdb.AddInParameter(cmd4, "p105", DbType.AnsiString);
                            erpdb.AddInParameter(cmd4, "p106", DbType.Boolean);
                            erpdb.AddInParameter(cmd4, "p107", DbType.Boolean);
                            erpdb.AddInParameter(cmd4, "p108", DbType.Boolean);
                            erpdb.AddInParameter(cmd4, "p109", DbType.Boolean);


                            // For each pending CRM row: resolve the linkman name, skip the row if
                            // its name already exists in the ERP table, reject it if its
                            // SerialNumber is already an ERP code, otherwise insert it and stamp
                            // it. A row skipped because its name exists is not stamped, so it
                            // keeps matching the pending query on every later run until it is
                            // edited.
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                // The linkman lookup parameter is overwritten on each iteration.
                                // When the interunit has no linkman, getval is an empty string and
                                // the ERP contact column receives ''.
                                db.SetParameterValue(cmdLink, "InterunitTypeID", dr["TypeID"]);
                                ds1 = db.ExecuteDataSet(cmdLink);
                                if (ds1 != null && ds1.Tables.Count != 0 && ds1.Tables[0].Rows.Count != 0)
                                {
                                    // Only the first linkman's name is used, passed through
                                    // FunCommon.GetByteString with 50 as its length argument.
                                    getval = FunCommon.GetByteString(ds1.Tables[0].Rows[0]["name"], 50);
                                }
                                else
                                {
                                    getval = string.Empty;
                                }
                                // Exact-name match in the chosen ERP table. This query and the
                                // code check below run outside any try block, so a failure here
                                // ends the whole call instead of a single row.
                                erpdb.SetParameterValue(ERPCmd, "Fname", dr["name"]);
                                if (erpdb.ExecuteDataSet(ERPCmd).Tables[0].Rows.Count == 0)
                                {
                                    erpdb.SetParameterValue(ERPCmd2, "Fnumber", dr["SerialNumber"]);
                                    // A code clash is reported for this row and the row is left
                                    // unstamped. The name check has already passed, so this
                                    // catches an ERP record that has the same code but a different
                                    // name.
                                    if (erpdb.ExecuteDataSet(ERPCmd2).Tables[0].Rows.Count > 0)
                                    {
                                        ErrInfo.AppendLine(string.Format("从CRM到U6同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), "编号重复"));
                                        continue;
                                    }
                                    // Customer and Vendor use different column lists and mappings,
                                    // so each has its own statement text. Both stamp the CRM row
                                    // only after their insert completes.
                                    if (venOrcus == "Customer")
                                    {
                                        try
                                        {
                                            // Builds an sp_executesql call. Its statement and type
                                            // list are fixed text, and the values are literals
                                            // spliced in after them, each text value wrapped by
                                            // SqlText. SerialNumber becomes the customer code and
                                            // is reused for cCusHeadCode and cInvoiceCompany. Name
                                            // fills both the name and the abbreviation, and the
                                            // code part of erpTypeid becomes cCCCode. Field1
                                            // becomes the address, Field6 the bank and Field2 the
                                            // account. The linkman name goes to cCusPerson,
                                            // telephone to two phone columns and Description to
                                            // cMemo. Creator and modifier are a fixed literal, and
                                            // both dates are today's short date text in the
                                            // current culture's format.
                                            erpdb.ExecuteNonQuery(CommandType.Text, @"exec sp_executesql N'INSERT INTO 
                                                        Customer (cCusCode,cCusName,cCusAbbName,cCCCode,cDCCode,cTrade,cCusAddress,cCusPostCode,cCusRegCode,
                                                        cCusBank,cCusAccount,dCusDevDate,cCusLPerson,cCusEmail,cCusPerson,cCusPhone,cCusFax,cCusBP,cCusHand,
                                                        cCusPPerson,iCusDisRate,cCusCreGrade,iCusCreLine,iCusCreDate,cCusPayCond,cCusOAddress,cCusOType,
                                                        cCusHeadCode,cCusWhCode,cCusDepart,iARMoney,dLastDate,iLastMoney,dLRDate,iLRMoney,dEndDate,
                                                        iFrequency,cCusDefine1,cCusDefine2,cCusDefine3,iCostGrade,cCreatePerson,cModifyPerson,dModifyDate,
                                                        cRelVendor,cPriceGroup,cOfferGrade,iOfferRate,cCusDefine4,cCusDefine5,cCusDefine6,cCusDefine7,cCusDefine8,
                                                        cCusDefine9,cCusDefine10,cCusDefine11,cCusDefine12,cCusDefine13,cCusDefine14,cCusDefine15,cCusDefine16,
                                                        cInvoiceCompany,bCredit,bCreditDate,bCreditByHead,bLicenceDate,dLicenceSDate,dLicenceEDate,iLicenceADays,
                                                        bBusinessDate,dBusinessSDate,dBusinessEDate,iBusinessADays,bProxy,dProxySDate,dProxyEDate,iProxyADays,cMemo)
                                                        VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14,@P15,@P16,@P17,@P18,@P19,@P20,@P21,@P22,@P23,@P24,@P25,
                                                        @P26,@P27,@P28,@P29,@P30,@P31,@P32,@P33,@P34,@P35,@P36,@P37,@P38,@P39,@P40,@P41,@P42,@P43,@P44,@P45,@P46,@P47,@P48,@P49,@P50,
                                                        @P51,@P52,@P53,@P54,@P55,@P56,@P57,@P58,@P59,@P60,@P61,@P62,@P63,@P64,@P65,@P66,@P67,@P68,@P69,@P70,@P71,@P72,@P73,@P74,@P75,
                                                        @P76,@P77,@P78)',N'@P1 varchar(3),@P2 varchar(7),@P3 varchar(7),@P4 varchar(2),@P5 varchar(2),@P6 varchar(4),@P7 varchar(4),
                                                        @P8 varchar(1),@P9 varchar(4),@P10 varchar(8),@P11 varchar(4),@P12 datetime,@P13 varchar(1),@P14 varchar(1),@P15 varchar(6),@P16 varchar(7),
                                                        @P17 varchar(1),@P18 varchar(1),@P19 varchar(10),@P20 varchar(1),@P21 float,@P22 varchar(1),@P23 float,@P24 int,@P25 varchar(1),@P26 varchar(1),
                                                        @P27 varchar(1),@P28 varchar(3),@P29 varchar(1),@P30 varchar(1),@P31 float,@P32 datetime,@P33 float,@P34 datetime,@P35 float,@P36 datetime,@P37 
                                                        int,@P38 varchar(1),@P39 varchar(1),@P40 varchar(1),@P41 smallint,@P42 varchar(4),@P43 varchar(4),@P44 datetime,@P45 varchar(1),@P46 varchar(1),@P47 
                                                        varchar(1),@P48 float,@P49 varchar(1),@P50 varchar(1),@P51 varchar(1),@P52 varchar(1),@P53 varchar(1),@P54 varchar(1),@P55 varchar(1),@P56 int,@P57 int,
                                                        @P58 float,@P59 float,@P60 datetime,@P61 datetime,@P62 varchar(3),@P63 bit,@P64 bit,@P65 bit,@P66 bit,@P67 datetime,@P68 datetime,@P69 int,@P70 bit,@P71 
                                                        datetime,@P72 datetime,@P73 int,@P74 bit,@P75 datetime,@P76 datetime,@P77 int,@P78 varchar(4)','" + SqlText(dr["SerialNumber"]) + "','" + SqlText(dr["Name"]) + @"','" + SqlText(dr["Name"]) + @"','" + SqlText(erpTypeid.Split('_')[1]) + @"',NULL,
                                                        '行业','" + SqlText(dr["Field1"]) + "',NULL,'税号','" + SqlText(dr["Field6"]) + @"','" + SqlText(dr["Field2"]) + "','" + DateTime.Now.ToShortDateString() + @"',NULL,NULL,'"+SqlText(getval)+@"','" + SqlText(dr["telephone"]) + @"',NULL,NULL,'" + SqlText(dr["telephone"]) + @"',NULL,0,NULL,
                                                        0,0,'" + SqlText(dr["fax"]) + @"',NULL,NULL,'" + SqlText(dr["SerialNumber"]) + @"',NULL,NULL,0,NULL,0,NULL,0,NULL,0,NULL,NULL,NULL,-1,'demo','demo','" + DateTime.Now.ToShortDateString() + @"',NULL,NULL,NULL,NULL,
                                                        NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,'" + SqlText(dr["SerialNumber"]) + @"',0,0,0,0,NULL,NULL,NULL,0,NULL,NULL,NULL,0,NULL,NULL,NULL,'" + SqlText(dr["description"]) + "'");

                                            // Runs only if the insert returned without throwing.
                                            // If the stamp itself fails, the catch still logs the
                                            // row even though the ERP record now exists. The next
                                            // run then finds that record by name and skips the
                                            // row.
                                            db.SetParameterValue(cmdUpU6, "TypeID", dr["TypeID"]);
                                            db.ExecuteNonQuery(cmdUpU6);
                                        }
                                        catch (Exception eSelTable)
                                        {
                                            // The row's name and the exception text go into
                                            // ErrInfo, and the loop moves on to the next CRM row.
                                            ErrInfo.AppendLine(string.Format("从CRM到U6同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), eSelTable.Message));
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Vendor insert built the same way. SerialNumber
                                            // becomes cVenCode and cVenHeadCode, and Name fills
                                            // the name and the abbreviation. The code part of
                                            // erpTypeid becomes cVCCode. Field1 becomes the
                                            // address, Field6 the bank and Field2 the account.
                                            // Telephone fills cVenPhone and cVenHand, while fax
                                            // and email go to their own columns. The linkman name
                                            // goes to cVenPerson and Description to cMemo. Dates
                                            // are today's short date text, and creator and
                                            // modifier are a fixed literal.
                                            erpdb.ExecuteNonQuery(CommandType.Text, @"
                                                exec sp_executesql N'INSERT INTO Vendor (cVenCode,cVenName,cVenAbbName,cVCCode,cDCCode,cTrade,cVenAddress,
                                                cVenPostCode,cVenRegCode,cVenBank,cVenAccount,dVenDevDate,cVenLPerson,cVenPhone,cVenFax,cVenEmail,cVenPerson,cVenBP,
                                                cVenHand,cVenPPerson,iVenDisRate,iVenCreGrade,iVenCreLine,iVenCreDate,cVenPayCond,cVenIAddress,cVenIType,cVenHeadCode,
                                                cVenWhCode,cVenDepart,iAPMoney,dLastDate,iLastMoney,dLRDate,iLRMoney,dEndDate,iFrequency,bVenTax,cVenDefine1,cVenDefine2,
                                                cVenDefine3,cCreatePerson,cModifyPerson,dModifyDate,cRelCustomer,cBarCode,cVenDefine4,cVenDefine5,cVenDefine6,cVenDefine7,
                                                cVenDefine8,cVenDefine9,cVenDefine10,cVenDefine11,cVenDefine12,cVenDefine13,cVenDefine14,cVenDefine15,cVenDefine16,
                                                fRegistFund,iEmployeeNum,iGradeABC,cMemo,bLicenceDate,dLicenceSDate,dLicenceEDate,iLicenceADays,bBusinessDate,
                                                dBusinessSDate,dBusinessEDate,iBusinessADays,bProxyDate,dProxySDate,dProxyEDate,iProxyADays,bPassGMP) VALUES 
                                                (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14,@P15,@P16,@P17,@P18,@P19,@P20,@P21,@P22,@P23,@P24,
                                                @P25,@P26,@P27,@P28,@P29,@P30,@P31,@P32,@P33,@P34,@P35,@P36,@P37,@P38,@P39,@P40,@P41,@P42,@P43,@P44,@P45,@P46,
                                                @P47,@P48,@P49,@P50,@P51,@P52,@P53,@P54,@P55,@P56,@P57,@P58,@P59,@P60,@P61,@P62,@P63,@P64,@P65,@P66,@P67,@P68,
                                                @P69,@P70,@P71,@P72,@P73,@P74,@P75,@P76)',N'@P1 varchar(13),@P2 varchar(9),@P3 varchar(9),@P4 varchar(2),
                                                @P5 varchar(1),@P6 varchar(4),@P7 varchar(4),@P8 varchar(1),@P9 varchar(4),@P10 varchar(4),@P11 varchar(4),
                                                @P12 datetime,@P13 varchar(4),@P14 varchar(4),@P15 varchar(4),@P16 varchar(5),@P17 varchar(6),@P18 varchar(1),
                                                @P19 varchar(4),@P20 varchar(1),@P21 float,@P22 varchar(1),@P23 float,@P24 int,@P25 varchar(1),@P26 varchar(1),
                                                @P27 varchar(1),@P28 varchar(13),@P29 varchar(1),@P30 varchar(1),@P31 float,@P32 datetime,@P33 float,@P34 datetime,
                                                @P35 float,@P36 datetime,@P37 int,@P38 bit,@P39 varchar(1),@P40 varchar(1),@P41 varchar(1),@P42 varchar(4),
                                                @P43 varchar(4),@P44 datetime,@P45 varchar(1),@P46 varchar(1),@P47 varchar(1),@P48 varchar(1),@P49 varchar(1),
                                                @P50 varchar(1),@P51 varchar(1),@P52 varchar(1),@P53 varchar(1),@P54 int,@P55 int,@P56 float,@P57 float,@P58 datetime,
                                                @P59 datetime,@P60 float,@P61 int,@P62 smallint,@P63 varchar(4),@P64 bit,@P65 datetime,@P66 datetime,@P67 int,
                                                @P68 bit,@P69 datetime,@P70 datetime,@P71 int,@P72 bit,@P73 datetime,@P74 datetime,@P75 int,@P76 bit','" + SqlText(dr["SerialNumber"]) + "',\r\n                                                '"
                                                + SqlText(dr["name"]) + "','" + SqlText(dr["name"]) + "','" + SqlText(erpTypeid.Split('_')[1]) + @"',NULL,'行业','" + SqlText(dr["Field1"]) + "',NULL,NULL,'" + SqlText(dr["Field6"]) + @"','" + SqlText(dr["Field2"]) + "','" + DateTime.Now.ToShortDateString() + @"',NULL,'" + SqlText(dr["telephone"]) + @"','" + SqlText(dr["fax"]) + @"',
                                                '" + SqlText(dr["email"]) + "','" + SqlText(getval) + "',NULL,'" + SqlText(dr["telephone"]) + @"',NULL,0,NULL,0,0,NULL,NULL,NULL,'" + SqlText(dr["SerialNumber"]) + @"',NULL,NULL,0,NULL,0,NULL,0,NULL,0,0,
                                                NULL,NULL,NULL,'demo','demo','" + DateTime.Now.ToShortDateString() + @"',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,
                                                NULL,NULL,NULL,NULL,NULL,-1,'" + SqlText(dr["description"]) + @"',0,NULL,NULL,NULL,0,NULL,NULL,NULL,0,NULL,NULL,NULL,0");

                                            // Same stamp as in the customer branch: the CRM row
                                            // leaves the pending set only once the vendor insert
                                            // has gone through.
                                            db.SetParameterValue(cmdUpU6, "TypeID", dr["TypeID"]);
                                            db.ExecuteNonQuery(cmdUpU6);
                                        }
                                        catch (Exception eSelTable)
                                        {
                                            // This catch has no continue of its own. The continue
                                            // after the if/else ends the iteration anyway, so the
                                            // customer and vendor paths behave the same after a
                                            // failure.
                                            ErrInfo.AppendLine(string.Format("从CRM到U6同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), eSelTable.Message));
                                        }
                                    }
                                    continue;
                                }
                            }
                            break;
                        case 1:
                            // ERP to CRM: read the ERP records for the node, then, for each one,
                            // update the CRM interunit that has the same name or create a new one.
                            // A linkman is added when the ERP record names a contact person.
                            sqlText = string.Empty;
                            // Both selects alias their columns to one shape (code, name, cAddress,
                            // postcode, regcode, bank, account, email, phone, fax, Cmemo,
                            // cCusPerson and more), so the loop reads either table the same way.
                            // Customers are taken by class code, meaning every customer under the
                            // code part of erpTypeid. The vendor select matches cVenCode, so it
                            // reads only vendors with exactly that code. The code part is quoted
                            // with SqlText, and Split('_')[1] here is outside any try block.
                            if (venOrcus == "Customer")
                            {
                                sqlText = "select cCusCode as code,cCusName as name,CCusAddress as cAddress,CCusPostCode as postcode,CCusregCode as regcode,CCusBank as bank,CCusAccount as account,CCusEmail as email,CCusPerson as person,CCusPhone as phone,CCusFax as fax,CCusHand as hand,Cmemo,cCusPerson from Customer where cCCCode='" + SqlText(erpTypeid.Split('_')[1]) + @"' ";
                            }
                            else
                            {
                                sqlText = "select  cvenCode as code ,cvenName  as name,cvenAddress as cAddress,CvenPostCode as postcode,CvenregCode as regcode,CvenBank as bank,CvenAccount as account,CvenEmail as email,CvenPerson as person,CvenPhone as phone,CvenFax as fax,CvenHand as hand,Cmemo,CvenPerson as cCusPerson from Vendor where CVenCode='" + SqlText(erpTypeid.Split('_')[1]) + @"' ";
                            }

                            cmd1 = erpdb.GetSqlStringCommand(sqlText);
                            ERPData = erpdb.ExecuteDataSet(cmd1);
                            // No ERP records under the node ends the call with ErrCode 0 and a
                            // message naming the ERP side. Nothing in CRM has been touched at this
                            // point.
                            if (ERPData == null || ERPData.Tables.Count == 0 || ERPData.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定" + SOFT_NAME + @"版点下没有数据！";
                                ErrCode = 0;
                                return;
                            }
                            // Reads the UsetempletID of the target CRM style. ExecuteScalar
                            // returns null when the style row does not exist, and that ends the
                            // call before any insert. A style row whose UsetempletID is DBNull
                            // passes this check, because DBNull is not null.
                            cmd5 = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                            db.AddInParameter(cmd5, "TypeID", DbType.AnsiString, crmTypeid);
                            getval = db.ExecuteScalar(cmd5);
                            if (getval == null)
                            {
                                ErrMsg = "指定的crm主分类不存在！";
                                ErrCode = 0;
                                return;
                            }
                            // Each lookup takes the classification with the lowest SortOrder among
                            // those belonging to the style's template. The template id is spliced
                            // as text into the WHERE clause, not bound as a parameter.
                            Classification1 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification1 where CoTempletID=" + getval.ToString() + " order by SortOrder asc");
                            Classification2 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification2 where CoTempletID=" + getval.ToString() + " order by SortOrder asc");
                            Classification3 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification3 where CoTempletID=" + getval.ToString() + " order by SortOrder asc");
                            Classification4 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification4 where CoTempletID=" + getval.ToString() + " order by SortOrder asc");
                            Classification6 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification6 where CoTempletID=" + getval.ToString() + " order by SortOrder asc");
                            Classification7 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification7 where CoTempletID=" + getval.ToString() + " order by SortOrder asc");
                            Classification8 = db.ExecuteScalar(CommandType.Text, "select top 1 typeId from CRM_InterunitClassification8 where CoTempletID=" + getval.ToString() + " order by SortOrder asc");
                            // The linkman classification with the lowest SortOrder across the
                            // whole table, bound once below as spCRM_LinkManAdd's Classification1.
                            // An empty table leaves it null.
                            Linkman = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                            Classification1 = string.Empty;
                            Classification2 = string.Empty;
                            Classification3 = string.Empty;
                            Classification4 = string.Empty;
                            Classification6 = string.Empty;
                            Classification7 = string.Empty;
                            Classification8 = string.Empty;

                            // Existing CRM interunits are matched by exact Name, not by code.
                            // ExecuteScalar returns only the first typeid, so when several
                            // interunits share a name, only the one returned first is updated.
                            cmd = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                            db.AddInParameter(cmd, "Name", DbType.AnsiString);
                            // Checks whether a linkman with that name already sits under the
                            // interunit, so the update path does not add the same contact twice.
                            cmd1 = db.GetSqlStringCommand("SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                            db.AddInParameter(cmd1, "InterunitTypeID", DbType.AnsiString);
                            db.AddInParameter(cmd1, "name", DbType.AnsiString);

                            // spCRM_InterunitAdd takes every interunit column at once. Fixed
                            // defaults are bound here, and only the ERP-derived fields are set for
                            // each row. Its integer return value reports the outcome, and
                            // chvTypeID returns the new interunit's TypeID, which is then used to
                            // attach the linkman. Enterprise Library's SqlDatabase adds the '@'
                            // prefix to parameter names that lack it, so the names written with
                            // and without '@' below bind alike.
                            cmd2 = db.GetStoredProcCommand("spCRM_InterunitAdd");
                            // Declared with ReturnValue direction so the procedure's RETURN code
                            // can be read after ExecuteNonQuery. Zero means success, and the loop
                            // gives -101 and -102 their own messages.
                            db.AddParameter(cmd2, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            db.AddInParameter(cmd2, "chvSerialNumber", DbType.AnsiString);
                            // The creator, and further down the manager, is
                            // ConstDefined.AdminTypeID. chvStyle places every new interunit under
                            // crmTypeid, and chvDepartment places it under Dep.
                            db.AddInParameter(cmd2, "chvCreatorTypeID", DbType.AnsiString, ConstDefined.AdminTypeID);
                            db.AddInParameter(cmd2, "chvName", DbType.AnsiString);
                            db.AddInParameter(cmd2, "chvTelephone", DbType.AnsiString);
                            db.AddInParameter(cmd2, "chvFax", DbType.AnsiString);
                            db.AddInParameter(cmd2, "chvEmail", DbType.AnsiString);
                            db.AddInParameter(cmd2, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(cmd2, "chvStyle", DbType.AnsiString, crmTypeid);
                            db.AddInParameter(cmd2, "c1TypeID", DbType.String, Classification1);
                            db.AddInParameter(cmd2, "c2TypeID", DbType.String, Classification2);
                            db.AddInParameter(cmd2, "c3TypeID", DbType.String, Classification3);
                            db.AddInParameter(cmd2, "c4TypeID", DbType.String, Classification4);
                            db.AddInParameter(cmd2, "c5TypeID", DbType.String);
                            db.AddInParameter(cmd2, "c6TypeID", DbType.String, Classification6);
                            db.AddInParameter(cmd2, "c7TypeID", DbType.String, Classification7);
                            db.AddInParameter(cmd2, "c8TypeID", DbType.String, Classification8);
                            db.AddInParameter(cmd2, "numDbl1", DbType.Decimal, 0);
                            db.AddInParameter(cmd2, "numDbl2", DbType.Decimal, 0);
                            db.AddInParameter(cmd2, "numDbl3", DbType.Decimal, 0);
                            db.AddInParameter(cmd2, "numDbl4", DbType.Decimal, 0);
                            db.AddInParameter(cmd2, "chvField1", DbType.AnsiString);
                            db.AddInParameter(cmd2, "chvField2", DbType.AnsiString);
                            db.AddInParameter(cmd2, "chvField3", DbType.AnsiString);
                            db.AddInParameter(cmd2, "chvField4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField5", DbType.AnsiString);
                            db.AddInParameter(cmd2, "chvField6", DbType.AnsiString);
                            db.AddInParameter(cmd2, "chvField7", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField8", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField9", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField10", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField11", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField12", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField13", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField14", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField15", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField16", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField17", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField18", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField19", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField20", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField21", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField22", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField23", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField24", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField25", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField26", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField27", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField28", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField29", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField30", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField31", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField32", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField33", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField34", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvField35", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "chvDepartment", DbType.AnsiString, Dep);
                            db.AddInParameter(cmd2, "intDepartmentRange", DbType.Int32, 0);
                            db.AddInParameter(cmd2, "chvDepartment1", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "intDepartment1Range", DbType.Int32, 0);
                            db.AddInParameter(cmd2, "chvDepartment2", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "intDepartment2Range", DbType.Int32, 0);
                            db.AddInParameter(cmd2, "chvDepartment3", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "intDepartment3Range", DbType.Int32, 0);
                            db.AddInParameter(cmd2, "chvDepartment4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "intDepartment4Range", DbType.Int32, 0);
                            db.AddInParameter(cmd2, "chvModifyer", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "Classification4Name_DESCRIPTION", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd2, "@ManagerTypeID", DbType.String, ConstDefined.AdminTypeID);
                            db.AddInParameter(cmd2, "@UserTypeID1", DbType.String, string.Empty);
                            db.AddInParameter(cmd2, "@UserTypeID2", DbType.String, string.Empty);
                            db.AddInParameter(cmd2, "@InterunitMobilePhone", DbType.String, string.Empty);
                            db.AddInParameter(cmd2, "@InterunitQQNum", DbType.String, string.Empty);
                            db.AddInParameter(cmd2, "@InterunitSex", DbType.String, string.Empty);
                            db.AddInParameter(cmd2, "@InterunitBirthday", DbType.DateTime, null);
                            db.AddInParameter(cmd2, "@Holiday1", DbType.DateTime, null);
                            db.AddInParameter(cmd2, "@Holiday2", DbType.DateTime, null);
                            db.AddInParameter(cmd2, "@Holiday3", DbType.DateTime, null);
                            db.AddInParameter(cmd2, "@Holiday4", DbType.DateTime, null);
                            db.AddInParameter(cmd2, "@Holiday5", DbType.DateTime, null);
                            db.AddInParameter(cmd2, "@IsEssenceCRM", DbType.Boolean, false);
                            db.AddOutParameter(cmd2, "chvTypeID", DbType.AnsiString, 30);

                            // Linkman template. Everything except the interunit TypeID and the
                            // name is a fixed default, and chvDefaultLinkMan is set to 1 for every
                            // contact created through it.
                            cmd3 = db.GetStoredProcCommand("spCRM_LinkManAdd");
                            db.AddInParameter(cmd3, "chvInterunitTypeID", DbType.AnsiString);
                            db.AddInParameter(cmd3, "chvCreatorTypeID", DbType.AnsiString, ConstDefined.AdminTypeID);
                            db.AddInParameter(cmd3, "chvName", DbType.AnsiString);
                            db.AddInParameter(cmd3, "chvSex", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "dtmBirthday", DbType.DateTime, "1900-1-1");
                            db.AddInParameter(cmd3, "chvJob", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvDepartment", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvOfficePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvFax", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvOfficeEMail", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvPersonEMail", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvMailAddress", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvAddress", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvPostalCode", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvHomePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvCall", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvMobilePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvMimiPhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvDescription", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvDefaultLinkMan", DbType.Int32, 1);
                            db.AddInParameter(cmd3, "QQNum", DbType.String, string.Empty);
                            db.AddInParameter(cmd3, "Instrist", DbType.String, string.Empty);
                            db.AddInParameter(cmd3, "Hometown", DbType.String, string.Empty);
                            db.AddInParameter(cmd3, "chvField1", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField2", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField3", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField5", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField6", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField7", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField8", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField9", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField10", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField11", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField12", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField13", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField14", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField15", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField16", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField17", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField18", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField19", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "chvField20", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd3, "isSL", DbType.Int32, 1);
                            db.AddInParameter(cmd3, "Classification1", DbType.Int32, Linkman);
                            db.AddOutParameter(cmd3, "chvTypeID", DbType.AnsiString, 30);


                            // Overwrites the CRM interunit's code, name, telephone, fax, email,
                            // description and Field1–3, 5 and 6, and sets ModifyDate to now.
                            // Field4 and the classifications are left as they are. Moving
                            // ModifyDate forward makes the row newer than any updateTime stamp, so
                            // the next CRM-to-ERP run treats it as pending again.
                            cmd4 = db.GetSqlStringCommand(@"update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,
                            	                                            [Fax] = @chvFax,
	                                                                        [Email] = @chvEmail,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2,
	                                                                        [Field3] = @chvField3,
	                                                                        [Field5] = @chvField5,
	                                                                        [Field6] = @chvField6 where TypeID=@Typeid");
                            db.AddInParameter(cmd4, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvName", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvTelephone", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvFax", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvEmail", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvField1", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvField2", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvField3", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvField5", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvField6", DbType.AnsiString);
                            db.AddInParameter(cmd4, "Typeid", DbType.AnsiString);

                            // For each ERP record, the CRM lookup by name runs outside the try
                            // block, so a lookup failure ends the call. The add or update and the
                            // linkman step run inside it, so their failures are logged for that
                            // row only.
                            foreach (DataRow dr in ERPData.Tables[0].Rows)
                            {
                                db.SetParameterValue(cmd, "Name", dr["Name"]);
                                cusid = db.ExecuteScalar(cmd);
                                try
                                {
                                    if (cusid == null)
                                    {
                                        // Most text fields pass through FunCommon.GetByteString
                                        // with the limits shown. Code, memo and address go in as
                                        // ConvertToStr output only.
                                        db.SetParameterValue(cmd2, "chvSerialNumber", Utility.ConvertToStr(dr["code"].ToString()));
                                        db.SetParameterValue(cmd2, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(dr["name"]), 400));
                                        db.SetParameterValue(cmd2, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(dr["phone"]), 200));
                                        db.SetParameterValue(cmd2, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(dr["fax"]), 200));
                                        db.SetParameterValue(cmd2, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(dr["email"]), 100));
                                        db.SetParameterValue(cmd2, "chvDescription", Utility.ConvertToStr(dr["Cmemo"]));
                                        db.SetParameterValue(cmd2, "chvField1", Utility.ConvertToStr(dr["cAddress"]));
                                        db.SetParameterValue(cmd2, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(dr["account"]), 100));
                                        db.SetParameterValue(cmd2, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(dr["regcode"]), 100));
                                        db.SetParameterValue(cmd2, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(dr["postcode"]), 100));
                                        db.SetParameterValue(cmd2, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(dr["bank"]), 100));
                                        // Duplicates are reported through the procedure's return
                                        // code rather than an exception, so they reach the checks
                                        // below instead of the catch.
                                        db.ExecuteNonQuery(cmd2);
                                        // chvTypeID is read before the return code is checked.
                                        // cusid is used afterwards only on the success path, for
                                        // the linkman.
                                        cusid = db.GetParameterValue(cmd2, "chvTypeID");
                                        retValue = Convert.ToInt32(erpdb.GetParameterValue(cmd2, "ReturnValue"));
                                        // Return code mapping, as the messages state: -102 means
                                        // an interunit with this name already exists, -101 a
                                        // duplicate code, and any other non-zero value an unknown
                                        // error. Each becomes one ErrInfo line, and no linkman is
                                        // added.
                                        if (retValue != 0)
                                        {
                                            if (retValue == -102)
                                            {
                                                ErrInfo.AppendLine(string.Format("从"+SOFT_NAME+"到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(dr["name"])));
                                            }
                                            else if (retValue == -101)
                                            {
                                                ErrInfo.AppendLine(string.Format("从"+SOFT_NAME+"到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(dr["Name"])));
                                            }
                                            else
                                            {
                                                ErrInfo.AppendLine(string.Format("从"+SOFT_NAME+"到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(dr["Name"])));
                                            }
                                        }
                                        else
                                        {
                                            // A contact is created only when the ERP record names
                                            // one. For vendors, the select aliases CvenPerson as
                                            // cCusPerson. The new interunit's TypeID links the
                                            // contact to it.
                                            if (Utility.ConvertToStr(dr["cCusPerson"]).Length > 0)
                                            {
                                                db.SetParameterValue(cmd3, "chvInterunitTypeID", cusid);
                                                db.SetParameterValue(cmd3, "chvName", dr["cCusPerson"]);
                                                db.ExecuteNonQuery(cmd3);
                                            }
                                        }
                                        
                                    }
                                    else
                                    {
                                        // Update path. The field mapping matches the add path,
                                        // except that Description is cleared and the address also
                                        // passes through GetByteString with 100. DataRow column
                                        // lookups ignore letter case, so caddress and cAddress
                                        // read the same column.
                                        db.SetParameterValue(cmd4, "chvSerialNumber", Utility.ConvertToStr(dr["code"].ToString()));
                                        db.SetParameterValue(cmd4, "Typeid", cusid);
                                        db.SetParameterValue(cmd4, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(dr["name"]), 400));
                                        db.SetParameterValue(cmd4, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(dr["phone"]), 200));
                                        db.SetParameterValue(cmd4, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(dr["fax"]), 200));
                                        db.SetParameterValue(cmd4, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(dr["email"]), 100));
                                        db.SetParameterValue(cmd4, "chvDescription", "");
                                        db.SetParameterValue(cmd4, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(dr["caddress"]), 100));
                                        db.SetParameterValue(cmd4, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(dr["account"]), 100));
                                        db.SetParameterValue(cmd4, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(dr["regcode"]), 100));
                                        db.SetParameterValue(cmd4, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(dr["postcode"]), 100));
                                        db.SetParameterValue(cmd4, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(dr["bank"]), 100));

                                        db.ExecuteNonQuery(cmd4);

                                        // On the update path, a contact is added only if no
                                        // linkman with that name exists under the interunit, so
                                        // repeated runs do not duplicate it. A changed contact
                                        // name adds a second linkman instead of renaming the
                                        // first.
                                        if (Utility.ConvertToStr(dr["cCusPerson"]).Length > 0)
                                        {
                                            db.SetParameterValue(cmd1, "InterunitTypeID", cusid);
                                            db.SetParameterValue(cmd1, "name", dr["cCusPerson"]);
                                            if (db.ExecuteScalar(cmd1) == null)
                                            {
                                                db.SetParameterValue(cmd3, "chvInterunitTypeID", cusid);
                                                db.SetParameterValue(cmd3, "chvName", dr["cCusPerson"]);
                                                db.ExecuteNonQuery(cmd3);
                                            }
                                        }
                                    }
                                }
                                catch (Exception eSelTable)
                                {
                                    // Any failure in the add, update or linkman step is logged
                                    // with the ERP record's name, and the loop continues with the
                                    // next record.
                                    ErrInfo.AppendLine(string.Format("从"+SOFT_NAME+"到"+CRM_NAME+"同步客户【{0}】发生错误：{1}！", dr["Name"].ToString(), eSelTable.Message));
                                }
                            }
                            break;
                    }
                    break;
                case "commodity":
                    strCommand = "商品";
                    switch (Direction)
                    {
                        case 0:
                            // Selects commodities of the given style that have never been pushed
                            // or have changed since the last push. crmTypeid is quoted with
                            // SqlText rather than bound as a parameter. Unlike the interunit
                            // select, this one has no audit or deletion filter.
                            cmd = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where style='" + SqlText(crmTypeid) + "' and (updateTime is null or updateTime<ModifyDate)");
                            ds = db.ExecuteDataSet(cmd);
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "没有商品数据需要同步！";
                                ErrCode = 0;
                                return;
                            }
                            // Commodity stamp, run only when the ERP insert reports at least one
                            // affected row.
                            DbCommand cmdInventUpdate = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(cmdInventUpdate, "TypeID", DbType.AnsiString);
                            // erpTypeid must exist as an Inventory code. Otherwise the call ends
                            // with ErrCode -1, which is the only early exit in this method that
                            // reports failure.
                            cmd1 = erpdb.GetSqlStringCommand("select 1 from Inventory where cInvCode=@typeId");
                            erpdb.AddInParameter(cmd1, "typeId", DbType.AnsiString, erpTypeid);
                            ds1 = erpdb.ExecuteDataSet(cmd1);
                            if (ds1 == null || ds1.Tables.Count == 0 || ds1.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的分销商品节点不存在！";
                                ErrCode = -1;
                                return;
                            }
                            // ERP inventory is matched by exact name. A commodity whose name is
                            // already present is left unstamped and is examined again on every
                            // run.
                            cmdu = erpdb.GetSqlStringCommand("select cinvCode,cinvaddCode,cinvName,cinvStd,iinvsprice from Inventory where cinvName = @name");
                            erpdb.AddInParameter(cmdu, "name", DbType.AnsiString);
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                erpdb.SetParameterValue(cmdu, "name", dr["Name"]);
                                if (erpdb.ExecuteDataSet(cmdu).Tables[0].Rows.Count == 0)
                                {
                                    // SerialNumber becomes cInvCode and Name becomes cInvName. The
                                    // CRM price fills the five consecutive cost and price columns
                                    // from iInvRCost to iInvNCost, written with its
                                    // current-culture ToString. Creator and modifier are CRM, both
                                    // dates are today's short date text, and the remaining values
                                    // are fixed literals.
                                    try
                                    {
                                        // The price is concatenated straight into the SQL text, so
                                        // it must format as a numeric literal. A null price yields
                                        // an empty token and the statement fails, which lands in
                                        // the catch. ExecuteNonQuery returns the rows affected, so
                                        // the CRM row is stamped whenever the insert touched at
                                        // least one row.
                                        if (erpdb.ExecuteNonQuery(CommandType.Text, @" exec sp_executesql N'INSERT INTO Inventory(cInvCode,cInvAddCode,cInvName,cInvStd,cInvCCode,cVenCode,cReplaceItem,cPosition,bSale,bPurchase,
 bSelf,bComsume,bProducing,bService,bAccessary,iTaxRate,iInvWeight,iVolume,iInvRCost,iInvSPrice,iInvSCost,iInvLSCost,iInvNCost,iInvAdvance,
 iInvBatch,iSafeNum,iTopSum,iLowSum,iOverStock,cInvABC,bInvQuality,bInvBatch,bInvEntrust,bInvOverStock,dSDate,dEDate,bInvType,iInvMPCost,
 cQuality,cCreatePerson,cModifyPerson,dModifyDate,fSubscribePoint,fVagQuantity,cValueType,fOutExcess,fInExcess,iMassDate,iWarnDays,
 fExpensesExch,bTrack,bBarCode,cBarCode,iGroupType,cGroupCode,cComUnitCode,cAssComUnitCode,cSAComUnitCode,cPUComUnitCode,
 cSTComUnitCode,cCAComUnitCode,cFrequency,iFrequency,iDays,dLastDate,iWastage,bSolitude,cEnterprise,cAddress,cFile,cLabel,cCheckOut,
 cLicence,bSpecialties,cDefWareHouse,iExpSaleRate,cCurrencyName,cProduceAddress,cProduceNation,cRegisterNo,cEnterNo,cPackingType,cEnglishName,
 bPropertyCheck,cPreparationType,cCommodity,iRecipeBatch,cNotPatentName,iPlanPolicy,iROPMethod,iBatchRule,fBatchIncrement,iAssureProvideDays,
 iTestStyle,iDTMethod,fDTRate,fDTNum,cDTUnit,iDTStyle,iQTMethod,bProxyForeign,bSynchroBom,bKCCutMantissa)
  VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14,@P15,@P16,@P17,@P18,@P19,@P20,@P21,@P22,@P23,@P24,@P25,@P26,@P27,@P28,
  @P29,@P30,@P31,@P32,@P33,@P34,@P35,@P36,@P37,@P38,@P39,@P40,@P41,@P42,@P43,@P44,@P45,@P46,@P47,@P48,@P49,@P50,@P51,@P52,@P53,@P54,@P55,@P56,
  @P57,@P58,@P59,@P60,@P61,@P62,@P63,@P64,@P65,@P66,@P67,@P68,@P69,@P70,@P71,@P72,@P73,@P74,@P75,@P76,@P77,@P78,@P79,@P80,@P81,@P82,@P83,@P84,
  @P85,@P86,@P87,@P88,@P89,@P90,@P91,@P92,@P93,@P94,@P95,@P96,@P97,@P98,@P99,@P100,@P101,@P102,@P103)',N'@P1 varchar(2),@P2 varchar(2),@P3 
  varchar(8),@P4 varchar(1),@P5 varchar(2),@P6 varchar(1),@P7 varchar(1),@P8 varchar(1),@P9 bit,@P10 bit,@P11 bit,@P12 bit,@P13 bit,@P14 bit,@P15 bit,
  @P16 float,@P17 float,@P18 float,@P19 float,@P20 float,@P21 float,@P22 float,@P23 float,@P24 float,@P25 float,@P26 float,@P27 float,@P28 float,@P29 float,
  @P30 varchar(1),@P31 bit,@P32 bit,@P33 bit,@P34 bit,@P35 datetime,@P36 datetime,@P37 bit,@P38 float,@P39 nvarchar(1),@P40 varchar(4),@P41 varchar(4),
  @P42 datetime,@P43 float,@P44 float,@P45 varchar(1),@P46 float,@P47 float,@P48 smallint,@P49 smallint,@P50 float,@P51 bit,@P52 bit,@P53 varchar(1),
  @P54 tinyint,@P55 varchar(1),@P56 varchar(1),@P57 varchar(1),@P58 varchar(1),@P59 varchar(1),@P60 varchar(1),@P61 varchar(1),@P62 varchar(1),
  @P63 smallint,@P64 smallint,@P65 datetime,@P66 float,@P67 bit,@P68 varchar(1),@P69 varchar(1),@P70 varchar(1),@P71 varchar(1),@P72 varchar(1),
  @P73 varchar(1),@P74 bit,@P75 varchar(1),@P76 float,@P77 varchar(1),@P78 varchar(1),@P79 varchar(1),@P80 varchar(1),@P81 varchar(1),
  @P82 varchar(1),@P83 varchar(1),@P84 bit,@P85 varchar(1),@P86 varchar(1),@P87 tinyint,@P88 varchar(1),@P89 smallint,@P90 smallint,
  @P91 smallint,@P92 float,@P93 int,@P94 smallint,@P95 smallint,@P96 float,@P97 float,@P98 varchar(1),@P99 smallint,@P100 int,@P101 bit,
  @P102 varchar(1),@P103 bit','" + SqlText(dr["SerialNumber"]) + "','22','" 
  + SqlText(dr["Name"]) + "',NULL,'" + SqlText(dr["Name"]) 
  + @"',NULL,NULL,NULL,1,1,1,1,1,1,0,17,NULL,NULL," + dr["price"] + @"," + dr["price"] + @"," + dr["price"] + @"," + dr["price"] + @"," + dr["price"] + @",1,NULL,NULL,NULL,NULL,NULL,NULL,0,0,0,0,
  '" + DateTime.Now.ToShortDateString() + @"',NULL,0,3,NULL,'CRM','CRM','" + DateTime.Now.ToShortDateString() + @"'
  ,NULL,NULL,NULL,NULL,NULL,NULL,NULL,1,0,0,NULL,1,'1','2',NULL,'1','1','1','1',NULL,NULL,NULL,NULL,NULL,0,NULL,NULL,NULL,NULL,NULL,NULL,
  0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,0,NULL,NULL,0,NULL,1,NULL,1,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,1,NULL,0
  ") > 0)
                                        {
                                            db.SetParameterValue(cmdInventUpdate, "TypeID", dr["TypeID"]);
                                            db.ExecuteNonQuery(cmdInventUpdate);
                                        }
                                    }
                                    catch (Exception eSelTable)
                                    {
                                        // Logged under the commodity's name. The row stays
                                        // unstamped, so it is tried again on the next run.
                                        ErrInfo.AppendLine(string.Format("从ECT到分销同步商品【{0}】发生错误：{1}！", dr["name"].ToString(), eSelTable.Message));
                                    }
                                }
                            }
                            break;
                        case 1:
                            // Reads every inventory item whose class code starts with erpTypeid.
                            // For example, with 01 the LIKE pattern 01% also takes 0101 and 0102.
                            // The prefix is quoted with SqlText.
                            cmd = erpdb.GetSqlStringCommand("SELECT cInvCode,cInvAddCode, cInvName, cInvStd,iinvSCost,iInvLsCost,cinvdefine10,cinvdefine4  FROM dbo.Inventory where cInvCCode like '" + SqlText(erpTypeid) + "%'");
                            ds = erpdb.ExecuteDataSet(cmd);
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定分销节点下没有数据！";
                                ErrCode = 0;
                                return;
                            }
                            // Default classification ids for new commodities: the first entry of
                            // each classification table by SortOrder, or 0 when a table is empty.
                            Classification1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
                            Classification2 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
                            Classification3 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");
                            if (Classification1 == null)
                            {
                                Classification1 = 0;
                            }
                            if (Classification2 == null)
                            {
                                Classification2 = 0;
                            }
                            if (Classification3 == null)
                            {
                                Classification3 = 0;
                            }
                            // CRM commodities are matched by exact name. Only names not yet in CRM
                            // are added through spCRM_CommodityAdd; a record whose name already
                            // exists is left unchanged.
                            cmd1 = db.GetSqlStringCommand("select typeid from CRM_Commodity where Name=@Name");
                            db.AddInParameter(cmd1, "Name", DbType.AnsiString);
                            // Add procedure with fixed defaults. chvStyle is declared with a
                            // placeholder value that each iteration replaces with crmTypeid before
                            // the command runs.
                            cmd4 = db.GetStoredProcCommand("spCRM_CommodityAdd");
                            db.AddParameter(cmd4, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            db.AddInParameter(cmd4, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvCreatorTypeID", DbType.AnsiString, ConstDefined.AdminTypeID);
                            db.AddInParameter(cmd4, "chvName", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvUnit", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "numPrice", DbType.Decimal);
                            db.AddInParameter(cmd4, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(cmd4, "intClassification1", DbType.Int32, Classification1);
                            db.AddInParameter(cmd4, "intClassification2", DbType.Int32, Classification2);
                            db.AddInParameter(cmd4, "intClassification3", DbType.Int32, Classification3);
                            db.AddInParameter(cmd4, "chvField1", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvField2", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvField3", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "chvField4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "chvField5", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "chvField6", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "chvField7", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "chvField8", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "chvField9", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "chvField10", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvField11", DbType.AnsiString);
                            db.AddInParameter(cmd4, "chvField12", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "chvField13", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "chvField14", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "chvField15", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cmd4, "chvCostsPrice", DbType.Decimal);
                            db.AddInParameter(cmd4, "chvCostRound", DbType.Decimal, 0);
                            db.AddInParameter(cmd4, "chvCostUnit", DbType.Decimal, 0);
                            db.AddInParameter(cmd4, "chvRepariRound", DbType.Decimal, 0);
                            db.AddInParameter(cmd4, "chvRepariUnit", DbType.Decimal, 0);
                            db.AddInParameter(cmd4, "chvDepartment", DbType.AnsiString, Dep);
                            db.AddInParameter(cmd4, "intDepartmentRange", DbType.Int32, 0);
                            db.AddInParameter(cmd4, "intIsOrderFormShow", DbType.Int32, 0);
                            db.AddInParameter(cmd4, "intIsOrderFormPriceShow", DbType.Int32, 0);
                            db.AddInParameter(cmd4, "chvStyle", DbType.AnsiString, 30);
                            db.AddOutParameter(cmd4, "chvTypeID", DbType.AnsiString, 30);

                            cmd5 = db.GetSqlStringCommand(@"update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Price] = @Price,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2 where TypeID=@Typeid");
                            db.AddInParameter(cmd5, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(cmd5, "chvName", DbType.AnsiString);
                            db.AddInParameter(cmd5, "Price", DbType.Decimal);
                            db.AddInParameter(cmd5, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(cmd5, "chvField1", DbType.AnsiString);
                            db.AddInParameter(cmd5, "chvField2", DbType.AnsiString);
                            db.AddInParameter(cmd5, "Typeid", DbType.AnsiString);

                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                db.SetParameterValue(cmd1, "Name", dr["cInvName"]);
                                cusid = db.ExecuteScalar(cmd1);
                                try
                                {
                                    if (cusid == null)
                                    {
                                        db.SetParameterValue(cmd4, "chvStyle", crmTypeid);
                                        db.SetParameterValue(cmd4, "chvSerialNumber", Utility.ConvertToStr(dr["cinvCode"]));
                                        db.SetParameterValue(cmd4, "chvName", Utility.ConvertToStr(dr["cinvName"]));
                                        // The price comes from cinvdefine4 and is forced to "0"
                                        // when the column is empty. DBNull.ToString returns an
                                        // empty string, so a NULL column also takes this branch.
                                        db.SetParameterValue(cmd4, "numPrice", Utility.ConvertToDec(string.IsNullOrEmpty(dr["cinvdefine4"].ToString()) ? "0" : dr["cinvdefine4"]));
                                        db.SetParameterValue(cmd4, "chvDescription", string.Empty);
                                        db.SetParameterValue(cmd4, "chvField1", Utility.ConvertToStr(dr["cinvstd"]));
                                        // Field11 takes iinvScost with the same empty-to-"0" rule.
                                        // Field10 and Field12 take iInvLsCost and cinvdefine10 as
                                        // plain text.
                                        db.SetParameterValue(cmd4, "chvField11", Utility.ConvertToStr(string.IsNullOrEmpty(dr["iinvScost"].ToString()) ? "0" : dr["iinvScost"]));
                                        db.SetParameterValue(cmd4, "chvField10", Utility.ConvertToStr(dr["iInvLsCost"]));
                                        db.SetParameterValue(cmd4, "chvField12", Utility.ConvertToStr(dr["cinvdefine10"]));
                                        db.ExecuteNonQuery(cmd4);
                                        // Same return-code handling as for interunits: -101
                                        // reports a duplicate commodity code, and any other
                                        // non-zero value is logged as an unknown error.
                                        retValue = Convert.ToInt32(db.GetParameterValue(cmd4, "ReturnValue"));
                                        if (retValue != 0)
                                        {
                                            if (retValue == -101)
                                            {
                                                ErrInfo.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(dr["cInvName"])));
                                            }
                                            else
                                            {
                                                ErrInfo.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(dr["cInvName"])));
                                            }
                                        }
                                       
                                    }
                                }
                                catch (Exception eSelTable)
                                {
                                    // Per-row failure, logged with the inventory name. The
                                    // remaining ERP records are still processed.
                                    ErrInfo.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：{1}！", dr["cinvName"].ToString(), eSelTable.Message));
                                }
                            }
                            break;
                    }
                    break;
                default:
                    // An unsupported kind only sets this message. ErrCode stays 0 and strCommand
                    // stays empty.
                    ErrMsg = "不支持该类型数据同步";
                    break;
            }
            //根据错误信息
            if (ErrInfo.Length > 0)
            {
                // When any row failed, the default text is replaced by a summary followed by every
                // ErrInfo line. Braces in those lines are doubled so that the Format call below
                // keeps them as literal text and {0} stays the only placeholder. For example, an
                // error text "bad {x}" becomes "bad {{x}}" and prints back as "bad {x}".
                if (Direction == 0)
                {
                    ErrMsg = "从" + CRM_NAME + "到" + SOFT_NAME + "同步完成，下列{0}同步发生错误：" + ErrInfo.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    ErrMsg = "从" + SOFT_NAME + "到" + CRM_NAME + "同步完成，下列{0}同步发生错误：" + ErrInfo.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                // -1 signals partial failure. Rows that had no error were still written.
                ErrCode = -1;

            }
            // Fills {0} with the record-kind word set at the top of the case. Messages without a
            // placeholder, such as the default success texts, pass through unchanged. Early
            // returns never reach this Format, so a {0} in their text would stay literal.
            ErrMsg = string.Format(ErrMsg, strCommand);
        }

        #endregion
        #endregion
     
        #region 验证产品版本是否正确

        /// <summary>
        /// Checks that erpdb points at a database with a user table named dbo.Inventory.
        /// Synchronization never calls it, so a caller that wants a wrong ERP connection rejected
        /// early must call it first. A missing table returns false with a message asking for the
        /// right database. Any exception, including a failed connection, returns false with the
        /// exception text instead of propagating.
        /// </summary>
        public bool ProductVerIsOK(out string ErrMsg)
        {
             ErrMsg = "";
             try
             {

                 // The OBJECTPROPERTY IsUserTable test keeps a view or other object named
                 // Inventory from passing. ExecuteScalar returns null when no row matches.
                 if (erpdb.ExecuteScalar(CommandType.Text, @"select 1 from dbo.sysobjects where id = object_id(N'[dbo].[Inventory]') and OBJECTPROPERTY(id, N'IsUserTable') = 1") == null)
                 {
                     ErrMsg = "连接的数据库错误，请选择正确的"+SOFT_NAME+"版数据库!";
                     return false;
                 }
                 return true;
             }
             catch (Exception ex)
             {
                 ErrMsg = "发生错误："+ex.Message;
                 return false;
             }
        }
        #endregion
    }
}
