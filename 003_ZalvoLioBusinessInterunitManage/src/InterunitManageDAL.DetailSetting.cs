/*
 * Reads and writes interunit list settings, search results, status rows and field definitions by
 * building one DbCommand per call from DbInstance, binding parameters and running it. Each call is
 * either a stored procedure or inline SQL, and returns the first table, a whole DataSet or an
 * output-parameter value. Configuration lives in CRM_UserConfig rows keyed by EmployeeTypeID and
 * ParamName. UpdateDetailSetting rewrites four of those groups, and SelectListCobjectSum reads two
 * of them back. Every method handles errors the same way: CrmCustomException passes through
 * unchanged, while any other exception is logged with a resource text and rethrown as
 * ProgramException carrying only the message.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Resources = ZalvoLio.Common.Resources;
namespace ZalvoLio.Business.InterunitManage
{
	public partial class InterunitManageDAL:CrmDalBase
	{
		/// <summary>
		/// Runs a paged keyword search and returns one page of rows, with the total match count in
		/// rowcount. A null or blank keyword becomes an empty string; any other keyword is trimmed
		/// and passed through ReplaceSqlInjectChar. The five boolean options go to the procedure as
		/// separate bit parameters.
		/// </summary>
		public DataTable SelectInterunitKey(InterunitKeyQueryFilter option,int pageIndex,int pageSize,out int rowcount)
		{
			try
			{
				string sql="spCRM_InterunitKeyQuery_2";
				using (DbCommand cmd=DbInstance.GetStoredProcCommand(sql))
				{
					DbInstance.AddInParameter(cmd,"@chvEmployeeTypeID",DbType.String,option.User);
					DbInstance.AddInParameter(cmd,"@chvKeywords",DbType.String,string.IsNullOrWhiteSpace(option.Keywords)?string.Empty:option.Keywords.Trim().ReplaceSqlInjectChar());
					DbInstance.AddInParameter(cmd,"@InterName",DbType.Boolean,option.InterName);
					DbInstance.AddInParameter(cmd,"@Intertel",DbType.Boolean,option.Intertel);
					DbInstance.AddInParameter(cmd,"@LinkName",DbType.Boolean,option.LinkName);
					DbInstance.AddInParameter(cmd,"@LinkTel",DbType.Boolean,option.LinkTel);
					
					DbInstance.AddInParameter(cmd,"@LinkMobile",DbType.Boolean,option.LinkMobile);
					DbInstance.AddInParameter(cmd,"@PageIndex",DbType.Int32,pageIndex);
					DbInstance.AddInParameter(cmd,"@PageSize",DbType.Int32,pageSize);
					// The size of 4 matches the byte width of an Int32 output value.
					DbInstance.AddOutParameter(cmd,"@RowCount",DbType.Int32,4);
					DataTable result=DbInstance.ExecuteDataSet(cmd).Tables[0];
					// The output parameter is read only after ExecuteDataSet has finished, because
					// its value arrives at the end of execution. If the procedure leaves it as
					// DBNull, Convert.ToInt32 throws InvalidCastException, and the last catch
					// turns that into a ProgramException.
					rowcount=Convert.ToInt32(DbInstance.GetParameterValue(cmd,"@RowCount"));
					return result;
				}
			}
			catch (CrmCustomException)
			{
				// This catch comes first so that the application's own exceptions reach the caller
				// with their type and stack intact, instead of being wrapped by the general catch
				// below.
				throw;
			}
			catch (DbException dbex)
			{
				// The logged text is the localized resource message followed by the exception's
				// full ToString, so the stack trace goes to the log. The thrown ProgramException
				// carries only the message.
				Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		/// <summary>
		/// Looks up interunits for a typed name, passing the employee type and the cleaned name
		/// text, and returns the first result table.
		/// </summary>
		public DataTable SelectNameMatchInterunits(string usertypeid,string name)
		{
			try
			{
				string sql="spCRM_InterunitQueryForAjax_2";
				using (DbCommand cmd=DbInstance.GetStoredProcCommand(sql))
				{
					DbInstance.AddInParameter(cmd,"@chvEmployeeTypeID",DbType.String,usertypeid);
					DbInstance.AddInParameter(cmd,"@value",DbType.String,name.ReplaceSqlInjectChar());
					return DbInstance.ExecuteDataSet(cmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		public DataTable SelectDetailSetting(string usertypeid,string styleTypeId,string colName,bool checkeRight)
		{
			try
			{
				using (DbCommand cmd=this.DbInstance.GetStoredProcCommand("spCRM_GetInterunitListViewConfig"))
				{
					this.DbInstance.AddInParameter(cmd,"@EmployeeTypeID",DbType.String,usertypeid);
					this.DbInstance.AddInParameter(cmd,"@StyleTypeID",DbType.String,styleTypeId);
					this.DbInstance.AddInParameter(cmd,"@Object",DbType.String,colName);
					this.DbInstance.AddInParameter(cmd,"@Flag",DbType.Int32,Convert.ToInt32(checkeRight));
					return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		public int SelectListSetting(string styleTypeId)
		{
			try
			{
				using (DbCommand cmd=this.DbInstance.GetStoredProcCommand("spCRM_GetInterunitListStatus"))
				{
					this.DbInstance.AddInParameter(cmd,"@StyleTypeID",DbType.String,styleTypeId);
					this.DbInstance.AddOutParameter(cmd,"@ListFlag",DbType.Int32,4);
					this.DbInstance.ExecuteNonQuery(cmd);
					return Convert.ToInt32(this.DbInstance.GetParameterValue(cmd,"@ListFlag"));
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		public DataSet SelectListCobjectSum(string styleTypeId)
		{
			try
			{
				using (DbCommand cmd=DbInstance.GetSqlStringCommand(
				@"
                declare @l int
                select @StyleTypeID=EmployeeTypeid,@l=max(len(EmployeeTypeid)) from CRM_UserConfig where left(@StyleTypeID,len(EmployeeTypeid))=EmployeeTypeid and EmployeeTypeid<>'' and ParamName='InterListCoObjectSumColConfig' group by EmployeeTypeid 
                select [value] from CRM_UserConfig where  EmployeeTypeID=@StyleTypeID and ParamName='InterListCoObjectSumColConfig'
                select [value] from CRM_UserConfig where  EmployeeTypeID=@StyleTypeID and ParamName='InterListCoObjectSumColMonthRange'
                "
				))
				{
					DbInstance.AddInParameter(cmd,"@StyleTypeID",DbType.String,styleTypeId);
					return DbInstance.ExecuteDataSet(cmd);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		/// <summary>
		/// Builds one SQL batch that deletes all four InterList config groups for the style and
		/// then inserts fresh rows. Because the deletes always run, a null leftObjects, a null
		/// coobjectsum or a None listObjectFlag leaves that group empty afterwards. The month-range
		/// row is inserted in every case.
		/// </summary>
		public void UpdateDetailSetting(string styleTypeId,List<InterunitDetailLyaoutInfo> leftObjects,InterunitListCoObjectType listObjectFlag,List<CrmBizObjectType> coobjectsum,string monthrange)
		{
			try
			{
				StringBuilder sb=new StringBuilder();
				sb.Append(
				@"
                    DELETE dbo.CRM_UserConfig WHERE EmployeeTypeID=@Style AND ParamName='InterListViewConfig';
                    DELETE dbo.CRM_UserConfig WHERE EmployeeTypeID=@Style AND ParamName='InterListColConfig';
                    DELETE dbo.CRM_UserConfig WHERE EmployeeTypeID=@Style AND ParamName='InterListCoObjectSumColConfig';
                    DELETE dbo.CRM_UserConfig WHERE EmployeeTypeID=@Style AND ParamName='InterListCoObjectSumColMonthRange';
                    ");
				if (leftObjects!=null)
				{
					// Each layout item gets its own set of numbered placeholders: @Name0, @Value0,
					// @SortOrder0 and @Layout0 for the first, @Name1 and so on for the next. The
					// bind loop further down must use the same zero-based order so that the names
					// match.
					for (int i=0;i < leftObjects.Count;i++)
					{
						sb.AppendFormat(
						@"INSERT INTO dbo.CRM_UserConfig
                                            ( ParamName ,
                                                EmployeeTypeID ,
                                                Name ,
                                                ShowTitle ,
                                                Value ,
                                                SortOrder,
                                                Layout
                                            )
                                    VALUES  ( 'InterListViewConfig' , -- CoObject - varchar(20)
                                                @Style , -- EmployeeTypeID - varchar(30)
                                                @Name{0} , -- Name - varchar(50)
                                                'Col1' , -- ShowTitle - varchar(200)
                                                @Value{0} , -- Value - varchar(200)
                                                @SortOrder{0},  -- SortOrder - int
                                                @Layout{0} --Layout
                                            );",i);
					}
				}
				// With None, no InterListColConfig row is written at all. Otherwise one row stores
				// the flag's integer value with SortOrder 0.
				if (listObjectFlag!=InterunitListCoObjectType.None)
				{
					sb.Append(
						@"INSERT INTO dbo.CRM_UserConfig
                                            ( ParamName ,
                                                EmployeeTypeID ,
                                                Name ,
                                                ShowTitle ,
                                                Value ,
                                                SortOrder
                                            )
                                    VALUES  ( 'InterListColConfig' , -- CoObject - varchar(20)
                                                @Style , -- EmployeeTypeID - varchar(30)
                                                '' , -- Name - varchar(50)
                                                '' , -- ShowTitle - varchar(200)
                                                @listObjectFlag , -- Value - varchar(200)
                                                0  -- SortOrder - int
                                            );");
				}
				// The ids arrive as one comma-joined string, and dbo.f_split turns them into one
				// row each. For example, two types with integer values 3 and 7 give "3,7" and two
				// rows whose Value is 3 and 7.
				if (coobjectsum!=null)
				{
					sb.Append(
						@"INSERT INTO dbo.CRM_UserConfig
                                            ( ParamName ,
                                                EmployeeTypeID ,
                                                Name ,
                                                ShowTitle ,
                                                Value ,
                                                SortOrder
                                            )
                                    select 'InterListCoObjectSumColConfig',@Style,'','',a.a,0 from dbo.f_split(@coobjectsum,',') a
                                    ;");
				}
				sb.Append(
						@"INSERT INTO dbo.CRM_UserConfig(ParamName ,EmployeeTypeID ,Name ,ShowTitle ,Value ,SortOrder)
                                    Values('InterListCoObjectSumColMonthRange',@Style,'','',@MonthRange,0);");
				// All the deletes and inserts go to the server as a single command text and run in
				// one execution.
				using (DbCommand cmd=this.DbInstance.GetSqlStringCommand(sb.ToString()))
				{
					this.DbInstance.AddInParameter(cmd,"@Style",DbType.String,styleTypeId);
					if (leftObjects!=null)
					{
						int i=0;
						foreach (InterunitDetailLyaoutInfo fi in leftObjects)
						{
							// Name holds the enum member's name and Value holds its integer. Both
							// come from the same ModuleType, so one row carries both forms.
							this.DbInstance.AddInParameter(cmd,string.Format("Name{0}",i),DbType.String,fi.ModuleType.ToString());
							this.DbInstance.AddInParameter(cmd,string.Format("Value{0}",i),DbType.Int32,Convert.ToInt32(fi.ModuleType));
							this.DbInstance.AddInParameter(cmd,string.Format("SortOrder{0}",i),DbType.Int32,fi.SortOrder);
							this.DbInstance.AddInParameter(cmd,string.Format("Layout{0}",i),DbType.Int32,Convert.ToInt32(fi.Layout));
							i++;
						}
					}
					if (coobjectsum!=null)
					{
						// This parameter is bound only when the matching INSERT … f_split
						// statement was appended above, since both checks test coobjectsum for
						// null.
						this.DbInstance.AddInParameter(cmd,"@coobjectsum",DbType.String,string.Join(",",
						(
							from item in coobjectsum
							select (int)item).ToList<int>()));
					}
					this.DbInstance.AddInParameter(cmd,"@MonthRange",DbType.String,monthrange);
					this.DbInstance.AddInParameter(cmd,"@listObjectFlag",DbType.Int32,Convert.ToInt32(listObjectFlag));
					this.DbInstance.ExecuteNonQuery(cmd);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		/// <summary>
		/// Returns status rows for several interunits under one style. The ids are joined with
		/// commas into one string, so an empty array sends an empty string. A null array makes
		/// string.Join throw, and that surfaces as a ProgramException.
		/// </summary>
		public DataTable SelectInterunitStates(string[] interunits,string style)
		{
			try
			{
				using (DbCommand cmd=this.DbInstance.GetStoredProcCommand("spCRM_GetInterunitStatus"))
				{
					this.DbInstance.AddInParameter(cmd,"@interunits",DbType.String,string.Join(",",interunits));
					this.DbInstance.AddInParameter(cmd,"@StyleTypeID",DbType.String,style);
					return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		public DataTable SelectInterunitStates(string[] interunits,int flag)
		{
			try
			{
				using (DbCommand cmd=this.DbInstance.GetSqlStringCommand("select * from dbo.funCRM_getInterunitStatus(@interunits,@curdate,@Falg)"))
				{
					this.DbInstance.AddInParameter(cmd,"@interunits",DbType.String,string.Join(",",interunits));
					this.DbInstance.AddInParameter(cmd,"@curdate",DbType.String,DateTime.Now.ToShortDateString());
					this.DbInstance.AddInParameter(cmd,"@Falg",DbType.Int32,flag);
					return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		/// <summary>
		/// Marks an interunit type as changed. If a CRM_ModifyInterUnit row exists for the id, its
		/// ModifyDate is set to the server's GETDATE(); otherwise a new row with that date is
		/// inserted. Both branches use the database clock, not the application's.
		/// </summary>
		public void InterunitChange(string interunitTypeId)
		{
			try
			{
				string sql=
				@"IF EXISTS(select ID from CRM_ModifyInterUnit WHERE InterUnitTypeID=@InterunitTypeID) 
                                    BEGIN 
                                        UPDATE CRM_ModifyInterUnit SET ModifyDate=getdate()  WHERE InterUnitTypeID=@InterunitTypeID
                                    END 
                                ELSE 
                                    BEGIN 
                                        INSERT INTO CRM_ModifyInterUnit(InterUnitTypeID,ModifyDate)VALUES(@InterunitTypeID,GETDATE()) 
                                    END ";
				using (DbCommand cmd=this.DbInstance.GetSqlStringCommand(sql))
				{
					this.DbInstance.AddInParameter(cmd,"@InterunitTypeID",DbType.String,interunitTypeId.ReplaceSqlInjectChar());
					this.DbInstance.ExecuteNonQuery(cmd);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		public DataTable SelectNewChangeList(string usertypeid,string typeId,int pageIndex=1,int pageSize=30)
		{
			try
			{
				using (DbCommand cmd=this.DbInstance.GetStoredProcCommand("spCRM_InterunitCoDataList"))
				{
					this.DbInstance.AddInParameter(cmd,"@EmployeeTypeID",DbType.String,usertypeid);
					this.DbInstance.AddInParameter(cmd,"@interunitTypeID",DbType.String,typeId);
					this.DbInstance.AddInParameter(cmd,"@PageSize",DbType.Int32,pageSize);
					this.DbInstance.AddInParameter(cmd,"@PageNo",DbType.Int32,pageIndex);
					return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		public string SelectInterunitSingleStatus(string typeId,InterunitDetailObjectType objectType)
		{
			try
			{
				using (DbCommand cmd=this.DbInstance.GetStoredProcCommand("spCRM_GetInterunitSingleStatus"))
				{
					this.DbInstance.AddInParameter(cmd,"@interunittypeid",DbType.String,typeId);
					this.DbInstance.AddInParameter(cmd,"@flag",DbType.String,objectType);
					this.DbInstance.AddOutParameter(cmd,"@result",DbType.String,100);
					this.DbInstance.ExecuteNonQuery(cmd);
					return this.DbInstance.GetParameterValue(cmd,"@result").ToString();
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		/// <summary>
		/// Returns the custom settings for the ten fixed LinkMan tags listed below, ordered by
		/// SortOrder. A tag that has no row is simply absent from the result.
		/// </summary>
		public DataTable SelectLinkManCustomerFieldList()
		{
			try
			{
				string sql=
				@"
                                SELECT  CoTableField ,
                                        IsSecrecy ,
                                        TagObjectName,
                                        TagObjectValue
                                FROM    [CRM_ConstDefineCusSetting]
                                WHERE   [CoObject] = 'LinkMan'
                                        AND TagObjectName IN ( 'TAG_LINKMAN_NAME', 'TAG_LINKMAN_SEX',
                                                               'TAG_LINKMAN_JOB', 'TAG_LINKMAN_MOBILEPHONE',
                                                               'TAG_LINKMAN_QQ', 'TAG_LINKMAN_OFFICEEMAIL',
                                                               'TAG_LINKMAN_PERSONEMAIL',
                                                               'TAG_LINKMAN_CLASSIFICATION1',
                                                               'TAG_LINKMAN_OFFICEPHONE', 'TAG_LINKMAN_CALL' )
                                ORDER BY SortOrder ASC ;
                                ";
				using (DbCommand cmd=this.DbInstance.GetSqlStringCommand(sql))
				{
					return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		/// <summary>
		/// Lists interunit fields for a template (template 1 by default) that are shown either on
		/// the add form or in the list. Rows with ShowType 12 or 21 and the named tag fields are
		/// left out, and the result is ordered by SortOrder.
		/// </summary>
		public DataTable SelectKeyWordsColumnList(int templateId=1)
		{
			try
			{
				string sql=
				@"SELECT * FROM CRM_ConstDefineCusSetting 
                                WHERE CoTempletID = @TemplateId 
                                and CoObject='Interunit' 
                                and ([IsShowinadd] = 1 or isshow=1) 
                                and ShowType not In(12,21)
                                and TagObjectName NOT IN(   'TAG_INTERUNIT_STYLE','TAG_INTERUNIT_CLASSIFICATION1',
                                                            'TAG_INTERUNIT_CLASSIFICATION2','TAG_INTERUNIT_CLASSIFICATION3',
                                                            'TAG_INTERUNIT_CLASSIFICATION4','InterunitExpField1',
                                                            'InterunitExpField2','InterunitExpField3','TAG_INTERUNIT_CREATEDATE','TAG_INTERUNIT_MODIFYDATE')
                                order by SortOrder ASC";
				using (DbCommand cmd=this.DbInstance.GetSqlStringCommand(sql))
				{
					this.DbInstance.AddInParameter(cmd,"@TemplateId",DbType.Int32,templateId);
					return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
		/// <summary>
		/// Returns the fields that can be edited across many rows. Static interunit fields are
		/// followed by dynamic custom fields, and each row has an IsDynamic marker of 0 or 1.
		/// </summary>
		public DataTable SelectMoreRowModifyColumnList(int templateId=1,bool isColumnShow=false,string removeIds="")
		{
			try
			{
				var idsList=new List<int>();
				// Split always returns at least one element, so the Length check always passes.
				// Entries that are not integers are dropped quietly; for example, "3,x,5" gives
				// [3,5]. A null removeIds throws here, and that ends as a ProgramException.
				var removeIdArr=removeIds.Split(',');
				if (removeIdArr.Length > 0)
				{
					foreach (var idStr in removeIdArr)
					{
						int outVal=0;
						if (int.TryParse(idStr,out outVal))
						{
							idsList.Add(outVal);
						}
					}
				}
				// Only the static half of the UNION gets the removal clause through {0}, so
				// removeIds never hides dynamic fields. The exclusion clause is added whenever
				// removeIds is not blank, even if no integers were parsed. In that case the SQL
				// ends with an empty NOT IN() list, the server rejects it, and a ProgramException
				// results. The ids are written into the text as formatted integers.
				string sqlFormat="";

				// The column-display variant excludes only the three link-person tags. Its removal
				// subquery never matches TAG_INTERUNIT_NAME, so the name field stays in the result
				// even if its ID is listed.
				if (isColumnShow)
				{
					sqlFormat=string.Format(
					@"SELECT * FROM (
                                SELECT [TagObjectName],[TagObjectValue],0 AS IsDynamic,[SortOrder],ShowType,CoTableField FROM CRM_ConstDefineCusSetting 
                                WHERE CoTempletID = @CoTempletID
	                                and CoObject='Interunit' 
	                                and [IsShowinadd] = 1
                                    AND [ShowType] <> 32
	                                and TagObjectName NOT IN( 
	                                    'TAG_INTERUNIT_LINKPERSON','TAG_INTERUNIT_LINKPERSONMOBILE','TAG_INTERUNIT_LINKPERSONTEL'
	                                )
                                    {0}
                                UNION ALL
                                SELECT  Name as  TagObjectName,DisplayName AS TagObjectValue,1 AS IsDynamic,[ID] AS SortOrder,ShowType,name AS CoTableField
                                FROM    dbo.CRM_CustomFieldConfig
                                WHERE   ConfigType = (SELECT TOP 1 ID FROM dbo.CRM_CustomHtml WHERE FieldType=19 AND CoTemplateID=@CoTempletID)
	                                AND isShowInAdd=1
                                    AND [ShowType] <> 32
                                ) AS a
                                ORDER BY IsDynamic ASC,[SortOrder] ASC",
					string.IsNullOrWhiteSpace(removeIds) ? ""
					:
					" AND ID NOT IN(\r\n                                    SELECT [ID] FROM [dbo].[CRM_ConstDefineCusSetting] WHERE CoTempletID = @CoTempletID\r\n\t                                and CoObject='Interunit' \r\n\t                                and [IsShowinadd] = 1 AND ID IN(" + string.Join(",",idsList) + ")\r\n\t                                AND [TagObjectName] <> 'TAG_INTERUNIT_NAME')"
					);
				}
				else
				{
					// The editing variant also excludes names, styles, departments, owners, serial
					// number and dates, and it removes the listed IDs directly.
					sqlFormat=string.Format(
					@"SELECT * FROM (
                                SELECT [TagObjectName],[TagObjectValue],0 AS IsDynamic,[SortOrder],ShowType,CoTableField FROM CRM_ConstDefineCusSetting 
                                WHERE CoTempletID = @CoTempletID
	                                and CoObject='Interunit' 
	                                and [IsShowinadd] = 1
                                    AND [ShowType] <> 32
	                                and TagObjectName NOT IN( 
	                                    'TAG_INTERUNIT_LINKPERSON','TAG_INTERUNIT_LINKPERSONMOBILE','TAG_INTERUNIT_LINKPERSONTEL'
	                                    ,'TAG_INTERUNIT_MANAGERTYPEID','TAG_INTERUNIT_USERTYPEID1','TAG_INTERUNIT_USERTYPEID2','TAG_INTERUNIT_DEPARTMENT1'
	                                    ,'TAG_INTERUNIT_DEPARTMENT2','TAG_INTERUNIT_DEPARTMENT3','TAG_INTERUNIT_DEPARTMENT4'
	                                    ,'TAG_INTERUNIT_DEPARTMENT','TAG_INTERUNIT_SERIALNUMBER','TAG_INTERUNIT_NAME','TAG_INTERUNIT_STYLE'
                                        ,'TAG_INTERUNIT_CREATEDATE','TAG_INTERUNIT_MODIFYDATE'
	                                )
                                    {0}
                                UNION ALL
                                SELECT  Name as  TagObjectName,DisplayName AS TagObjectValue,1 AS IsDynamic,[ID] AS SortOrder,ShowType,name AS CoTableField
                                FROM    dbo.CRM_CustomFieldConfig
                                WHERE   ConfigType = (SELECT TOP 1 ID FROM dbo.CRM_CustomHtml WHERE FieldType=19 AND CoTemplateID=@CoTempletID)
	                                AND isShowInAdd=1
                                    AND [ShowType] <> 32
                                ) AS a
                                ORDER BY IsDynamic ASC,[SortOrder] ASC",
					string.IsNullOrWhiteSpace(removeIds) ? ""
					:
					" and ID NOT IN(" + string.Join(",",idsList) + ")"
					);
				}



				// One @CoTempletID binding serves both halves of the UNION. The dynamic rows use
				// their ID as SortOrder and carry IsDynamic 1, so they sort after all static
				// fields.
				using (DbCommand cmd=this.DbInstance.GetSqlStringCommand(sqlFormat))
				{
					this.DbInstance.AddInParameter(cmd,"@CoTempletID",DbType.Int32,templateId);
					return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.DATA_ACCESS_ERROR,dbex));
				throw new ProgramException(dbex.Message);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}",Resources.UILang.Base.UNKNOWN_ERROR,ex));
				throw new ProgramException(ex.Message);
			}
		}
	}
}
