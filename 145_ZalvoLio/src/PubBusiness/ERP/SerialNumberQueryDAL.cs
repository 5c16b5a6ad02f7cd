/*
 * Reads serial-number trace reports from an ERP database into DataTables, and checks whether a
 * connection holds the expected database. IsRightDb probes for the sysdata table and its DBVersion
 * row. GetSerialNumberGlorious queries Sn_trace with a 50-row cap. GetSerialNumberV3ORA8 runs a
 * multi-step T-SQL script over the bill, lend and serial-adjust indexes. Both report methods turn
 * a SerialNumberFilter into WHERE text plus named parameters, run one command through the
 * inherited DbInstance and return the first table of the result. Database and other errors are
 * logged and rethrown as ProgramException, while CrmCustomException passes through unchanged.
 */
using System;
using System.Data;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.Model;



namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// Declares no fields of its own, and each method creates and disposes its own command, so the
    /// methods can be called in any order.
    /// </summary>
    public class SerialNumberQueryDAL : ErpDalBase
    {
        /// <summary>
        /// 判断数据库版本是否匹配
        /// </summary>
        public bool IsRightDb()
        {
            //ERPCOM数据库
            if (DbInstance.ExecuteScalar(
                    CommandType.Text,
                    @"
                        select 1 from dbo.sysobjects 
                        where id = object_id(N'[dbo].[sysdata]')
                            and OBJECTPROPERTY(id, N'IsUserTable') = 1"
                ) == null)
            {
                // ExecuteScalar yields null when the query returns no row. A missing sysdata table
                // therefore ends the check here, before the second query could fail on an unknown
                // object name.
                return false;
            }

            //ERP数据版本号
            if (DbInstance.ExecuteScalar(
                    CommandType.Text,
                    @"select SubValue from sysdata where SubName='DBVersion'"
                ) == null)
            {
                // Reached when sysdata exists but holds no DBVersion row. Both probes must find a
                // row for the database to count as matching.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取序列号报表信息光辉版
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetSerialNumberGlorious(SerialNumberFilter filter)
        {
            try
            {
                // Starts as a table without columns. A FilterType other than 1 or 2 runs no query
                // and returns it as it is.
                DataTable dt = new DataTable();

                // Mode 1 splits the filter in two. Serial and date limits apply to the Sn_trace
                // rows inside the derived table, while party and item names apply after the lookup
                // joins, because those names exist only on btype and ptype.
                if (filter.FilterType == 1)
                {
                    // The '1=1' lets every optional clause start with AND, whether or not an
                    // earlier clause was added.
                    string sh = " WHERE 1=1 ";
                    if (!string.IsNullOrWhiteSpace(filter.SerialNumber))
                    {
                        // Partial match, with the % signs added on the server: 'A12' matches
                        // 'XA123'.
                        sh += " AND st.snNo like '%' + @snNo + '%'";
                    }
                    // Dates go into the SQL text as the DateTime's string form inside CAST(... AS
                    // DATETIME), not as parameters. Three cases cover both ends, start only and
                    // end only.
                    if (filter.StartBuyDate != null)  //交易日期
                    {
                        if (filter.EndBuyDate != null)
                        {
                            // BETWEEN includes both ends, so an end value at midnight leaves out
                            // later times on that same day.
                            sh += "AND st.dlydate BETWEEN CAST('" + filter.StartBuyDate.Value + "' AS DATETIME) AND CAST('" + filter.EndBuyDate.Value
                             + "' AS DATETIME)";
                        }
                        else
                        {
                            sh += "AND st.dlydate >= CAST('" + filter.StartBuyDate.Value + "' AS DATETIME)";
                        }
                    }
                    else if (filter.EndBuyDate != null)
                    {
                        sh += "AND st.dlydate <= CAST('" + filter.EndBuyDate.Value + "' AS DATETIME)";
                    }

                    // This second clause goes on the outer query, after btype and ptype are joined
                    // in, so it can test their name columns.
                    string h = " WHERE 1=1 ";    //往来单位
                    if (!string.IsNullOrWhiteSpace(filter.InterunitTypeID))
                    {
                        // InterunitTypeID is matched as text against the party's full name, not
                        // compared as an id.
                        h += " AND b.bfullname LIKE '%' + @interunitName + '%'";
                    }
                    if (!string.IsNullOrWhiteSpace(filter.CommodityTypeID))   //商品
                    {
                        // CommodityTypeID is likewise matched as text against the product name.
                        h += " AND d.pname LIKE '%' + @commodityName + '%'";
                    }
                    // TOP 50 has no ORDER BY, so the server picks which 50 rows return, and
                    // NEWID() gives each row a fresh id on every call. Number is blanked for trace
                    // rows flagged isDeleted = 1. The LEFT JOINs keep trace rows that have no
                    // matching voucher, party, type or product.
                    string sql = @"
                                        SELECT  TOP 50 NEWID() id,a.[Number] ,a.[SnNo],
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
                                                    " + sh + " ) a "
                                    + "LEFT JOIN dbo.btype b ON a.btypeid = b.btypeid "
                                    + "LEFT JOIN dbo.Vchtype c ON a.vchtype = c.vchtype "
                                    + "LEFT JOIN dbo.ptype d ON a.ptypeid = d.ptypeid "
                                    + h;
                    // Each parameter is added under the same condition that put its name into the
                    // SQL text. A name used in the text without a matching parameter makes SQL
                    // Server reject the command.
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                    {
                        if (!string.IsNullOrWhiteSpace(filter.SerialNumber))
                        {
                            DbInstance.AddInParameter(cmd, "snNo", DbType.String, filter.SerialNumber);
                        }
                        if (!string.IsNullOrWhiteSpace(filter.InterunitTypeID))
                        {
                            DbInstance.AddInParameter(cmd, "interunitName", DbType.String, filter.InterunitTypeID);
                        }
                        if (!string.IsNullOrWhiteSpace(filter.CommodityTypeID))
                        {
                            DbInstance.AddInParameter(cmd, "commodityName", DbType.String, filter.CommodityTypeID);
                        }
                        // Only the first table of the DataSet is kept, since the query returns a
                        // single result set.
                        dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }
                }//end if
                // Mode 2 filters on the serial alone and ignores the date, party and item fields.
                if (filter.FilterType == 2)
                {
                    // There is no '1=1' prefix here, so this is the only condition and it is
                    // always applied.
                    string sh = @" st.snNo like '%' + @snNo + '%'";

                    string sql = @"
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
                                        WHERE   " + sh + @"
                                    ) a
                                    LEFT JOIN dbo.btype b ON a.btypeid = b.btypeid
                                    LEFT JOIN dbo.Vchtype c ON a.vchtype = c.vchtype
                                    LEFT JOIN dbo.ptype d ON a.ptypeid = d.ptypeid
                            ";
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                    {
                        // A null serial becomes an empty string, which gives LIKE '%%'. That
                        // matches every trace row with a non-null snno, still capped at 50.
                        DbInstance.AddInParameter(cmd, "snNo", DbType.String, filter.SerialNumber ?? string.Empty);
                        dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }
                }//end if

                return dt;
            }
            catch (CrmCustomException)
            {
                // Rethrown with its stack intact so business errors reach the caller unwrapped.
                // This clause must stay ahead of the general Exception clause.
                throw;
            }
            catch (DbException ex)
            {
                // The log gets the localized label plus the full exception with its stack. The
                // thrown ProgramException carries only the message text.
                Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, including one from indexing Tables[0], is logged under the
                // unknown-error label and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取序列号报表信息通用版
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetSerialNumberV3ORA8(SerialNumberFilter filter)
        {
            try
            {
                DataTable dt = new DataTable();

                // These clauses end up in the script's final SELECT, which joins #easy to
                // gp_inoutPtypeSerial as e, billname, ptype as c and btype as d. They filter the
                // serial rows of the bills already found, not the bill search itself.
                string sh = " WHERE 1=1 ";
                if (!string.IsNullOrWhiteSpace(filter.SerialNumber))
                {
                    // Exact equality here, unlike the fuzzy LIKE the script uses to find bills.
                    // Text 'A1' finds a bill holding serials A1 and A12, and only the A1 row
                    // survives this clause.
                    sh += " AND e.serial = @exactSerial";
                }
                if (!string.IsNullOrWhiteSpace(filter.InterunitTypeID))  //往来单位
                {
                    // Quotes are doubled because sh is pasted inside a T-SQL string literal that
                    // the script later executes. ''%'' becomes '%' once that string is parsed.
                    sh += " AND d.fullname LIKE ''%'' + @interunitName + ''%''";
                }
                if (!string.IsNullOrWhiteSpace(filter.CommodityTypeID))  //商品
                {
                    sh += " AND c.fullname LIKE ''%'' + @commodityName + ''%''";
                }
                // A row qualifies when either its InKtypeTime or its OutKtypeTime falls in the
                // range.
                if (filter.StartBuyDate != null)  //交易日期
                {
                    if (filter.EndBuyDate != null)
                    {
                        // With both bounds, the two appends form AND ((in range) OR (out range)).
                        // The closing parentheses are split across the two lines and must stay
                        // balanced.
                        sh += "AND ((e.InKtypeTime >= CAST(''" + filter.StartBuyDate.Value + "'' AS DATETIME) AND e.InKtypeTime <= CAST(''" + filter.EndBuyDate.Value
                             + "'' AS DATETIME))";
                        sh += " OR (e.OutKtypeTime >= CAST(''" + filter.StartBuyDate.Value + "'' AS DATETIME) AND e.OutKtypeTime <= CAST(''" + filter.EndBuyDate.Value
                            + "'' AS DATETIME)))";
                    }
                    else
                    {
                        // Start only: either time at or after the start is enough.
                        sh += "AND (e.InKtypeTime >= CAST(''" + filter.StartBuyDate.Value + "'' AS DATETIME) or e.OutKtypeTime >= CAST(''" + filter.StartBuyDate.Value
                         + "'' AS DATETIME))";
                    }
                }
                else if (filter.EndBuyDate != null)
                {
                    // End only: either time at or before the end is enough.
                    sh += "AND (e.InKtypeTime <= CAST(''" + filter.EndBuyDate.Value + "'' AS DATETIME) or e.OutKtypeTime <= CAST(''" + filter.EndBuyDate.Value
                            + "'' AS DATETIME))";
                }

                // The script sets its own values: operator '00001', fuzzy mode and page 1. Its
                // empty @chrRowsReturn converts to 0 when compared with 0, so the branch that
                // fills #Easy runs. With an empty serial, the first result set is the empty #temp,
                // so Tables[0] gets #temp's columns and no rows. Otherwise three UNION ALL
                // branches (BillIndex; LendIndex for types 71, 72, 87, 88; SerialAdjustIndex for
                // 203) fill #temp. Each branch is limited by inner joins to the #GetMan id tables
                // and by Serial LIKE '%text%', with any quote in the text doubled.
                string sql = @"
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

DECLARE @SQL VARCHAR(8000)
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
				SET @SQL = @SQL + ' AND InOut.Serial LIKE ''%' + REPLACE(@Serial, '''', '''''') + '%'''
			ELSE
				SET @SQL = @SQL + ' AND InOut.Serial =''' + REPLACE(@Serial, '''', '''''') + ''''
				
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
				SET @SQL = @SQL + ' AND InOut.Serial LIKE ''%' + REPLACE(@Serial, '''', '''''') + '%'''
			ELSE
				SET @SQL = @SQL + ' AND InOut.Serial = '''+ REPLACE(@Serial, '''', '''''') + ''''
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
				SET @SQL = @SQL + ' AND InOut.Serial LIKE ''%' + REPLACE(@Serial, '''', '''''') + '%'''
			ELSE
				SET @SQL = @SQL + ' AND InOut.Serial = '''+ REPLACE(@Serial, '''', '''''') + ''''
set @SQL=@SQL+'	
		) a  ORDER BY a.BillDate'
			
EXEC(@sql)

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
" + sh + @"'	
DECLARE @NSQL NVARCHAR(MAX) = @SQL
EXEC sp_executesql @NSQL,
	N'@exactSerial NVARCHAR(MAX), @interunitName NVARCHAR(MAX), @commodityName NVARCHAR(MAX)',
	@exactSerial = @exactSerial, @interunitName = @interunitName, @commodityName = @commodityName

--以上代码是exec Gp_QuerySerialBill @OperatorId='00001',@Serial='1',@ModebtnSel=2,@intPageNo=1,@chrRowsReturn='0',@ETypeId='',@DTypeId='',@STypeId='00001',@dealbtypeid='',@KTypeId='',@PTypeId=''

DROP TABLE #GetManKTypeId,#GetManPTypeId,#GetManBTypeId,#GetManETypeId,#GetManSTypeId,#GetManDTypeId
";

                // #temp and the #GetMan tables belong to the outer batch, so the nested EXEC calls
                // can see them. #Easy is created inside the sp_executesql batch and is dropped
                // when that batch ends, which is why the final SELECT over #easy sits in the same
                // dynamic string. @MKtypeid is never assigned and stays NULL. With @KTypeId '' the
                // test NOT ('' = '' AND NULL = '00000') is unknown, so the warehouse IN filter is
                // not appended.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // @snNO seeds @Serial, which the script tests with ISNULL and splices into its
                    // dynamic LIKE text.
                    DbInstance.AddInParameter(cmd, "snNO", DbType.String, filter.SerialNumber);
                    // All three are added every time, with null turned into an empty string,
                    // because the script passes them to sp_executesql whether or not sh refers to
                    // them.
                    DbInstance.AddInParameter(cmd, "exactSerial", DbType.String, filter.SerialNumber ?? string.Empty);
                    DbInstance.AddInParameter(cmd, "interunitName", DbType.String, filter.InterunitTypeID ?? string.Empty);
                    DbInstance.AddInParameter(cmd, "commodityName", DbType.String, filter.CommodityTypeID ?? string.Empty);
                    // SQL Server assigns identity values in ORDER BY order for INSERT ... SELECT,
                    // so sid follows BillDate and the page window pages by date. With @uCount 14,
                    // the default when UserDeRowCount is 0, page 1 keeps sid 1 to 14, and rows
                    // with an empty checke are left out.
                    dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                }

                return dt;
            }
            catch (CrmCustomException)
            {
                // Business exceptions pass through unchanged here too, ahead of the wrapping
                // clauses below.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only the message survives in the ProgramException; the stack is kept only in the
                // log entry written just above.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                // Unexpected errors are wrapped the same way, after being logged under the
                // unknown-error label.
                throw new ProgramException(ex.Message);
            }
        }
    }
}
