/*
 * Reads serial-number tracking data from the ERP SQL Server database named by the configured ERP
 * connection string, and returns it as DataTables. The DbInstance property opens that database
 * lazily, and every query method reaches it only through that property. ProductVerIsOK checks the
 * database's recorded version marker. GetSerialNumberGlorious queries Sn_trace, and
 * GetSerialNumberV3ORA8 runs a paged bill search over gp_inoutPtypeSerial; both take their
 * criteria from a SerialNumberFilter. Both query methods log database and other failures and
 * rethrow them as ProgramException, while CrmCustomException passes through untouched.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Frame.Db;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Config;
using ZalvoLio.Model;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Every query below goes through the overridden DbInstance, so all of them use the ERP
    /// connection string from configuration.
    /// </summary>
    public class SerialNumberQueryDAL : CrmDalBase
    {
        /// <summary>
        /// Cached handle that stays null until the first successful DbInstance read, then is reused
        /// for this object's lifetime. A failed creation leaves it null, so the next read tries
        /// again.
        /// </summary>
        private Database _DbInstance = null;
        protected override Database DbInstance
        {
            get
            {
                if (_DbInstance == null)
                {
                    try
                    {
                        // An unset or empty ERP connection string stops here, before any
                        // connection attempt.
                        if (string.IsNullOrEmpty(Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                        {
                            // This plain Exception is caught by the general handler below. It is
                            // logged as an unknown error and surfaces as ProgramException carrying
                            // the localized not-configured message.
                            throw new Exception(UILang.SystemManage.ERP_NOT_CONFIG_DB);
                        }
                        // The provider is fixed to SQL Server, and the queries in this class rely
                        // on T-SQL (dbo schema, TOP, NEWID, temp tables, sp_executesql).
                        _DbInstance = DbFactory.CreateDatabaseInstance(Frame.Const.SupportDBType.MSSql, Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr);
                    }
                    catch (CrmCustomException)
                    {
                        // Custom exceptions are rethrown unchanged and are not logged here.
                        throw;
                    }
                    catch (DbException ex)
                    {
                        // Provider errors are logged with the full exception text, then replaced
                        // by a ProgramException built from the message.
                        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                        throw new ProgramException(ex.Message, null, -1);
                    }
                    catch (Exception ex)
                    {
                        // Anything else, including the not-configured exception above, is logged
                        // under the unknown-error text.
                        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                        throw new ProgramException(ex.Message, null, -1);
                    }
                }
                return _DbInstance;
            }
        }

        /// <summary>
        /// ERP产品版本是否支持
        /// </summary>
        /// <returns></returns>
        public bool ProductVerIsOK()
        {
            // Uses two round trips: first confirm that the sysdata table exists, then read its
            // version marker. Querying a missing table directly would raise a SQL error instead of
            // returning false.
            DataTable dt;
            //判断是否存在sysdata表
            using (System.Data.Common.DbCommand cmd = DbInstance.GetSqlStringCommand("select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1"))
            {
                // This method has no try/catch, so errors while running these queries reach the
                // caller as raised; only handle creation is wrapped, by DbInstance.
                dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
            }
            // If there is no user table named dbo.sysdata, the database counts as unsupported.
            if (dt.Rows.Count <= 0)
                return false;
            using (System.Data.Common.DbCommand cmd = DbInstance.GetSqlStringCommand("select SubValue from sysdata where SubName='DBVersion'"))
            {
                dt.Clear();
                // The second result replaces dt, and only its first row is inspected, so any
                // further DBVersion rows are ignored.
                dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
            }
            if (dt.Rows.Count > 0)
            {
                // Equals on the cell object compares string values when the column holds text. A
                // DBNull or non-string cell never matches, so that case returns false.
                if (dt.Rows[0]["SubValue"].Equals("GRASP2HHJ1011322") || dt.Rows[0]["SubValue"].Equals("GRASP2HH1011322"))
                   return true;
                else
                    return false;
            }
            // Reached when sysdata exists but holds no DBVersion row.
            return false;
        }

        /// <summary>
        /// 用于序列号查询
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetSerialNumberGlorious(SerialNumberFilter filter)
        {
            // Starts as an empty table with no columns. That is what comes back when FilterType is
            // neither 1 nor 2, including when it is null.
            DataTable dtSerialNumberGlorious = new DataTable();
            try
            {
                //输入序列号查询
                if (filter.FilterType == 1 && filter.FilterType != null)
                {
                    #region 合并SQL条件
                    // Conditions in traceWhere run inside the derived table against Sn_trace rows,
                    // before the name joins. The 1=1 lets each optional clause begin with AND.
                    string traceWhere = " WHERE 1=1 ";
                    if (!string.IsNullOrWhiteSpace(filter.SerialNumber))
                    {
                        // Substring match: a SerialNumber of A1 matches stored serials such as A1,
                        // XA1 and A12. The value is bound as a parameter rather than spliced into
                        // the text.
                        traceWhere = traceWhere + " AND st.snNo like '%' + @snNo + '%'";
                    }
                    // Date criteria apply to st.dlydate. With both ends set, BETWEEN is inclusive
                    // on each side; with one end only, the other side is open. If EndBuyDate
                    // carries a midnight time, trace rows later on that same day fall outside the
                    // range.
                    if ((filter.StartBuyDate != null) && (filter.EndBuyDate != null))
                    {
                        traceWhere = traceWhere + "AND st.dlydate BETWEEN @startBuyDate AND @endBuyDate";

                    }
                    else if (filter.StartBuyDate != null)
                    {
                        traceWhere = traceWhere + "AND st.dlydate >= @startBuyDate";
                    }
                    else if (filter.EndBuyDate != null)
                    {
                        traceWhere = traceWhere + "AND st.dlydate <= @endBuyDate";
                    }
                    // joinedWhere filters after the LEFT JOINs, on the joined name columns. A name
                    // that is NULL because its join found no match fails LIKE, so such rows drop
                    // out, but only when that filter is set.
                    string joinedWhere = " WHERE 1=1 ";
                    if (!string.IsNullOrWhiteSpace(filter.InterunitTypeID))
                    {
                        // InterunitTypeID is used as text to find inside the partner full name,
                        // not as a key.
                        joinedWhere = joinedWhere + " AND b.bfullname LIKE '%' + @interunitName + '%'";
                    }
                    if (!string.IsNullOrWhiteSpace(filter.CommodityTypeID))
                    {
                        // CommodityTypeID is likewise matched as a substring of the product name.
                        joinedWhere = joinedWhere + " AND d.pname LIKE '%' + @commodityName + '%'";
                    }
                    #endregion
                    // Returns at most 50 rows and names no ORDER BY, so the server decides which
                    // 50 come back. NEWID() gives every row a new GUID on each call, and a trace
                    // row marked deleted shows an empty Number.
                    string sqlStatement = 
                                        @"
                                        SELECT TOP 50  NEWID() id,a.[Number] ,a.[SnNo],
                                                a.[date] ,
                                                b.[bfullname] ,
                                                c.[vname] ,
                                                d.[pname]
                                        FROM    ( SELECT    st.vchcode ,
                                                            CASE st.isDeleted
                                                                WHEN 1 THEN ''
                                                                ELSE dn.Number
                                                            END Number ,
                                                            st.vchtype ,
                                                            st.dlyorder ,
                                                            st.ptypeid ,
                                                            st.btypeid ,
                                                            st.ktypeid ,
                                                            st.etypeid ,
                                                            st.snno ,
                                                            st.sndemo AS Memo ,
                                                            st.dlydate AS date ,
                                                            st.state
                                                    FROM      Sn_trace st
                                                            LEFT OUTER JOIN dlyndx dn ON st.vchcode = dn.vchcode
                                                    " + traceWhere +
                            @" ) a LEFT JOIN dbo.btype b ON a.btypeid = b.btypeid LEFT JOIN dbo.Vchtype c ON a.vchtype = c.vchtype LEFT JOIN dbo.ptype d ON a.ptypeid = d.ptypeid " + joinedWhere + "";
                    using (System.Data.Common.DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStatement))
                    {
                        // All five parameters are bound whether or not their clause was added; the
                        // statement simply does not reference the ones it lacks. Nulls become
                        // empty strings or DBNull, so every parameter carries a value.
                        DbInstance.AddInParameter(cmd, "snNo", DbType.String, filter.SerialNumber ?? string.Empty);
                        DbInstance.AddInParameter(cmd, "startBuyDate", DbType.DateTime, (object)filter.StartBuyDate ?? DBNull.Value);
                        DbInstance.AddInParameter(cmd, "endBuyDate", DbType.DateTime, (object)filter.EndBuyDate ?? DBNull.Value);
                        DbInstance.AddInParameter(cmd, "interunitName", DbType.String, filter.InterunitTypeID ?? string.Empty);
                        DbInstance.AddInParameter(cmd, "commodityName", DbType.String, filter.CommodityTypeID ?? string.Empty);
                        // Tables[0] is the single result set of the SELECT.
                        dtSerialNumberGlorious = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }
                }
                else if (filter.FilterType == 2 && filter.FilterType != null)
                {
                    #region 合并SQL条件
                    // FilterType 2 searches by serial only, and no date or name filter applies. An
                    // empty or null SerialNumber gives '%' + '' + '%', which matches every
                    // non-null snNo, so up to 50 rows of any serial return.
                    string snNoCondition = " st.snNo like '%' + @snNo + '%'";
                    #endregion

                    // Same shape and columns as the FilterType 1 query, so callers get one table
                    // layout from either branch.
                    string sql= "" +
                            @"
                            SELECT  TOP 50 NEWID() id, a.[Number] ,a.[SnNo],
                                    a.[date] ,
                                    b.[bfullname] ,
                                    c.[vname] ,
                                    d.[pname]
                            FROM    ( SELECT    st.vchcode ,
                                                CASE st.isDeleted
                                                    WHEN 1 THEN ''
                                                    ELSE dn.Number
                                                END Number ,
                                                st.vchtype ,
                                                st.dlyorder ,
                                                st.ptypeid ,
                                                st.btypeid ,
                                                st.ktypeid ,
                                                st.etypeid ,
                                                st.snno ,
                                                st.sndemo AS Memo ,
                                                st.dlydate AS date ,
                                                st.state
                                        FROM      Sn_trace st
                                                LEFT OUTER JOIN dlyndx dn ON st.vchcode = dn.vchcode
                                        WHERE   " + snNoCondition + @"
                                    ) a
                                    LEFT JOIN dbo.btype b ON a.btypeid = b.btypeid
                                    LEFT JOIN dbo.Vchtype c ON a.vchtype = c.vchtype
                                    LEFT JOIN dbo.ptype d ON a.ptypeid = d.ptypeid
                            ";
                    using (System.Data.Common.DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(cmd, "snNo", DbType.String, filter.SerialNumber ?? string.Empty);
                        dtSerialNumberGlorious = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }
                }

                return dtSerialNumberGlorious;
            }
            catch (CrmCustomException)
            {
                // Rethrown unchanged and unlogged, as in DbInstance; custom exceptions thrown
                // while reading DbInstance take this path too.
                throw;
            }
            catch (DbException ex)
            {
                // SQL errors raised while the query runs are logged and rewrapped here.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other error ends up here, including a null filter that is dereferenced
                // above.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }


        }


        /// <summary>
        /// 用于ORA序列号查询
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetSerialNumberV3ORA8(SerialNumberFilter filter)
        {
            // Assigned only by the single query below; unlike GetSerialNumberGlorious, this method
            // has no preset empty table to fall back on.
            DataTable dtSerialNumberGlorious;
            try
            {
                #region 合并SQL条件
                // serialWhere forms the tail of the dynamic SQL rather than part of this command's
                // own text. Its aliases are e for serial rows, c for products and d for partners.
                string serialWhere = " WHERE 1=1 ";
                if (!string.IsNullOrWhiteSpace(filter.SerialNumber))
                {
                    // This is an exact match, unlike the substring match the batch uses with
                    // @Serial when collecting bills. For input A1, a bill holding XA12 reaches
                    // #temp, but only its rows whose serial is exactly A1 are returned.
                    serialWhere = serialWhere + " AND e.serial = @FilterSerial";
                }
                if (!string.IsNullOrWhiteSpace(filter.InterunitTypeID))
                {
                    // Quotes are doubled because serialWhere is spliced into a T-SQL string literal
                    // that is later run by sp_executesql. Inside that literal, '' becomes a single
                    // quote. @FilterInterunit and @FilterCommodity are bound there from
                    // @interunitName and @commodityName.
                    serialWhere = serialWhere + " AND d.fullname LIKE ''%'' + @FilterInterunit + ''%''";
                }
                // Matches inside the product full name (alias c).
                if (!string.IsNullOrWhiteSpace(filter.CommodityTypeID))
                {
                    serialWhere = serialWhere + " AND c.fullname LIKE ''%'' + @FilterCommodity + ''%''";
                }
                // Date criteria test both the stock-in and stock-out times, and a row qualifies if
                // either time lies in the range. Both bounds are inclusive.
                if ((filter.StartBuyDate != null) && (filter.EndBuyDate != null))
                {
                    serialWhere = serialWhere + "AND ((e.InKtypeTime >= @FilterStart AND e.InKtypeTime <= @FilterEnd) OR (e.OutKtypeTime >= @FilterStart AND e.OutKtypeTime <= @FilterEnd))";
                }
                else if (filter.StartBuyDate != null)
                {
                    // With only a start date, either time on or after it is enough.
                    serialWhere = serialWhere + "AND (e.InKtypeTime >= @FilterStart or e.OutKtypeTime >= @FilterStart)";
                }
                else if (filter.EndBuyDate != null)
                {
                    // With only an end date, either time on or before it is enough. A NULL time on
                    // one side leaves the other side to decide.
                    serialWhere = serialWhere + "AND (e.InKtypeTime <= @FilterEnd or e.OutKtypeTime <= @FilterEnd)";
                }
                #endregion
                // Bills containing the serial are gathered from BillIndex, LendIndex and
                // SerialAdjustIndex into #temp, ordered by BillDate. One page of them is copied
                // into #easy, then joined to bill, product and partner names and to the serial
                // rows, and serialWhere filters that last join. If @Serial is empty, the batch returns
                // the empty #temp first. Tables[0] then has #temp's columns rather than the name
                // columns.
                string sqlStatement = @"
declare	@OperatorId		VARCHAR(100) = '00001'
declare	@Serial    		VARCHAR(50) = @snNO
declare @ModebtnSel 	INT = 1  		--是否模糊查找  1.是  0.精确查找
declare	@intPageNo		INT		= 1	-- 当前查询的页码
declare	@chrRowsReturn	CHAR(1)	= ''	-- 0为返回14行结果集，2为打印返回所有结果集
declare	@ETypeId		VARCHAR(MAX) = ''
declare	@DTypeId		VARCHAR(MAX) = ''
declare	@STypeId		VARCHAR(MAX) = ''
declare	@dealbtypeid		VARCHAR(MAX) = ''
declare	@KTypeId		VARCHAR(MAX) = ''
declare	@PTypeId		VARCHAR(MAX) = ''

DECLARE @Re INT,@MAtypeid VARCHAR(50), @MBtypeid VARCHAR(50), @MBtypeid2 VARCHAR(50), @MEtypeid VARCHAR(50),
            @MKtypeid VARCHAR(50), @MPtypeid VARCHAR(50), @MExpense VARCHAR(50), @MIncome VARCHAR(50),@MCapital VARCHAR(50),@MDtypeid VARCHAR(50),@MStypeid VARCHAR(50)

create table #temp
(
	sid  int identity(1,1),
	checke VARCHAR(200),
	ID INT,
	billnumberID NUMERIC(10,0),
	BillDate DATETIME,
	BillCode	VARCHAR(100),
	BillType	INT,
	Comment		VARCHAR(500),
	Explain		VARCHAR(500),
	RedWord		INT,
	EtypeId		VARCHAR(50),
	StypeId		VARCHAR(50),
	KtypeId		VARCHAR(50),
	dealbtypeid		VARCHAR(50),
	PtypeId		VARCHAR(50)
)
IF ISNULL(@Serial,'')='' --没有录入序列号条件，则返回空表结构
BEGIN
	SELECT * FROM #temp
END 
	

--商品
CREATE TABLE #GetManPTypeId(TypeId	varchar(100))
INSERT INTO #GetManPTypeId(TypeId) SELECT * FROM F_GetAllManagerBaseTypeId(@PTypeId,1,@OperatorId)

--往来单位
CREATE TABLE #GetManBTypeId(TypeId	varchar(100))
INSERT INTO #GetManBTypeId(TypeId) SELECT * FROM F_GetAllManagerBaseTypeId(@dealbtypeid,2,@OperatorId)
IF @dealbtypeid = ''
	INSERT INTO #GetManBTypeId(TypeId)VALUES('')

--职员
CREATE TABLE #GetManETypeId(TypeId	varchar(100))
INSERT INTO #GetManETypeId(TypeId) SELECT * FROM F_GetAllManagerBaseTypeId(@ETypeId,3,@OperatorId)

--仓库
CREATE TABLE #GetManKTypeId(TypeId	varchar(100))
INSERT INTO #GetManKTypeId(TypeId) SELECT * FROM F_GetAllManagerBaseTypeId(@KTypeId,4,@OperatorId)
IF @KTypeId = ''
BEGIN
	INSERT INTO #GetManKTypeId(TypeId)VALUES('10000')
	INSERT INTO #GetManKTypeId(TypeId)VALUES('')
END

--分支机构
CREATE TABLE #GetManSTypeId(TypeId	varchar(100))
INSERT INTO #GetManSTypeId(TypeId) SELECT * FROM F_GetAllManagerBaseTypeId(@STypeId,11,@OperatorId)

--部门
CREATE TABLE #GetManDTypeId(TypeId	varchar(100))
INSERT INTO #GetManDTypeId(TypeId) SELECT TypeId FROM F_GetAllManagerBaseTypeId(@DTypeId,9,@OperatorID)	

CREATE CLUSTERED INDEX CIX_BID ON #GetManETypeId(typeid)	
CREATE CLUSTERED INDEX CIX_BID ON #GetManPTypeId(typeid)	
CREATE CLUSTERED INDEX CIX_BID ON #GetManBTypeId(typeid)
CREATE CLUSTERED INDEX CIX_BID ON #GetManKTypeId(typeid)	
CREATE CLUSTERED INDEX CIX_BID ON #GetManSTypeId(typeid)	
CREATE CLUSTERED INDEX CIX_BID ON #GetManDTypeId(typeid)	

DECLARE @SQL NVARCHAR(MAX)
--自定义行数
DECLARE @uCount int
SELECT @uCount = ISNULL(UserDeRowCount,0) FROM LoginUser WHERE ETypeId = @OperatorId
IF @uCount = 0 SET @uCount = 14


SET @SQL = '
		INSERT INTO #temp
		SELECT 	a.* 
		FROM (
				SELECT	DISTINCT
						bi.checke,  
						bi.[id],
						bi.BillNumberId,
						bi.BillDate,
						bi.BillCode,
						bi.BillType,
						bi.Comment,
						bi.explain,
						Bi.RedWord,
						bi.etypeid,
						bi.stypeid,
						CASE 
								WHEN ISNULL(InOut.InKtypeID,'''') <> '''' THEN InOut.InKtypeID
								ELSE InOut.OutKtyeID
							END AS KTypeId,
						bi.dealbtypeid,
						inout.PtypeId
				FROM 	BillIndex Bi
				INNER JOIN gp_inoutPtypeSerial InOut ON InOut.BillNumberId = Bi.BillNumberId
				INNER JOIN #GetManPTypeId P ON P.TypeId = InOut.PtypeID
				INNER JOIN #GetManDTypeId D ON D.TypeId = Bi.DTypeId
				INNER JOIN #GetManSTypeId S ON S.TypeId = Bi.STypeId
				INNER JOIN #GetManETypeId E ON E.TypeId = Bi.ETypeId
				INNER JOIN #GetManBTypeId B ON B.TypeId = Bi.dealbtypeid				
				WHERE   Bi.IfCheck = ''t''
						AND InOut.BillType=Bi.BillType
						AND Bi.RedWord = 0
						AND Bi.BillType NOT IN (71,72,87,88,203) '
IF NOT (@KTypeId = '' AND @MKtypeid = '00000')
	SET @SQL = @SQL + ' AND (InOut.InKtypeID IN (SELECT * FROM #GetManKTypeId) OR InOut.OutKtyeID IN (SELECT * FROM #GetManKTypeId)) '
IF @ModebtnSel = '1'
				SET @SQL = @SQL + ' AND InOut.Serial LIKE ''%'' + @Serial + ''%'''
			ELSE
				SET @SQL = @SQL + ' AND InOut.Serial = @Serial'
				
set @SQL=@SQL+'	UNION ALL
				SELECT	DISTINCT 
						Li.checke,  
						Li.[OrderID] as [id],
						Li.BillNumberId,
						Li.BillDate,
						Li.BillCode,
						Li.BillType,
						Li.Comment,
						Li.explain,
						Li.RedWord,
						li.etypeid,
						li.stypeid,
						li.ktypeid,
						li.dealbtypeid,
						inout.PtypeId
				FROM 	LendIndex Li
				INNER JOIN gp_inoutPtypeSerial InOut ON InOut.BillNumberId = li.BillNumberId
				INNER JOIN #GetManDTypeId D ON D.TypeId = Li.DTypeId
				INNER JOIN #GetManSTypeId S ON S.TypeId = Li.STypeId
				INNER JOIN #GetManETypeId E ON E.TypeId = Li.ETypeId			
				INNER JOIN #GetManBTypeId B ON B.TypeId = Li.dealbtypeid
				INNER JOIN #GetManKTypeId K ON K.TypeId = Li.KTypeId
				WHERE   li.BillType IN (71,72,87,88) 
						AND InOut.BillType=li.BillType '
IF @ModebtnSel = '1'
				SET @SQL = @SQL + ' AND InOut.Serial LIKE ''%'' + @Serial + ''%'''
			ELSE
				SET @SQL = @SQL + ' AND InOut.Serial = @Serial'
set @SQL=@SQL+'				
				UNION ALL
				--加上序列号调整单的数据
				SELECT	DISTINCT
						bi.checke,  
						null as id,
						bi.BillNumberId,
						bi.BillDate,
						bi.BillCode,
						bi.BillType,
						bi.Comment,
						bi.explain,
						Bi.RedWord,
						bi.etypeid,
						bi.stypeid,
						NULL AS ktypeid,
						bi.btypeid as dealbtypeid,
						inout.PtypeId
				FROM 	SerialAdjustIndex Bi
				INNER JOIN gp_inoutPtypeSerial InOut ON InOut.BillNumberId = Bi.BillNumberId
				INNER JOIN #GetManDTypeId D ON D.TypeId = Bi.DTypeId
				INNER JOIN #GetManSTypeId S ON S.TypeId = Bi.STypeId
				INNER JOIN #GetManETypeId E ON E.TypeId = Bi.ETypeId
				INNER JOIN #GetManBTypeId B ON B.TypeId = Bi.btypeid				
				WHERE   Bi.IfCheck = ''t''
						AND InOut.BillType=Bi.BillType
						AND Bi.RedWord = 0
						AND InOut.BillType = 203 '
IF @ModebtnSel = '1'
				SET @SQL = @SQL + ' AND InOut.Serial LIKE ''%'' + @Serial + ''%'''
			ELSE
				SET @SQL = @SQL + ' AND InOut.Serial = @Serial'
set @SQL=@SQL+'	
		) a  ORDER BY a.BillDate'
			
EXEC sp_executesql @SQL, N'@Serial VARCHAR(50)', @Serial

IF @chrRowsReturn = 0
	SET @SQL = '
	DECLARE @RowsCount numeric(18,0)
	SELECT @RowsCount = COUNT(*) FROM #temp

	SELECT  '
ELSE
	SET @SQL = @SQL + ' SELECT '

SET @SQL = @SQL + '
			bi.Checke,  
			bi.[id],
			bi.BillNumberID,
			bi.BillDate,
			bi.BillCode,
			bi.BillType,
			bi.Comment,
			bi.Explain,
			Bi.RedWord,
			bi.PTypeId,
			bi.dealbtypeid,
			bi.ETypeId,
			bi.STypeId,
			bi.KTypeId,
			0 AS TotalQty,
			0 AS TotalMoney'

IF @chrRowsReturn = 0
	SET @SQL = @SQL + ',
			@RowsCount AS RowsCount  into #Easy
	FROM	#temp bi
	WHERE	bi.sid >= ' + CAST((@intPageNo-1)*@uCount+1 AS varchar(50)) + '
			AND bi.sid <= ' + CAST(@intPageNo*@uCount AS varchar(50)) + '
			AND bi.checke <> ''''
	ORDER BY bi.sid'
ELSE
	SET @SQL = @SQL + ' FROM #temp bi WHERE bi.checke <> '''' ORDER BY bi.sid '

SET @SQL = @SQL + ' DROP TABLE #temp

select NEWID() id,b.[BillName],c.FullName AS cname,d.FullName AS dname,e.Serial,e.InKtypeTime,e.OutKtypeTime from #easy as a  
LEFT JOIN dbo.billname as b ON a.billtype = b.billtype 
LEFT JOIN dbo.ptype as c ON a.ptypeid = c.typeId 
LEFT JOIN dbo.btype as d ON a.dealbtypeid = d.typeid 
inner JOIN gp_inoutPtypeSerial as e ON a.billnumberid = e.billnumberid 
" + serialWhere + @"'	
EXEC sp_executesql @SQL, N'@FilterSerial NVARCHAR(4000), @FilterInterunit NVARCHAR(4000), @FilterCommodity NVARCHAR(4000), @FilterStart DATETIME, @FilterEnd DATETIME', @snNO, @interunitName, @commodityName, @startBuyDate, @endBuyDate

--以上代码是exec Gp_QuerySerialBill @OperatorId='00001',@Serial='1',@ModebtnSel=2,@intPageNo=1,@chrRowsReturn='0',@ETypeId='',@DTypeId='',@STypeId='00001',@dealbtypeid='',@KTypeId='',@PTypeId=''

DROP TABLE #GetManKTypeId,#GetManPTypeId,#GetManBTypeId,#GetManETypeId,#GetManSTypeId,#GetManDTypeId
";
                // The whole batch runs as one command on one connection, so the # temp tables stay
                // visible inside both sp_executesql calls. Paging is fixed in the batch: page 1,
                // sized by LoginUser.UserDeRowCount or 14 when that is zero. @chrRowsReturn ''
                // converts to 0 when compared with 0, so the paging branch builds #Easy. For size
                // 14 the page covers sid (1-1)*14+1 = 1 to 1*14 = 14.
                using (System.Data.Common.DbCommand cmd = DbInstance.GetSqlStringCommand(sqlStatement))
                {
                    // Feeds both the batch's @Serial, used for the substring search of bills, and
                    // the later @FilterSerial exact match. It has no ?? fallback, unlike the four
                    // parameters below.
                    DbInstance.AddInParameter(cmd, "snNO", DbType.String, filter.SerialNumber);
                    // These are always bound. The dynamic SQL references only the ones whose
                    // clause serialWhere added, and the rest are passed but not used.
                    DbInstance.AddInParameter(cmd, "interunitName", DbType.String, filter.InterunitTypeID ?? string.Empty);
                    DbInstance.AddInParameter(cmd, "commodityName", DbType.String, filter.CommodityTypeID ?? string.Empty);
                    // Null dates go as DBNull and reach the dynamic SQL as @FilterStart and
                    // @FilterEnd.
                    DbInstance.AddInParameter(cmd, "startBuyDate", DbType.DateTime, (object)filter.StartBuyDate ?? DBNull.Value);
                    DbInstance.AddInParameter(cmd, "endBuyDate", DbType.DateTime, (object)filter.EndBuyDate ?? DBNull.Value);
                    dtSerialNumberGlorious = DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
                return dtSerialNumberGlorious;
            }
            catch (CrmCustomException)
            {
                // Same handling as the other query method: custom exceptions pass straight
                // through.
                throw;
            }
            catch (DbException ex)
            {
                // Errors raised anywhere in the batch, including inside either dynamic statement,
                // arrive as DbException and are logged here.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Other failures, such as a null filter, are logged as unknown and wrapped.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

    }

}
