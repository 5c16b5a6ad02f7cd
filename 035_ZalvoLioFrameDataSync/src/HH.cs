/*
 * Synchronizes customer and commodity records between a CRM database and an ERP database, in
 * either direction, through one Enterprise Library Database object for each side. Synchronization
 * picks a branch by object kind and direction. It calls SynInitFromCrm or SynInitFromERP to load
 * the source rows and prepare lookup commands, builds its insert and update commands once, and
 * then loops over the rows, inserting or updating depending on whether a lookup in the target
 * finds a match. A failure on one row is collected as text and the loop goes on; the final message
 * and error code are set only after every row has been handled. ErpAddProductInit and
 * ErpEditProductInit prepare the ERP commodity commands, GetPYString and GetPYChar build a letter
 * abbreviation for commodity names, and ProductVerIsOK checks that the ERP database has the
 * expected shape and reads its version text.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.DataSync
{
	/// <summary>
	/// 辉煌网进销存数据同步类
	/// 从CRM同步客户到辉煌网，必须指定客户主分类。
	///  辉煌网客户则同步为客户子分类。
	///  
	/// </summary>
	public class HH : IDataSync
	{
		private Database db;	//CRM数据库，用于访问CRM数据
		private Database erpdb; //辉煌数据库，用于访问辉煌数据		

		/// <summary>
		/// Both connection strings are wrapped in SqlDatabase objects when the instance is built.
		/// Every method of the class reads or writes through these two fields, so one instance is
		/// bound to one CRM database and one ERP database.
		/// </summary>
		public HH(string crmconstr, string erpconstr)
		{
			this.db = new SqlDatabase(crmconstr);
			this.erpdb = new SqlDatabase(erpconstr);
			
		}

		#region IDataSync 成员
		/// <summary>
		/// CRM到辉煌网/辉煌网到CRM双向数据同步
		/// </summary>
		/// <param name="direction">0：从crm到辉煌网。1：辉煌网到crm。</param>
		/// <param name="crmTypeId">crm系统主分类</param>
		/// <param name="erpTypeId">辉煌网系统主分类</param>
		/// <param name="strObject">要同步的对象</param>
		/// <param name="dept">部门</param>
		/// <param name="errMsg">错误信息</param>
		/// <param name="errCode">错误代码</param>
		/// <param name="isSyncVip">是否同步vip客户，不用与分销</param>
		public void Synchronization(int direction, string crmTypeId, string erpTypeId, string strObject, string dept, out string errMsg, out int errCode, int isSyncVip=0)
		{
			// The outputs start as success with a completion message for the chosen direction.
			// They are replaced either by the message of an init helper that asks for an early
			// return, or by the row-error summary built at the end of this method.
			errCode = 0;
			if (direction == 0)
			{
				errMsg = "从CRM到辉煌版数据同步完成";
			}
			else
			{
				errMsg = "从辉煌版到CRM数据同步完成";
			}

			// An empty or whitespace department falls back to "001". That value is later passed to
			// CrmInterunitAddInit and written into the @chvDepartment parameter of the CRM
			// commodity insert.
			if (string.IsNullOrWhiteSpace(dept))
			{
				dept = "001";
			}

			// Holds one entry for each failed row. The loops append here instead of throwing, and
			// the length of this buffer alone decides whether errCode becomes -1 at the end.
			StringBuilder errmsg = new StringBuilder();
			DbCommand commandQuery1 = null; //查询辉煌名称是否已经存在的sql	
			DbCommand commandQuery2 = null; //查询客户联系人的sql
			DbCommand commandAdd = null;
			DbCommand commandUpdate = null;
			DbCommand commandQuery3 = null; //查询客户的sql
			DbCommand sqlUpdate = null; //已经同步的记录的更新时间
			DbCommand commandQuerycPerson = null; //查询辉煌中是否已存在该记录
			DataSet ds;
			DataSet ds2 = null;
			DataSet dsErp;
			DataSet dsErp2 = null;
			// These placeholders are passed to SynInitFromERP. Only Classification1 is passed by
			// ref, so it is the only one whose assigned value comes back to this method.
			object Classification1 = null;
			object Classification2 = null;
			object Classification3 = null;
			object Classification4 = null;
			object Classification6 = null;
			object Classification7 = null;
			object Classification8 = null;
			object typeId;
			int errcode;
			DataRow dr;
            // Holds the object word ("客户" or "商品") that the last string.Format puts into the {0} slot of the
            // final message. It stays empty for unsupported types.
            string objectName = "";
			string sqlstr = "";
			#region 依据类型确定数据来源
			// strObject is lower-cased, so the match ignores case. interunit and isingle share the
			// customer logic, commodity and csingle share the commodity logic, and any other value
			// only sets the unsupported-type message.
			switch (strObject.ToLower())
			{
                #region "客户数据同步"
                case "interunit":   //客户
                case "isingle":     //分销客户
					objectName = "客户";
					#region 客户数据同步逻辑
					switch (direction)
					{
						case 0: //从crm到辉煌进销存
							{
								// The type handed to SynInitFromCrm is 2 for interunit and 1 for
								// isingle. Both are positive, which selects the customer branch
								// there. Type 1 passes true to CrmSyncInterunitInit and type 2
								// passes false, and each has its own "no data" message.
								int interunitType = 0;
								if (strObject.ToLower() == "interunit")
								{
									interunitType = 2;
								}
								else
								{
									interunitType = 1;
								}

								//初始并检验同步源和目标数据
								if (SynInitFromCrm(ref commandQuery1, ref commandQuery2, ref sqlUpdate, ref commandQuerycPerson,
									crmTypeId, erpTypeId, ref errMsg, ref errCode, interunitType, ref ds2))
								{
									// A true result means the helper has already set errMsg and
									// errCode, either because no rows are pending or because the
									// ERP node is missing, so nothing is written to either
									// database.
									return;
								}
								sqlstr = "p_hh_BasicInsertB";
								// The ERP insert procedure's parameters are discovered from the
								// database. Every input parameter then gets a default by name, so
								// fields that are not mapped from CRM are never sent as null.
								commandAdd = erpdb.GetStoredProcCommand(sqlstr);
								// ReturnValue is added before DiscoverParameters here. For the
								// update command the order is the other way round.
								erpdb.AddParameter(commandAdd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue,
								  string.Empty, DataRowVersion.Default, DBNull.Value);
								erpdb.DiscoverParameters(commandAdd);
								foreach (System.Data.Common.DbParameter para in commandAdd.Parameters)
								{
									// Only parameters marked Output are skipped. The ReturnValue
									// parameter falls into the default case and is set to
									// DBNull.Value until the procedure runs.
									if (para.Direction == ParameterDirection.Output) continue;
									switch (para.ParameterName.ToLower())
									{
										case "@parid":
											// @parid receives erpTypeId, so each inserted customer
											// is created under the ERP node the caller named.
											para.Value = erpTypeId;
											break;

										case "@changerate":
											para.Value = "100";
											break;

										case "@name":
										case "@namepy":
										case "@email":
										case "@tel2":
										case "@mophone":
										case "@person2":
										case "@definput":
										case "@gatherbtypeid":
										case "@bank":
										case "@bankaccounts":
										case "@taxno":
										case "@comment":
										case "@areatypeid":
											para.Value = string.Empty;
											break;

										case "@artotal00":
										case "@aptotal00":
										case "@yrtotal00":
										case "@yptotal00":
										case "@arup":
										case "@apup":
										case "@changeday":
											para.Value = "0";
											break;

										case "@pricetype":
										case "@isstop":
                                        case "@skqx":
											para.Value = 0;
											break;

										default:
											para.Value = DBNull.Value;
											break;
									}
									// A case can assign null, for example when erpTypeId itself is
									// null, so null is turned into DBNull.Value before the command
									// is ever executed.
									if (para.Value == null)
									{
										para.Value = DBNull.Value;
									}
								}

								sqlstr = "p_hh_BasicUpdateB";
								// The update procedure is prepared the same way, but with a
								// smaller set of named defaults. Its per-row values are filled
								// from the existing ERP record, so most defaults are overwritten
								// for each row.
								commandUpdate = erpdb.GetStoredProcCommand(sqlstr);
								erpdb.DiscoverParameters(commandUpdate);
								erpdb.AddParameter(commandUpdate, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue,
								  string.Empty, DataRowVersion.Default, DBNull.Value);
								foreach (System.Data.Common.DbParameter para in commandUpdate.Parameters)
								{
									if (para.Direction == ParameterDirection.Output) continue;
									switch (para.ParameterName.ToLower())
									{
										case "@usercode":
											// @usercode starts as Guid.Empty. For each matched
											// record it is overwritten with the user code read
											// from the ERP row.
											para.Value = Guid.Empty;
											break;

										case "@name":
										case "@namepy":
											para.Value = string.Empty;
											break;

										case "@tel2":
										case "@mophone":
										case "@person2":
										case "@definput":
										case "@gatherbtypeid":
											para.Value = string.Empty;
											break;

										case "@isstop":
											para.Value = 0;
											break;

										default:
											para.Value = DBNull.Value;
											break;
									}
									if (para.Value == null)
									{
										para.Value = DBNull.Value;
									}
								}


								// ds2 was filled by SynInitFromCrm. Each CRM customer row is
								// matched to an ERP customer by full name only; the serial number
								// plays no part in the match.
								foreach (DataRow row in ds2.Tables[0].Rows)
								{
									#region "循环确定客户是否存在，如果存在则更新到辉煌网，否则插入新的"
									//查询该客户的联系人
									db.SetParameterValue(commandQuery2, "InterunitTypeID", row["TypeID"]);
									// The contact query returns at most one row, ordered by
									// DefaultLinkMan descending, so a contact flagged as default
									// is taken before any other.
									ds = db.ExecuteDataSet(commandQuery2);
									if (ds != null && ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
									{
										dr = ds.Tables[0].Rows[0];
										// typeId is reused here to hold the contact's name, passed
										// through FunCommon.GetByteString with a limit of 50. It
										// feeds the Person parameter on insert.
										typeId = FunCommon.GetByteString(dr["name"], 50 ); //联系人姓名
									}
									else
									{
										// A customer with no contact sends an empty Person value
										// instead of DBNull.
										typeId = string.Empty;
									}

									//查询辉煌中是否有相同名称的客户
									erpdb.SetParameterValue(commandQuerycPerson, "Fullname", row["name"]);
									// The lookup selects only btype rows with deleted = 0, so a
									// customer that exists in the ERP database only as deleted is
									// inserted again as a new record.
									dsErp = erpdb.ExecuteDataSet(commandQuerycPerson);

									//记录不存在，新增
									if (dsErp.Tables[0].Rows.Count == 0)
									{
										// Insert mapping: SerialNumber goes to UserCode, Field5 to
										// PostCode, Field6 to Bank, Field2 to BankAccounts and
										// Field3 to TaxNo. Every value except Address goes through
										// GetByteString with its own limit.
										erpdb.SetParameterValue(commandAdd, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
										erpdb.SetParameterValue(commandAdd, "FullName", FunCommon.GetByteString(row["Name"], 200));
										erpdb.SetParameterValue(commandAdd, "Address", row["FullAddress"].ToString());
										erpdb.SetParameterValue(commandAdd, "Tel", FunCommon.GetByteString(row["TelePhone"], 66));
										erpdb.SetParameterValue(commandAdd, "FaxNo", FunCommon.GetByteString(row["Fax"], 50));
										erpdb.SetParameterValue(commandAdd, "PostCode", FunCommon.GetByteString(row["Field5"], 50));
										erpdb.SetParameterValue(commandAdd, "Person", typeId);
										erpdb.SetParameterValue(commandAdd, "Comment", FunCommon.GetByteString(row["Description"], 1000));
										// A DBNull email gives "" from ToString, so string.Empty
										// is sent instead of the raw column value.
										erpdb.SetParameterValue(commandAdd, "Email",
										  row["Email"].ToString().Length == 0 ? string.Empty : row["Email"]);
										erpdb.SetParameterValue(commandAdd, "Bank", FunCommon.GetByteString(row["Field6"], 50));
										erpdb.SetParameterValue(commandAdd, "BankAccounts", FunCommon.GetByteString(row["Field2"], 50));
										erpdb.SetParameterValue(commandAdd, "TaxNo", FunCommon.GetByteString(row["Field3"], 50));

										try
										{
											erpdb.ExecuteNonQuery(commandAdd);
											// ReturnValue carries the procedure's status. Any
											// non-zero value records only the customer name in the
											// error list. Zero stamps updateTime on the
											// CRM_Interunit row with this TypeID.
											errcode = Convert.ToInt32(erpdb.GetParameterValue(commandAdd, "ReturnValue"));
											if (errcode != 0)
											{
												errmsg.AppendLine(string.Format("【{0}】", row["name"].ToString()));
											}
											else
											{
												//更新本次同步记录
												db.SetParameterValue(sqlUpdate, "TypeID", row["TypeID"]);
												db.ExecuteNonQuery(sqlUpdate);
											}
										}
										catch (Exception ex)
										{
											// An exception is recorded with the customer name and
											// the message, and the loop continues with the next
											// CRM row.
											errmsg.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", row["name"].ToString(), ex.Message));
										}
									}
									else //记录存在，更新
									{
										// Only the first ERP match is used, which is all the TOP 1
										// query can return.
										dr = dsErp.Tables[0].Rows[0];

										// On update the ERP record's existing contact is kept; the
										// CRM default contact found above is not used on this
										// path.
										typeId = dr["person"]; //联系人姓名
										try
										{
											// Reading TypeID from the ERP row is guarded. If the
											// read throws, an empty TypeID is sent instead.
											erpdb.SetParameterValue(commandUpdate, "TypeID", dr["TypeID"]);
										}
										catch (Exception)
										{
											erpdb.SetParameterValue(commandUpdate, "TypeID", string.Empty);
										}

										// Identity, name, balance, area, warning-limit,
										// credit-term and exchange fields are copied back from the
										// ERP row, so the update leaves them as they are. Address,
										// telephone, fax, postcode, bank, tax number, comment and
										// email come from CRM.
										erpdb.SetParameterValue(commandUpdate, "FullName", dr["FullName"]);
										erpdb.SetParameterValue(commandUpdate, "UserCode", dr["UserCode"]);
										erpdb.SetParameterValue(commandUpdate, "Name", dr["Name"]);
										erpdb.SetParameterValue(commandUpdate, "NamePy", dr["NamePy"]);
										erpdb.SetParameterValue(commandUpdate, "Address", row["FullAddress"]);
										erpdb.SetParameterValue(commandUpdate, "Tel", FunCommon.GetByteString(row["TelePhone"], 66));
										erpdb.SetParameterValue(commandUpdate, "FaxNo", FunCommon.GetByteString(row["Fax"], 50));
										erpdb.SetParameterValue(commandUpdate, "PostCode", FunCommon.GetByteString(row["Field5"], 50));
										erpdb.SetParameterValue(commandUpdate, "Person", typeId);
										erpdb.SetParameterValue(commandUpdate, "Bank", FunCommon.GetByteString(row["Field6"], 50));
										erpdb.SetParameterValue(commandUpdate, "BankAccounts", FunCommon.GetByteString(row["Field2"], 50));
										// TaxNo is copied from Field3, as on insert.
										erpdb.SetParameterValue(commandUpdate, "TaxNo", FunCommon.GetByteString(row["Field3"], 50));
										erpdb.SetParameterValue(commandUpdate, "Artotal00", dr["Artotal00"]);
										erpdb.SetParameterValue(commandUpdate, "Aptotal00", dr["Aptotal00"]);
										erpdb.SetParameterValue(commandUpdate, "YRTotal00", dr["YRTotal00"]);
										erpdb.SetParameterValue(commandUpdate, "YPTotal00", dr["YPTotal00"]);
										erpdb.SetParameterValue(commandUpdate, "AreaTypeId", dr["AreaTypeId"]);
										// The ERP warning limits R_WarnUp and P_WarnUp are sent as
										// ArUp and ApUp.
										erpdb.SetParameterValue(commandUpdate, "ArUp", dr["R_WarnUp"]);
										erpdb.SetParameterValue(commandUpdate, "ApUp", dr["P_WarnUp"]);
										erpdb.SetParameterValue(commandUpdate, "skqx", dr["skqx"]);
										erpdb.SetParameterValue(commandUpdate, "Comment", FunCommon.GetByteString(row["Description"], 1000));
										erpdb.SetParameterValue(commandUpdate, "ChangeDay", dr["ChangeDay"]);
										erpdb.SetParameterValue(commandUpdate, "ChangeRate", dr["ChangeRate"]);
										erpdb.SetParameterValue(commandUpdate, "EMail",
										   row["EMail"].ToString().Length > 0 ? row["EMail"] : string.Empty);

										try
										{
											// If reading PriceType from the ERP row throws, 0 is
											// sent instead.
											erpdb.SetParameterValue(commandUpdate, "PriceType", dr["PriceType"]);
										}
										catch
										{
											erpdb.SetParameterValue(commandUpdate, "PriceType", 0);
										}
										erpdb.SetParameterValue(commandUpdate, "IsStop", dr["IsStop"]);

										try
										{
											erpdb.ExecuteNonQuery(commandUpdate);
											// The status is read from the return parameter that
											// discovery created. -1124 is reported as a duplicate
											// customer code together with the ERP user code. Any
											// other non-zero value is reported with the name only,
											// and zero stamps the CRM updateTime.
											errcode = Convert.ToInt32(erpdb.GetParameterValue(commandUpdate, "RETURN_VALUE"));
											if (errcode == -1124)
											{
												errmsg.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", row["name"].ToString(), dr["UserCode"]));
											}
											else if (errcode != 0)
											{
												errmsg.AppendLine(string.Format("【{0}】", row["name"].ToString()));
											}
											else
											{
												//更新本次同步记录
												db.SetParameterValue(sqlUpdate, "TypeID", row["TypeID"]);
												db.ExecuteNonQuery(sqlUpdate);
											}
										}
										catch (Exception ex)
										{
											// As with inserts, an update failure is recorded and
											// the next row is processed.
											errmsg.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", row["name"].ToString(), ex.Message));
										}
									}
									#endregion
								}
							}
							break;
						case 1: //辉煌进销存到crm
							{
								// For interunit, SynInitFromERP runs with type 1. It loads ERP
								// leaf customers into dsErp2, builds the CRM lookup by name and
								// the contact lookup, and returns the first CRM contact
								// classification id in Classification1.
								if (strObject.ToLower() == "interunit")
								{
									//初始并检验同步源和目标数据
									if (SynInitFromERP(ref commandQuery1, ref commandQuery2, ref commandQuery3, ref dsErp2,
									ref Classification1, Classification2, Classification3,
									Classification4, Classification6, Classification7, Classification8,
									crmTypeId, erpTypeId, ref errMsg, ref errCode, 1))
									{
										return;
									}

									// The three CRM commands are used by their parameters rather
									// than by their variable names. commandAdd inserts a customer,
									// commandUpdate inserts a contact under Classification1, and
									// commandQuerycPerson rewrites an existing customer identified
									// by Typeid.
									commandAdd = CrmParametersInit.CrmInterunitAddInit(db, dept, crmTypeId);
									commandUpdate = CrmParametersInit.CrmLinkManAddInit(db, Classification1);
									commandQuerycPerson = CrmParametersInit.CrmInterunitModifyInit(db);
								}

								// Each ERP row is matched to a CRM customer by exact Name.
								// ExecuteScalar returns the first typeid found, or null when no
								// customer has that name.
								foreach (DataRow row in dsErp2.Tables[0].Rows)
								{
									db.SetParameterValue(commandQuery1, "Name", row["FullName"]);

									typeId = db.ExecuteScalar(commandQuery1);
									try
									{
										if (typeId == null)	//插入
										{
											// ERP to CRM mapping: UserCode goes to the serial
											// number, TelAndAddress to the telephone, Comment to
											// the description, Area to Field1, BankAccounts to
											// Field2, TaxNumber to Field3, PostCode to Field5 and
											// BankAndAcount to Field6.
											db.SetParameterValue(commandAdd, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));
											db.SetParameterValue(commandAdd, "chvName", Utility.ConvertToStr(row["FullName"]));
											db.SetParameterValue(commandAdd, "chvTelephone", Utility.ConvertToStr(row["TelAndAddress"]));
											db.SetParameterValue(commandAdd, "chvFax", Utility.ConvertToStr(row["Fax"]));
											db.SetParameterValue(commandAdd, "chvEmail", Utility.ConvertToStr(row["Email"]));
											db.SetParameterValue(commandAdd, "chvDescription", Utility.ConvertToStr(row["Comment"]));
											db.SetParameterValue(commandAdd, "chvField1", Utility.ConvertToStr(row["Area"]));
											db.SetParameterValue(commandAdd, "chvField2", Utility.ConvertToStr(row["BankAccounts"]));
											db.SetParameterValue(commandAdd, "chvField3", Utility.ConvertToStr(row["TaxNumber"]));
											db.SetParameterValue(commandAdd, "chvField5", Utility.ConvertToStr(row["PostCode"]));
											db.SetParameterValue(commandAdd, "chvField6", Utility.ConvertToStr(row["BankAndAcount"]));

											db.ExecuteNonQuery(commandAdd);

											//取得返回值
											typeId = db.GetParameterValue(commandAdd, "chvTypeID");
											errcode = Convert.ToInt32(erpdb.GetParameterValue(commandAdd, "RETURN_VALUE"));
											if (errcode != 0)
											{
												// -102 and -101 each get their own message and any
												// other non-zero status gets a generic one. In all
												// three cases no contacts are added for that
												// customer.
												if (errcode == -102)
												{
													errmsg.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(row["FullName"])));
												}
												else if (errcode == -101)
												{
													errmsg.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(row["FullName"])));
												}
												else
												{
													errmsg.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["FullName"])));
												}
											}
											else
											{
												//插入联系人
												if (Utility.ConvertToStr(row["Person"]).Length > 0)
												{
													db.SetParameterValue(commandUpdate, "chvInterunitTypeID", typeId);
													db.SetParameterValue(commandUpdate, "chvName", row["Person"]);
													db.SetParameterValue(commandUpdate, "chvMobilePhone", row["moPhone"]);
													db.ExecuteNonQuery(commandUpdate);
												}
												if (Utility.ConvertToStr(row["linker"]).Length > 0)
												{
													db.SetParameterValue(commandUpdate, "chvInterunitTypeID", typeId);
													db.SetParameterValue(commandUpdate, "chvName", row["linker"]);
													db.SetParameterValue(commandUpdate, "chvMobilePhone", row["linkerTel"]);
													db.ExecuteNonQuery(commandUpdate);
												}
											}
										}
										else
										{
											// An existing CRM customer is rewritten with the same
											// field mapping as an insert. The record is addressed
											// by the typeid that the name lookup found.
											db.SetParameterValue(commandQuerycPerson, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));
											db.SetParameterValue(commandQuerycPerson, "chvName", Utility.ConvertToStr(row["FullName"]));
											db.SetParameterValue(commandQuerycPerson, "chvTelephone", Utility.ConvertToStr(row["TelAndAddress"]));
											db.SetParameterValue(commandQuerycPerson, "chvFax", Utility.ConvertToStr(row["Fax"]));
											db.SetParameterValue(commandQuerycPerson, "chvEmail", Utility.ConvertToStr(row["Email"]));
											db.SetParameterValue(commandQuerycPerson, "chvDescription", Utility.ConvertToStr(row["Comment"]));
											db.SetParameterValue(commandQuerycPerson, "chvField1", Utility.ConvertToStr(row["Area"]));
											db.SetParameterValue(commandQuerycPerson, "chvField2", Utility.ConvertToStr(row["BankAccounts"]));
											db.SetParameterValue(commandQuerycPerson, "chvField3", Utility.ConvertToStr(row["TaxNumber"]));
											db.SetParameterValue(commandQuerycPerson, "chvField5", Utility.ConvertToStr(row["PostCode"]));
											db.SetParameterValue(commandQuerycPerson, "chvField6", Utility.ConvertToStr(row["BankAndAcount"]));
											db.SetParameterValue(commandQuerycPerson, "Typeid", typeId);
											db.ExecuteNonQuery(commandQuerycPerson);

											//更新联系人
											if (Utility.ConvertToStr(row["Person"]).Length > 0)
											{
												// A contact is inserted only when no CRM_LinkMan row
												// has this customer id and name, so repeated runs do
												// not duplicate contacts. A contact that already
												// exists keeps its phone number unchanged.
												db.SetParameterValue(commandQuery2, "InterunitTypeID", typeId);
												db.SetParameterValue(commandQuery2, "name", row["Person"]);
												if (db.ExecuteScalar(commandQuery2) == null)
												{
													db.SetParameterValue(commandUpdate, "chvInterunitTypeID", typeId);
													db.SetParameterValue(commandUpdate, "chvName", row["Person"]);
													db.SetParameterValue(commandUpdate, "chvMobilePhone", row["moPhone"]);
													db.ExecuteNonQuery(commandUpdate);
												}
											}
											if (Utility.ConvertToStr(row["linker"]).Length > 0)
											{
												db.SetParameterValue(commandQuery2, "InterunitTypeID", typeId);
												db.SetParameterValue(commandQuery2, "name", row["linker"]);
												if (db.ExecuteScalar(commandQuery2) == null)
												{
													db.SetParameterValue(commandUpdate, "chvInterunitTypeID", typeId);
													db.SetParameterValue(commandUpdate, "chvName", row["linker"]);
													db.SetParameterValue(commandUpdate, "chvMobilePhone", row["linkerTel"]);
													db.ExecuteNonQuery(commandUpdate);
												}
											}
										}
									}
									catch (Exception ex)
									{
										// Any exception during the insert, the update or the
										// contact steps is recorded against the ERP full name, and
										// the loop moves on.
										errmsg.AppendLine(string.Format("从辉煌到CRM同步客户【{0}】发生错误：{1}！", row["FullName"].ToString(), ex.Message));
									}
								}
							}
							break;
					}
					#endregion

					break;
				#endregion

                #region "商品数据同步"
                case "commodity":	//商品表
                case "csingle":		//分销商品
					objectName = "商品";
					// commodityType is -2 for commodity and -1 for csingle. Being negative selects
					// the commodity branch in both init helpers. In SynInitFromCrm, -1 filters CRM
					// commodities by typeId, while -2 filters them by style.
					int commodityType = -1;
					if (strObject.ToLower() == "commodity")
					{
						commodityType = -2;
					}
					#region 商品数据同步逻辑
					switch (direction)
					{
						case 0: //从crm到辉煌进销存
							{
								if (SynInitFromCrm(ref commandQuery1, ref commandQuery2, ref sqlUpdate, ref commandQuerycPerson,
									crmTypeId, erpTypeId, ref errMsg, ref errCode, commodityType, ref ds2))
								{
									return;
								}

								// 取得保存命令
								commandAdd = ErpAddProductInit(erpdb, erpTypeId);
								commandUpdate = ErpEditProductInit(erpdb);

								//插入商品——循环逐条插入
								foreach (DataRow row in ds2.Tables[0].Rows)
								{
									//查询是否有相同的商品名称或编码
									erpdb.SetParameterValue(commandQuerycPerson, "Fullname", row["name"]);
									// The ERP lookup matches either the full name, or the user
									// code on rows whose deleted flag is not 1. If both could
									// match different rows, TOP 1 returns just one of them.
									erpdb.SetParameterValue(commandQuerycPerson, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
									erpdb.SetParameterValue(commandQuerycPerson, "parId", erpTypeId);
									dsErp = erpdb.ExecuteDataSet(commandQuerycPerson);

									//记录不存在，新增
									if (dsErp.Tables[0].Rows.Count == 0)
									{
										erpdb.SetParameterValue(commandAdd, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
										erpdb.SetParameterValue(commandAdd, "FullName", FunCommon.GetByteString(row["Name"], 66));
										erpdb.SetParameterValue(commandAdd, "Standard", FunCommon.GetByteString(row["Field1"], 40));
										erpdb.SetParameterValue(commandAdd, "Area", FunCommon.GetByteString(row["Field2"], 30));
										erpdb.SetParameterValue(commandAdd, "Comment", FunCommon.GetByteString(row["Description"], 250));
										// namepy gets the abbreviation built by GetPYString from
										// the CRM name. For example, "AB 1" gives "AB1", because
										// spaces are removed and printable ASCII is kept as it is.
										erpdb.SetParameterValue(commandAdd, "namepy", GetPYString(row["name"].ToString()));

										//执行
										try
										{
											// No return parameter exists on this command, so
											// success is judged by the affected-row count. A count
											// of zero records the commodity name as failed.
											if (erpdb.ExecuteNonQuery(commandAdd) == 0)
											{
												errmsg.AppendLine(string.Format("【{0}】", row["name"].ToString()));
											}
										}
										catch (Exception ex)
										{
											errmsg.AppendLine(string.Format("从辉煌到分销同步商品【{0}】发生错误：{1}！", row["name"].ToString(), ex.Message));
										}
									}
									else //记录存在，更新
									{
										dr = dsErp.Tables[0].Rows[0];

										try
										{
											// The update is addressed by the ERP row's pTypeID. If
											// reading it throws, an empty TypeID is sent.
											erpdb.SetParameterValue(commandUpdate, "TypeID", dr["pTypeID"]);
										}
										catch (Exception)
										{
											erpdb.SetParameterValue(commandUpdate, "TypeID", string.Empty);
										}
										erpdb.SetParameterValue(commandUpdate, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
										erpdb.SetParameterValue(commandUpdate, "FullName", FunCommon.GetByteString(row["Name"], 66));
										erpdb.SetParameterValue(commandUpdate, "Standard", FunCommon.GetByteString(row["Field1"], 40));
										erpdb.SetParameterValue(commandUpdate, "Area", FunCommon.GetByteString(row["Field2"], 30));
										erpdb.SetParameterValue(commandUpdate, "Comment", FunCommon.GetByteString(row["Description"], 256));
										try
										{
											// After a successful update the CRM commodity's
											// updateTime is stamped. This removes it from the
											// updateTime<ModifyDate filter in SynInitFromCrm until
											// the commodity is modified again.
											erpdb.ExecuteNonQuery(commandUpdate);

											//更新本次同步记录
											db.SetParameterValue(sqlUpdate, "TypeID", row["TypeID"]);
											db.ExecuteNonQuery(sqlUpdate);
										}
										catch (Exception ex)
										{
											errmsg.AppendLine(string.Format("从辉煌到分销同步商品【{0}】发生错误：{1}！", row["name"].ToString(), ex.Message));
										}
									}
								}
							}
							break;
						case 1: //辉煌进销存到crm
							{
								//初始并检验同步源和目标数据
								if (SynInitFromERP(ref commandQuery1, ref commandQuery2, ref commandQuery3, ref dsErp2,
								ref Classification1, Classification2, Classification3,
								Classification4, Classification6, Classification7, Classification8,
								crmTypeId, erpTypeId, ref errMsg, ref errCode, commodityType))
								{
									return;
								}

								// The CRM commodity insert is prepared like the ERP customer
								// insert: ReturnValue is added first, then the remaining
								// parameters are discovered and defaulted by name.
								sqlstr = "spCRM_CommodityAdd";
								commandAdd = db.GetStoredProcCommand(sqlstr);
								db.AddParameter(commandAdd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue,
								  string.Empty, DataRowVersion.Default, DBNull.Value);
								db.DiscoverParameters(commandAdd);

                                foreach (System.Data.Common.DbParameter para in commandAdd.Parameters)
								{
									if (para.Direction == ParameterDirection.Output) continue;
									switch (para.ParameterName.ToLower())
									{
										case "@chvdepartment":
											// @chvDepartment receives dept, which was already
											// replaced by "001" when the caller passed a blank
											// value.
											para.Value = dept;
											break;

										case "@chvcreatortypeid":
											para.Value = "0000000000";
											break;
										case "@chvunit":
										case "@chvfield3":
										case "@chvfield4":
										case "@chvfield5":
										case "@chvfield6":
										case "@chvfield7":
										case "@chvfield8":
										case "@chvfield9":
										case "@chvfield10":
										case "@chvfield11":
										case "@chvfield12":
										case "@chvfield13":
										case "@chvfield14":
										case "@chvfield15":
											para.Value = string.Empty;
											break;

										case "@intclassification1":
											// @intClassification1 takes the first commodity
											// classification id found by SynInitFromERP, or 0 when
											// that table is empty. Classifications 2 and 3 are
											// sent as 0.
											para.Value = Classification1;
											break;

										case "@intclassification2":
											para.Value = 0;
											break;

										case "@intclassification3":
											para.Value = 0;
											break;

										case "@chvcostsprice":
										case "@chvcostround":
										case "@chvcostunit":
										case "@chvrepariround":
										case "@chvrepariunit":
										case "@intdepartmentrange":
										case "@intisorderformshow":
										case "@intisorderformpriceshow":
											para.Value = 0;
											break;

										default:
											para.Value = DBNull.Value;
											break;
									}
									if (para.Value == null)
									{
										para.Value = DBNull.Value;
									}
								}

								// Existing CRM commodities are updated by inline SQL, which also
								// sets ModifyDate to the current time. The tabs and line breaks
								// inside the text are whitespace to SQL Server.
								commandUpdate = db.GetSqlStringCommand("update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,\r\n                            \t                                            [Price] = @Price,\r\n\t                                                                        [Description] = @chvDescription,\r\n\t                                                                        [Field1] = @chvField1,\r\n\t                                                                        [Field2] = @chvField2 where TypeID=@Typeid");
								db.AddInParameter(commandUpdate, "chvSerialNumber", DbType.AnsiString);
								db.AddInParameter(commandUpdate, "chvName", DbType.AnsiString);
								db.AddInParameter(commandUpdate, "Price", DbType.Decimal);
								db.AddInParameter(commandUpdate, "chvDescription", DbType.AnsiString);
								db.AddInParameter(commandUpdate, "chvField1", DbType.AnsiString);
								db.AddInParameter(commandUpdate, "chvField2", DbType.AnsiString);
								db.AddInParameter(commandUpdate, "Typeid", DbType.AnsiString);

								// Each ERP commodity is matched to a CRM commodity by comparing
								// pFullName with CRM_Commodity.Name.
								foreach (DataRow row in dsErp2.Tables[0].Rows)
								{
									db.SetParameterValue(commandQuery1, "Name", row["pFullName"]);

									typeId = db.ExecuteScalar(commandQuery1);
									try
									{
										if (typeId == null)
										{
											// chvStyle takes crmTypeId, so new CRM commodities are
											// placed under the category the caller passed in.
											db.SetParameterValue(commandAdd, "chvStyle", crmTypeId );
											db.SetParameterValue(commandAdd, "chvSerialNumber", Utility.ConvertToStr(row["pUserCode"]));
											db.SetParameterValue(commandAdd, "chvName", Utility.ConvertToStr(row["pFullName"] ));
											db.SetParameterValue(commandAdd, "chvField1", Utility.ConvertToStr(row["Standard"]));
											db.SetParameterValue(commandAdd, "chvField2", Utility.ConvertToStr(row["Area"]));

											db.ExecuteNonQuery(commandAdd);

											//取得新增记录后的返回参数 
											errcode = Convert.ToInt32(db.GetParameterValue(commandAdd, "ReturnValue"));
											if (errcode != 0)
											{
												if (errcode == -101)
												{
													errmsg.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(row["PFullName"])));
												}
												else
												{
													errmsg.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["PFullName"])));
												}
											}
										}
										else //数据存在则更新
										{
											db.SetParameterValue(commandUpdate, "chvSerialNumber", Utility.ConvertToStr(row["pUserCode"]));
											db.SetParameterValue(commandUpdate, "chvName", Utility.ConvertToStr(row["pFullName"] ));
											db.SetParameterValue(commandUpdate, "chvField1", Utility.ConvertToStr(row["Standard"]));
											db.SetParameterValue(commandUpdate, "chvField2", Utility.ConvertToStr(row["Area"] ));
											// Typeid is the CRM id found by name, so the UPDATE
											// touches only that one record.
											db.SetParameterValue(commandUpdate, "Typeid", typeId);
											
											db.ExecuteNonQuery(commandUpdate);
										}
									}
									catch (Exception ex)
									{
										errmsg.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：{1}！", row["PFullName"].ToString(), ex.Message));
									}
								}

							}
							break;
					}
					#endregion

					break;
				#endregion

				default:
					errMsg = "不支持该类型数据同步";
					break;
			}
			#endregion

			#region 设置错误信息提示
			// When any row failed, the message becomes a summary: a direction prefix with a {0}
			// slot, followed by the collected lines. Braces in those lines are doubled so the
			// final string.Format reads them literally; for example a name "A{1}" becomes "A{{1}}"
			// and is printed as "A{1}".
			if (errmsg.Length > 0)
			{
				if (direction == 0)
				{
					errMsg = "从CRM到辉煌同步完成，下列{0}同步发生错误：" + errmsg.ToString().Replace("{", "{{").Replace("}", "}}");
				}
				else
				{
					errMsg = "从辉煌到CRM同步完成，下列{0}同步发生错误：" + errmsg.ToString().Replace("{", "{{").Replace("}", "}}");
				}
				// errCode becomes -1 as soon as any row failed, even if other rows in the same run
				// were written successfully.
				errCode = -1;
			}
			#endregion
			// The {0} slot is filled with objectName, for example "客户" gives "下列客户同步发生错误". Messages
			// without a placeholder pass through unchanged.
			errMsg = string.Format(errMsg, objectName);
		}
		#endregion


		/// <summary>
		/// 初始化新增商品命令
		/// </summary>
		/// <param name="db"></param>
		/// <param name="erpTypeId"></param>
		/// <returns></returns>
		public DbCommand ErpAddProductInit(Database db, string erpTypeId)
		{
			// Builds the ERP commodity insert from p_hh_BasicInsertP and discovers its parameters.
			// Every input is then defaulted by name: text fields to empty, flags and codes to 0,
			// @ueruemode to 1, @parid to erpTypeId, and anything else to DBNull.Value. No
			// ReturnValue parameter is added here.
			DbCommand ret = db.GetStoredProcCommand("p_hh_BasicInsertP");
			db.DiscoverParameters(ret);
			foreach (System.Data.Common.DbParameter para in ret.Parameters)
			{
				if (para.Direction == ParameterDirection.Output) continue;
				switch (para.ParameterName.ToLower())
				{
					case "@parid":
						para.Value = erpTypeId;
						break;

					case "@name":
					case "@namepy":
					case "@replace":
					case "@type":
					case "@standard":
					case "@area":
					case "@sideunit":
					case "@pgholunit":
					case "@comment":
					case "@pptypeid":
						para.Value = string.Empty;
						break;

					case "@costmode":
					case "@isweight":
					case "@property":
					case "@lifeday":
					case "@isstop":
					case "@pgmancode":
					case "@snmancode":
					case "@pgholunitrate":
					case "@kwmancode":
						para.Value = 0;
						break;

					case "@ueruemode":
						para.Value = 1;
						break;

					default:
						para.Value = DBNull.Value;
						break;
				}

				// A null erpTypeId assigned to @parid ends up as DBNull.Value here.
				if (para.Value == null)
				{
					para.Value = DBNull.Value;
				}
			}
			return ret;
		}

		/// <summary>
		/// 初始化更新商品信息命令
		/// </summary>
		/// <param name="db">辉煌数据库</param>
		/// <returns>命令</returns>
		public DbCommand ErpEditProductInit(Database db)
		{
			// Builds the ERP commodity update from p_hh_BasicUpdateP with the same defaults as the
			// insert, except that there is no @parid case, so a parent parameter of that name
			// would fall into the DBNull default.
			DbCommand ret = db.GetStoredProcCommand("p_hh_BasicUpdateP");
			db.DiscoverParameters(ret);
			foreach (System.Data.Common.DbParameter para in ret.Parameters)
			{
				if (para.Direction == ParameterDirection.Output) continue;
				switch (para.ParameterName.ToLower())
				{
					case "@name":
					case "@namepy":
					case "@replace":
					case "@type":
					case "@standard":
					case "@area":
					case "@sideunit":
					case "@pgholunit":
					case "@comment":
					case "@pptypeid":
						para.Value = string.Empty;
						break;

					case "@costmode":
					case "@isweight":
					case "@property":
					case "@lifeday":
					case "@isstop":
					case "@pgmancode":
					case "@snmancode":
					case "@pgholunitrate":
					case "@kwmancode":
						para.Value = 0;
						break;

					case "@ueruemode":
						para.Value = 1;
						break;

					default:
						para.Value = DBNull.Value;
						break;
				}

				if (para.Value == null)
				{
					para.Value = DBNull.Value;
				}
			}
			return ret;
		}


		#region 辅助函数

		//==============================================================================
		//==============================================================================
		//从CRM取数据，并初始并检验同步源和目标数据是否符合要求
		private bool SynInitFromCrm(ref DbCommand commandQuery1, ref DbCommand commandQuery2, ref DbCommand sqlUpdate, ref DbCommand commandQuerycPerson,
			string crmTypeId, string erpTypeId, ref string errMsg, ref int errCode, int type, ref DataSet dsInterunit)
		{
			#region 初始化从CRM取得数据SQL
            // Returns true when the caller should stop. The flag is only ever raised, never
            // cleared, and every later check still runs after it is set, so the last failing check
            // decides the message. For example, no pending rows (code 0) followed by a missing ERP
            // node ends with the node message and code -1.
            bool flag = false;

			//type大于0，表示是客户，否则是商品
			if (type > 0)
			{
				if (type == 1)
				{
					commandQuery1 = CrmParametersInit.CrmSyncInterunitInit(db, true, crmTypeId);
					dsInterunit = db.ExecuteDataSet(commandQuery1);
					if (dsInterunit == null || dsInterunit.Tables.Count == 0 || dsInterunit.Tables[0].Rows.Count == 0)
					{
						errMsg = "没有客户数据需要同步！";
						errCode = 0;
						flag = true;
					}

					//构建获取客户的联系人命令
					commandQuery2 = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
					// Only the parameter is declared here. Synchronization sets InterunitTypeID
					// for each row before it executes the command.
					db.AddInParameter(commandQuery2, "InterunitTypeID", DbType.AnsiString);

					//构建同步记录更新命令
					sqlUpdate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
					// sqlUpdate stamps updateTime on one CRM_Interunit row. The caller sets TypeID
					// and runs it only after the ERP write reported success.
					db.AddInParameter(sqlUpdate, "TypeID", DbType.AnsiString);
				}
				else //type不等于1, 此时只同步某个客户主分类下的客户
				{
					commandQuery1 = CrmParametersInit.CrmSyncInterunitInit(db, false, crmTypeId);
					dsInterunit = db.ExecuteDataSet(commandQuery1);
					if (dsInterunit == null || dsInterunit.Tables.Count == 0 || dsInterunit.Tables[0].Rows.Count == 0)
					{
						errMsg = "指定的客户主分类下没有客户数据需要同步！";
						errCode = 0;
						flag = true;
					}

					//构建获取客户的联系人命令
					commandQuery2 = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
					db.AddInParameter(commandQuery2, "InterunitTypeID", DbType.AnsiString);

					//构建同步记录更新命令
					sqlUpdate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
					db.AddInParameter(sqlUpdate, "TypeID", DbType.AnsiString);
				}

				//初始化并行检查目标系统数据

				if (type == 1)
				{
					// The ERP parent node must exist in btype and not be deleted. The node checks
					// in this helper are the only ones that set errCode to -1; the "no data" cases
					// leave it at 0.
					DbCommand commandCheck = erpdb.GetSqlStringCommand("select 1 from btype where btypeId=@typeId and deleted=0");
					erpdb.AddInParameter(commandCheck, "typeId", DbType.AnsiString, erpTypeId);
					DataSet ds = erpdb.ExecuteDataSet(commandCheck);
					if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
					{
						errMsg = "指定的辉煌版客户节点不存在！";
						errCode = -1;
						flag = true;
					}
					// The ERP customer lookup returns at most one undeleted btype row with the
					// given full name. Its columns are aliased to the names Synchronization reads,
					// such as typeId, usercode, fullName and Name.
					commandQuerycPerson = erpdb.GetSqlStringCommand(@"SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as usercode, [bFullName] as fullName,[bName] as Name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted = 0 and  bFullname=@Fullname");
					erpdb.AddInParameter(commandQuerycPerson, "Fullname", DbType.AnsiString);
				}
				else
				{
					DbCommand commandCheck = erpdb.GetSqlStringCommand("select 1 from btype where btypeId=@typeId and deleted=0");
					erpdb.AddInParameter(commandCheck, "typeId", DbType.AnsiString, erpTypeId);
					DataSet ds = erpdb.ExecuteDataSet(commandCheck);
					if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
					{
						errMsg = "指定的辉煌版客户节点不存在！";
						errCode = -1;
						flag = true;
					}
					commandQuerycPerson = erpdb.GetSqlStringCommand(@"SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as usercode, [bFullName] as fullName,[bName] as Name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted=0 and bFullname=@Fullname");
					erpdb.AddInParameter(commandQuerycPerson, "Fullname", DbType.AnsiString);
				}
			}
			else
			{
				if (type == -1)
				{
					// Only commodities that were never stamped, or were modified after their last
					// stamp, are loaded. This branch filters on typeId, the other on style.
					commandQuery1 = db.GetSqlStringCommand(@"select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where typeId=@crmTypeId and (updateTime is null or updateTime<ModifyDate)");
					db.AddInParameter(commandQuery1, "crmTypeId", DbType.AnsiString, crmTypeId);
					dsInterunit = db.ExecuteDataSet(commandQuery1);
					if (dsInterunit == null || dsInterunit.Tables.Count == 0 || dsInterunit.Tables[0].Rows.Count == 0)
					{
						errMsg = "没有商品数据需要同步！";
						errCode = 0;
						flag = true;
					}
					//构建同步记录更新命令
					sqlUpdate = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
					db.AddInParameter(sqlUpdate, "TypeID", DbType.AnsiString);
				}
				else
				{

					commandQuery1 = db.GetSqlStringCommand(@"select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where style=@crmTypeId and (updateTime is null or updateTime<ModifyDate)");
					db.AddInParameter(commandQuery1, "crmTypeId", DbType.AnsiString, crmTypeId);
					dsInterunit = db.ExecuteDataSet(commandQuery1);
					if (dsInterunit == null || dsInterunit.Tables.Count == 0 || dsInterunit.Tables[0].Rows.Count == 0)
					{
						errMsg = "没有商品数据需要同步！";
						errCode = 0;
						flag = true;
					}
					//构建同步记录更新命令
					sqlUpdate = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
					db.AddInParameter(sqlUpdate, "TypeID", DbType.AnsiString);
				}

				//初始化并行检查目标系统数据

				if (type == -1)
				{
					// The ERP commodity node must exist in ptype and not be deleted, or the run
					// stops with code -1.
					DbCommand commandCheck = erpdb.GetSqlStringCommand("select 1 from ptype where ptypeId=@typeId and deleted=0");
					erpdb.AddInParameter(commandCheck, "typeId", DbType.AnsiString, erpTypeId);
					DataSet ds = erpdb.ExecuteDataSet(commandCheck);
					if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
					{
						errMsg = "指定的分销商品节点不存在！";
						errCode = -1;
						flag = true;
					}
					// The ptype lookup selects pTypeID and the other columns the caller reads.
					// parId is added as a parameter so the caller can set it for every row.
					commandQuerycPerson = erpdb.GetSqlStringCommand(@"SELECT top 1 pTypeID ,pUserCode, pFullName, standard,type,Area FROM dbo.ptype where pFullname=@Fullname or (pusercode=@usercode and deleted<>1)");
					erpdb.AddInParameter(commandQuerycPerson, "Fullname", DbType.AnsiString);
					erpdb.AddInParameter(commandQuerycPerson, "usercode", DbType.AnsiString);
					erpdb.AddInParameter(commandQuerycPerson, "parId", DbType.AnsiString);
				}
				else
				{
					DbCommand commandCheck = erpdb.GetSqlStringCommand("select 1 from ptype where ptypeId=@typeId and deleted=0");
					erpdb.AddInParameter(commandCheck, "typeId", DbType.AnsiString, erpTypeId);
					DataSet ds = erpdb.ExecuteDataSet(commandCheck);
					if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
					{
						errMsg = "指定的分销商品节点不存在！";
						errCode = -1;
						flag = true;
					}
					commandQuerycPerson = erpdb.GetSqlStringCommand(@"SELECT top 1 pTypeID ,pUserCode, pFullName, standard,type,Area FROM dbo.ptype where pFullname=@Fullname or (pusercode=@usercode and deleted<>1)");
					erpdb.AddInParameter(commandQuerycPerson, "Fullname", DbType.AnsiString);
					erpdb.AddInParameter(commandQuerycPerson, "usercode", DbType.AnsiString);
					erpdb.AddInParameter(commandQuerycPerson, "parId", DbType.AnsiString);

				}
			}
			#endregion
			return flag;
		}


		//==============================================================================
		//==============================================================================
		//从ERP辉煌同步数据过来，并初始并检验同步源和目标数据是否符合要求
		private bool SynInitFromERP(ref DbCommand commandQuery1, ref DbCommand commandQuery2, ref DbCommand commandQuery3, ref DataSet dsErp,
			ref object Classification1, object Classification2, object Classification3,
			object Classification4, object Classification6, object Classification7, object Classification8,
			string crmTypeid, string erpTypeid, ref string ErrMsg, ref int ErrCode, int type)
		{
			// Loads ERP leaf records (son count 0) under erpTypeid into dsErp and prepares the CRM
			// lookup commands. As in SynInitFromCrm, the flag is only raised, and the message of
			// the last failing check is the one kept.
			bool flag = false;

			//type大于0，表示是客户，否则是商品
			if (type > 0)
			{
				//型号查询判断条件
				string exwhere = @"bTypeid like @Typeid";
				// The value "00000" drops the node filter, so every leaf customer is loaded.
				if (erpTypeid == "00000")
				{
					exwhere = "1=1";
				}
				#region 生成查询辉煌版主分类数据命令
				//查询辉煌客户主分类
				commandQuery3 = erpdb.GetSqlStringCommand(@"SELECT [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as userCode, [bFullName]  as fullName, 
                                [bName] as name, [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal], [APTotal],
                                [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP],[P_WARNUP], [AreaTypeID], [Fax], [SKQX], 
                                [ROWINDEX], [ChangeDay], [ChangeRate], [EMail], [isStop], [BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [moPhone],[linker],[linkerTel],
                                [YPTotal00] FROM [btype] where " + exwhere + " and bsonnum=0");
				// Appending % makes the id a LIKE prefix, so every node whose id starts with
				// erpTypeid matches; for example "001" becomes "001%".
				erpTypeid += "%";
				erpdb.AddInParameter(commandQuery3, "typeId", DbType.AnsiString, erpTypeid);

				dsErp = erpdb.ExecuteDataSet(commandQuery3);
				if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
				{
					ErrMsg = "指定辉煌版点下没有数据！";
					ErrCode = 0;
					flag = true;
				}

				DbCommand sqlcrm = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
				db.AddInParameter(sqlcrm, "TypeID", DbType.AnsiString, crmTypeid);
				// The CRM customer category must exist in CRM_InterunitStyle. A missing category
				// stops the run but leaves ErrCode at 0.
				if (db.ExecuteScalar(sqlcrm) == null)
				{
					ErrMsg = "指定的crm主分类不存在！";
					ErrCode = 0;
					flag = true;
				}

				#endregion

				#region 确定基础数据站位符

				//获得第一级客户分类
				Classification1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");

				Classification2 = string.Empty;
				Classification3 = string.Empty;
				Classification4 = string.Empty;

				Classification6 = string.Empty;
				Classification7 = string.Empty;
				Classification8 = string.Empty;
				#endregion

				// The CRM customer lookup uses the exact Name. Synchronization sets @Name for each
				// ERP row and treats a null result as "not found".
				commandQuery1 = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
				db.AddInParameter(commandQuery1, "Name", DbType.AnsiString);

				// The contact lookup tests whether a customer already has a contact with a given
				// name, so that contacts are not added twice.
				commandQuery2 = db.GetSqlStringCommand(@"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
				db.AddInParameter(commandQuery2, "InterunitTypeID", DbType.AnsiString); 
				db.AddInParameter(commandQuery2, "name", DbType.AnsiString);
			}
			else
			{
				//获得统计第一分类信息

				Classification1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
				Classification2 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
				Classification3 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");

				// ExecuteScalar returns null when a classification table is empty. Null is
				// replaced by 0 so the insert parameter always gets a number.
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

				// The CRM commodity lookup uses the exact Name, in the same way as the customer
				// lookup.
				commandQuery1 = db.GetSqlStringCommand("select typeid from CRM_Commodity where Name=@Name");
				db.AddInParameter(commandQuery1, "Name", DbType.AnsiString);

				// Both values of type run identical queries here. For "00000" no parameter is
				// added at all, and every undeleted leaf commodity is loaded.
				if (type == -1)
				{
					#region 生成查询辉煌版主分类数据命令
					//查询辉煌商品主分类
					if (erpTypeid == "00000")
					{
						commandQuery3 = erpdb.GetSqlStringCommand(@"SELECT pTypeID,pUserCode, pFullName, Area, Standard FROM dbo.ptype where deleted=0 and psonnum=0");
					}
					else
					{
						// Only undeleted leaf commodities (psonnum=0) whose pTypeid starts with
						// the given prefix are returned.
						commandQuery3 = erpdb.GetSqlStringCommand(@"SELECT pTypeID,pUserCode,pFullName, Area, Standard FROM dbo.ptype where deleted=0 and pTypeid like @Typeid and psonnum=0");
						erpTypeid += "%";
						erpdb.AddInParameter(commandQuery3, "typeId", DbType.AnsiString, erpTypeid);
					}

					dsErp = erpdb.ExecuteDataSet(commandQuery3);
					if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
					{
						ErrMsg = "指定分销节点下没有数据！";
						ErrCode = 0;
						flag = true;
					}
					#endregion
				}
				else
				{
					//查询辉煌商品主分类
					if (erpTypeid == "00000")
					{
						commandQuery3 = erpdb.GetSqlStringCommand(@"SELECT pTypeID,pUserCode, pFullName, Area, Standard FROM dbo.ptype where deleted=0 and psonnum=0");
					}
					else
					{
						commandQuery3 = erpdb.GetSqlStringCommand(@"SELECT pTypeID,pUserCode,pFullName, Area, Standard FROM dbo.ptype where deleted=0 and pTypeid like @Typeid and psonnum=0");
						erpTypeid += "%";
						erpdb.AddInParameter(commandQuery3, "typeId", DbType.AnsiString, erpTypeid);
					}

					dsErp = erpdb.ExecuteDataSet(commandQuery3);
					if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
					{
						ErrMsg = "指定分销节点下没有数据！";
						ErrCode = 0;
						flag = true;
					}
				}

			}

			return flag;
		}

		//==============================================================================
		//==============================================================================
		/// <summary>
		/// 检查辉煌版本是否符合要求：判断数据库中是否有sysdata表，并读取数据库版本号
		/// </summary>
		/// <param name="errMsg"></param>
		/// <returns></returns>
		public bool ProductVerIsOK(out string errMsg)
		{
			// First checks that dbo.sysdata exists as a user table, then reads its DBVersion
			// entry. On success errMsg carries the upper-cased version text rather than an error.
			errMsg = "";
			//首先判断是不是辉煌版的数据库
			object obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
			// The existence check runs outside the try block, so an exception from it reaches the
			// caller instead of becoming errMsg.
			if (obj == null)
			{
				errMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
				return false;
			}
			try
			{
				obj = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='DBVersion'");
				if (obj == null)
				{
					errMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
					return false;
				}
				// The cast throws if SubValue does not come back as a string. The catch turns
				// that, like any query failure, into a false result with the exception message.
				var scriptSource = (string)obj;
				errMsg = "当前程序版本号为：" + scriptSource.ToUpper() ;
				return true;
			}
			catch (Exception ex)
			{
				errMsg = "发生错误：" + ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 获得汉字对应的拼音缩写
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public string GetPYString(string str)
		{
			try
			{
				// Spaces, line breaks and backslashes are removed before conversion, so they add
				// nothing to the result.
				str = str.Replace(" ", "");
				str = str.Replace("\n", "");
				str = str.Replace("\r", "");
				str = str.Replace("\\", "");

				string tem = "";
				foreach (char c in str)
				{
					// Printable ASCII from 33 to 126 is kept as it is. Every other character,
					// Chinese characters included, goes through GetPYChar, which adds one letter
					// or "*".
					if ((int)c >= 33 && (int)c <= 126)//字母和符号原样保留
					{ tem += c.ToString(); }
					else//累加拼音声母
					{ tem += GetPYChar(c.ToString()); }
				}
				return tem;
			}
			catch (Exception)
			{
				// Any exception, including the one thrown by Replace when str is null, yields an
				// empty string.
				return "";
			}
		}
		/// <summary>
		/// Maps one character to a single letter, or "*", by comparing the two bytes it takes in
		/// the GB2312 encoding against fixed ranges.
		/// </summary>
		public string GetPYChar(string c)
		{
			byte[] array;
			array = System.Text.Encoding.GetEncoding("GB2312").GetBytes(c);
			// A character that encodes to a single byte returns "*". Two bytes are combined as
			// first * 256 + second; for example, bytes 0xB0 and 0xA1 give 0xB0A1.
			if (array.Length < 2) return "*";
			int i = array[0] * 256 + array[1];
			// The bounds rise from one test to the next, and the first bound the value falls below
			// picks the letter. Values below the first bound, or at or above the last, give "*".
			// The letters i, u and v are never returned.
			if (i < 0xB0A1) return "*";
			if (i < 0xB0C5) return "a";
			if (i < 0xB2C1) return "b";
			if (i < 0xB4EE) return "c";
			if (i < 0xB6EA) return "d";
			if (i < 0xB7A2) return "e";
			if (i < 0xB8C1) return "f";
			if (i < 0xB9FE) return "g";
			if (i < 0xBBF7) return "h";
			if (i < 0xBFA6) return "j";
			if (i < 0xC0AC) return "k";
			if (i < 0xC2E8) return "l";
			if (i < 0xC4C3) return "m";
			if (i < 0xC5B6) return "n";
			if (i < 0xC5BE) return "o";
			if (i < 0xC6DA) return "p";
			if (i < 0xC8BB) return "q";
			if (i < 0xC8F6) return "r";
			if (i < 0xCBFA) return "s";
			if (i < 0xCDDA) return "t";
			if (i < 0xCEF4) return "w";
			if (i < 0xD1B9) return "x";
			if (i < 0xD4D1) return "y";
			if (i < 0xD7FA) return "z";
			return "*";
		}
		#endregion
	}
}
