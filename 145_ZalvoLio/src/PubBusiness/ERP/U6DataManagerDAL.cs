/*
 * Reads a U6 database through the inherited DbInstance and returns raw DataTable or DataSet
 * results for the business layer to map. IsRightDb checks whether the connection points at a
 * database with a user table named Inventory, and reports failure through a flag and message
 * instead of an exception. The other methods find customer and vendor codes by exact name, sum
 * ledger amounts into balance columns up to a date, and list or open sales invoices. Codes and
 * names are sent as command parameters, while dates and the sort clause are written into the SQL
 * text.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

using ZalvoLio.Common.Exception;
using UILangBase = ZalvoLio.Common.Resources.UILang.Base;
using ZalvoLio.ERP.Model;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.Model;


namespace ZalvoLio.PubBusiness.ERP
{
    public class U6DataManagerDAL : ErpDalBase
    {
        public bool IsRightDb(out string ErrMsg)
        {
            ErrMsg = "";
            try
            {
                // object_id yields NULL when no such user table exists, so no row comes back and
                // ExecuteScalar returns null. That case and any exception, such as a failed
                // connection, both give false with the same message.
                string sql = "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[Inventory]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                object obj = DbInstance.ExecuteScalar(CommandType.Text, sql);
                if (obj == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的U6数据库!";
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                ErrMsg = "连接的数据库错误，请选择正确的U6数据库!";
                return false;
            }
        }

        //产品大类
        public DataTable GetProductClass()
        {
            try
            {
                // Returns every column of InventoryClass as the first table. Only this method and
                // GetCustomerClass log and wrap errors: DbException with the data-access text,
                // anything else with the unknown-error text; the remaining methods let exceptions
                // propagate.
                string sql = "select * from dbo.InventoryClass";
                DataSet ds = DbInstance.ExecuteDataSet(CommandType.Text, sql);
                return ds.Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
        }
        /// <summary>
        /// 客户大类
        /// </summary>
        /// <returns></returns>
        public DataSet GetCustomerClass()
        {
            try
            {
                // Two statements in one batch produce two tables, Tables[0] from CustomerClass and
                // Tables[1] from VendorClass, so callers must index them by position.
                string sql = "select * from dbo.CustomerClass;select * from VendorClass";
                DataSet ds = DbInstance.ExecuteDataSet(CommandType.Text, sql);
                return ds;

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
        }

        /// <summary>
        /// 客户Code
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetCusCode(string name)
        {
            // Matches the name exactly, and a null name is sent as an empty string. ExecuteScalar
            // takes the first column of the first row, so with duplicate names one code is picked
            // with no ordering, and no match returns null.
            string sql = "select cCusCode from Customer where cCusName =@name";
            DbCommand cmd = DbInstance.GetSqlStringCommand(sql);
            DbInstance.AddInParameter(cmd, "@name", DbType.String, name ?? "");
            object obj = DbInstance.ExecuteScalar(cmd);
            if (obj == null) { return null; }
            else return obj.ToString();
        }
        /// <summary>
        /// Same rules as GetCusCode, applied to the Vendor table.
        /// </summary>
        public string GetVenCode(string name)
        {
            string sql = "select cvenCode from Vendor where cvenName =@name";
            DbCommand cmd = DbInstance.GetSqlStringCommand(sql);
            DbInstance.AddInParameter(cmd, "@name", DbType.String, name ?? "");
            object obj = DbInstance.ExecuteScalar(cmd);
            if (obj == null) { return null; }
            else return obj.ToString();
        }

        public DataTable GetCusQk(string code, DateTime endDate)
        {
            // endDate is written into the SQL as ToShortDateString text, so it follows the current
            // culture's short format, drops the time of day, and must be a string the server's
            // convert can parse.
            DataTable dt = new DataTable();
            // HK sums debit minus credit for voucher types starting with 2; YSK does the same for
            // types starting with R or equal to 60; SKD sums credit minus debit for types starting
            // with 4; QK = HK + YSK - SKD. Example: HK 800, YSK -300 and SKD 500 give QK 0. Only
            // rows with iFlag below 3, cProcStyle other than 9H and dRegDate up to endDate count.
            string sql = @" select Ap_DetailCust.cDwCode as FL,Ap_DetailCust.cDwName as FL1,Ap_DetailCust.cDwCode as MX,Ap_DetailCust.cDwName as MX1,sum(case when cCoVouchType like '2%' then iDAmount-iCAmount else 0 end)+sum(case when cCoVouchType like 'R%' or cCoVouchType='60' then iDAmount-iCAmount else 0 end)-sum(case when cCoVouchType like '4%' then iCAmount-iDAmount else 0 end) as QK,sum(case when cCoVouchType like '2%' then iDAmount-iCAmount else 0 end) as HK,sum(case when cCoVouchType like 'R%' or cCoVouchType='60' then iDAmount-iCAmount else 0 end) as YSK,sum(case when cCoVouchType like '4%' then iCAmount-iDAmount else 0 end) as SKD,max(Ap_DetailCust.iCreLine) as iCreLine  From Ap_DetailCust 
                            Where dRegDate<=convert(datetime,'" + endDate.ToShortDateString() + @"') And iFlag<3 
                            and Ap_DetailCust.cDwCode =@code
                            And cProcStyle<> '9H'  Group By Ap_DetailCust.cDwCode,Ap_DetailCust.cDwName,Ap_DetailCust.cDwCode,Ap_DetailCust.cDwName";

            DbCommand cmd = DbInstance.GetSqlStringCommand(sql);
            DbInstance.AddInParameter(cmd, "@code", DbType.String, code ?? "");
            // Grouping by code yields one row when the customer has matching ledger rows, and an
            // empty table otherwise.
            dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

            return dt;
        }


        public DataTable GetVenQk(string code, DateTime endDate)
        {
            DataTable dt = new DataTable();
            // Mirrors GetCusQk for vendors: HK covers types starting with 0 or 1 and YSK covers
            // types starting with P or equal to 60, both as credit minus debit; SKD covers types
            // starting with 4 as debit minus credit; QK = HK + YSK - SKD.
            string sql = @" select Ap_DetailVend.cDwCode as FL,Ap_DetailVend.cDwName as FL1,Ap_DetailVend.cDwCode as MX,Ap_DetailVend.cDwName as MX1,sum( case when cCoVouchType like '0%' or cCoVouchType like '1%' then iCAmount-iDAmount else 0 end)+sum(case when cCoVouchType like 'P%' or cCoVouchType='60' then iCAmount-iDAmount else 0 end)-sum(case when cCoVouchType like '4%' then iDAmount-iCAmount else 0 end) as QK,sum(case when cCoVouchType like '0%' or cCoVouchType like '1%' then iCAmount-iDAmount else 0 end) as HK,sum(case when cCoVouchType like 'P%' or cCoVouchType='60' then iCAmount-iDAmount else 0 end) as YSK,sum(case when cCoVouchType like '4%' then iDAmount-iCAmount else 0 end) as SKD,max(Ap_DetailVend.iCreLine) as iCreLine 
                             From Ap_DetailVend 
                            Where dRegDate<=convert(datetime,'" + endDate.ToShortDateString() + @"') And
                            iFlag<3 and 
                            Ap_DetailVend.cDwCode =@code
                            And cProcStyle<> '9H'  Group By Ap_DetailVend.cDwCode,Ap_DetailVend.cDwName,Ap_DetailVend.cDwCode,Ap_DetailVend.cDwName
                             ";

            DbCommand cmd = DbInstance.GetSqlStringCommand(sql);
            DbInstance.AddInParameter(cmd, "@code", DbType.String, code ?? "");
            dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

            return dt;
        }
        /// <summary>
        /// 销售发票明细
        /// </summary>
        /// <param name="code"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable GetXSFP(string code,DateTime startDate,DateTime endDate,string sortorder,string sortcol)
        {
            // Prefixes five known grid column names with their table alias, for example cinvCode
            // becomes a.cinvCode; any other name passes through unchanged to the check below.
            switch(sortcol)
            {
                case"cpersonName":
                    sortcol="c.cpersonName";
                    break;
                case"cinvCode":
                    sortcol="a.cinvCode";
                    break;
                case"itaxrate":
                    sortcol="a.itaxrate";
                    break;
                case"cinvaddCode":
                    sortcol="f.cinvaddCode";
                    break;
                case"cinvname":
                    sortcol="a.cinvname";
                    break;
                default:
                    break;

            }
            // sortcol is placed into ORDER BY as text, so it must have identifier shape: letters,
            // digits, underscores and dots, not starting with a digit or dot. A null value, or one
            // like "dDate desc" with a space, throws ArgumentException.
            if (sortcol == null || !Regex.IsMatch(sortcol, @"^[A-Za-z_][A-Za-z0-9_.]*$"))
            {
                throw new ArgumentException("sortcol");
            }
            // Only desc, in any letter case and with surrounding spaces allowed, sorts descending;
            // null, empty or any other value sorts ascending.
            string direction = string.Equals((sortorder ?? "").Trim(), "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
            DataTable dt=new DataTable();
            // The date range is inclusive at both ends and, as in GetCusQk, the dates are written
            // in as culture-formatted short date text; only the customer code is a parameter.
            string sql=@"  select a.sbvid,
                                  cBusType,csTName,cSBvcode,dDate,iexchRate,cexch_name,cCusName,cDepName,c.cpersonName,cMaker,
                                  cwhName,a.cinvCode,f.cinvaddCode,a.cinvname,cinvstd, iquantity as inum,iquotedprice,itaxunitprice,iunitprice,imoney,itax,isum,a.itaxrate,kl,kl2
                                  from salebillvouchs  a 
                                  left join  salebillvouch   b on a.sbvid = b.sbvid
                                  left join  person  c on c.cpersonCode = b.cpersonCode
                                  left join  department  d on  b.cdepCode = d.cdepCode 
                                  left join  saletype  e on b.cstcode = e.cstcode
                                  left join Inventory f on f.cinvcode = a.cinvcode
                                  left join  Warehouse  g on a.cwhcode = g.cwhcode
                                  where b.cCusCode= @code  and dDate >=convert(datetime,'"+startDate.ToShortDateString()+@"') and   dDate <=convert(datetime,'"+endDate.ToShortDateString()+@"') order by "+sortcol+" "+direction;

            DbCommand cmd = DbInstance.GetSqlStringCommand(sql);
            DbInstance.AddInParameter(cmd, "@code", DbType.String, code ?? "");
            dt=DbInstance.ExecuteDataSet(cmd).Tables[0];
            return dt;
        }

        /// <summary>
        /// 销售发票详细信息
        /// </summary>
        /// <param name="sbvid"></param>
        /// <returns></returns>
        public DataSet GetXsFPDetail(string sbvid)
        {
            // Both statements share the one @sbvid parameter: Tables[0] is the invoice header,
            // joined to sale type, customer, department, person and payment condition, and
            // Tables[1] is its detail rows, joined to warehouse, inventory and unit names.
            string sql=@"select cbusType ,csTName,dDate,cSBvcode,cSocode,cpayName,c.cCusName, cCusAddress,cCusBank,cCusAccount,
                          cCusRegCode,iExchRate,cexch_name,cDepName,cpersonName,cMaker,a.cMemo,a.itaxRate,a.cdefine11,a.cdefine13,a.cdefine9,cCusPhone from salebillvouch  a  
                          left join  saletype b on  a.cstcode = b.cstcode
                          left join  Customer c on a.cCusCode = c.cCusCode
                          left join  department  d on  a.cdepCode = d.cdepCode 
                          left join  person  e on e.cpersonCode = a.cpersonCode
                          left join PayCondition f on f.cpayCode = a.cpaycode   where a.sbvid=@sbvid ;
                          
                          select cWhName,a.cInvCode,c.cInvName,c.cInvStd ,cComunitName,iquantity as inum,iunitPrice,iTaxunitPrice,iNatUnitPrice,iMoney,iTax,iSum,a.iTaxrate,iDisCount,kl,kl2  from salebillvouchs a  
                          left join Warehouse b   on a.cwhCode = b.cwhCode
                          left join Inventory c on c.cInvCode = a.cInvCode
                          left join ComputationUnit  d on d.cComunitCode = c.cComunitCode  where a.sbvid=@sbvid ";
            DbCommand cmd = DbInstance.GetSqlStringCommand(sql);
            DbInstance.AddInParameter(cmd, "@sbvid", DbType.String, sbvid ?? "");
            return DbInstance.ExecuteDataSet(cmd);
        }
    }
}
