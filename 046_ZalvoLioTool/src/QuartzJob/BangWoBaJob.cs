/*
 * Pulls service records from a remote system for a time window aligned to whole hours, and mirrors
 * each one into the CRM SQL Server tables. For each record it writes a service row and a link to
 * its customer, and for paid records also a fee, a fee item and check/sign entries. Execute is
 * called by the Quartz scheduler. It reads pending tasks from spCRM_getTask and runs
 * ExecuteBangWoBaSyncTask for each task row whose action is BangWoBaMaster. The sync chooses
 * InsertService or UpdateService by whether a CRM_ServiceManage row already stores the remote
 * record's id in BangWoBaID. Helpers turn names into lookup ids and create missing lookup rows.
 * The class holds no state of its own; every method works on the Database passed in, and
 * exceptions rise to Execute, so one failing record stops the rest of that run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Data.SqlClient;
using Quartz;
using ZalvoLio.Frame.Http;
using ZalvoLio.Tool.QuartzJob;
using ZalvoLio.Tool.BangWoBaJob;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.BehindTask;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using System.Security.Cryptography;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Tool.QuartzJob
{
    /// <summary>
    /// 帮我吧同步作业
    /// </summary>
    public class BangWoBaJob : CRMJob
    {
        /// <summary>
        /// Returns the TempletID of a Service template flagged isDefault, used as the fallback
        /// template for new services.
        /// </summary>
        public int SelectServiceDefaultTempleateId(Database db)
        {
            try
            {
                string StepSql = " SELECT TOP 1 TempletID FROM dbo.CRM_SystemTemplet WHERE CobjectType='Service' AND isDefault = 1 ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    // ExecuteScalar returns null when no default template exists, and
                    // Convert.ToInt32(null) gives 0, so the caller then gets template id 0 instead
                    // of an exception.
                    int Result = Convert.ToInt32(db.ExecuteScalar(Command));
                    return Result;
                }
            }
            catch (Exception ex)
            {
                // Every database helper in this class follows this pattern: it logs only the
                // exception message, then throw; rethrows the same exception with its stack. The
                // caller, and finally Execute, therefore also sees it, and the same message may be
                // logged more than once.
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Produces the two settings InsertService needs for a new service: the service style from
        /// the plugin settings table, and the template that style uses. It falls back to style
        /// "00001" and the default Service template.
        /// </summary>
        public void SelectServiceStyleUseTempleateId(Database db, out string styleTypeId, out int useTempleateId)
        {
            try
            {
                // These defaults apply when the settings table is empty; the template also when the style has none.
                styleTypeId = "00001";
                // The default template is queried before the settings table, so the out value
                // already holds a usable fallback if the settings row has none.
                useTempleateId = SelectServiceDefaultTempleateId(db);
                string StepSql = @" SELECT a.ServiceStyleTypeID,b.UsetempletID FROM T_ZalvoLioPlugin_HelpMe_ParameterSetting AS a 
                                LEFT JOIN dbo.CRM_ServiceManageStyle AS b ON a.ServiceStyleTypeID = b.TypeID ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    // A single SELECT returns exactly one result table, so Tables[0] holds the
                    // settings rows, possibly none.
                    DataTable dtStyle = db.ExecuteDataSet(Command).Tables[0];
                    if (dtStyle != null && dtStyle.Rows.Count > 0)
                    {
                        styleTypeId = dtStyle.Rows[0]["ServiceStyleTypeID"].ToString();
                        // Only the first settings row is used. If the style has no matching
                        // CRM_ServiceManageStyle row, the left join yields an empty value, and
                        // the default template id is kept.
                        int styleTempleateId;
                        if (int.TryParse(dtStyle.Rows[0]["UsetempletID"].ToString(), out styleTempleateId))
                        {
                            useTempleateId = styleTempleateId;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Finds a service status class by its exact name. It returns "" when no row matches, and
        /// also when the ID is NULL, because DBNull.ToString() is empty. Callers test that empty
        /// string to decide whether to create the class with InsertHandel.
        /// </summary>
        public string SelectServiceHandelId(Database db, string handelName)
        {
            try
            {
                string StepSql = " select top 1 ID from CRM_ServiceManageClass1 where name=@name ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    db.AddInParameter(Command, "name", DbType.String, handelName);
                    object result = db.ExecuteScalar(Command);
                    return result == null ? "" : result.ToString();
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Creates a status class row with sort order 0, colour "#000000" and IsAutoFinish 0. The
        /// trailing SELECT in the same batch makes ExecuteScalar return the generated key, so for a
        /// new row with key 17 the method returns "17".
        /// </summary>
        public string InsertHandel(Database db, string name)
        {
            try
            {
                string StepSql = @"INSERT INTO CRM_ServiceManageClass1 (Name,SortOrder,Color,IsAutoFinish) VALUES (@Name,@SortOrder,@Color,@IsAutoFinish)

                                SELECT @@IDENTITY ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    db.AddInParameter(Command, "@Name", DbType.String, name);
                    db.AddInParameter(Command, "@SortOrder", DbType.Int16, 0);
                    db.AddInParameter(Command, "@Color", DbType.String, "#000000");
                    db.AddInParameter(Command, "@IsAutoFinish", DbType.Int16, 0);
                    object result = db.ExecuteScalar(Command);
                    return result == null ? "" : result.ToString();
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Maps the remote status code to a fixed status-class name: codes 0 to 5 each have one
        /// name. Null or any other code falls to default and yields "", and callers then keep
        /// status id "0" without querying or inserting.
        /// </summary>
        public string GetHandelName(int? id)
        {
            switch (id)
            {
                case 0:
                    return "无效";
                case 1:
                    return "服务中";
                case 2:
                    return "服务等待中";
                case 3:
                    return "服务延长中";
                case 4:
                    return "服务保留中";
                case 5:
                    return "服务完成";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Same find-by-exact-name lookup as SelectServiceHandelId, but over
        /// CRM_ServiceProcessClass1, which AddServiceFeeItem uses as the fee item type named after
        /// the card. Returns "" when nothing matches.
        /// </summary>
        public string SelectServiceFeeTypeId(Database db, string feeTypeName)
        {
            try
            {
                string StepSql = " select top 1 ID from CRM_ServiceProcessClass1 where name=@name ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    db.AddInParameter(Command, "name", DbType.String, feeTypeName);
                    object result = db.ExecuteScalar(Command);
                    return result == null ? "" : result.ToString();
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Creates a fee item type with sort order 0 and returns its new key as text, using the
        /// same insert-then-select batch as InsertHandel.
        /// </summary>
        public string InsertServiceFeeType(Database db, string name)
        {
            try
            {
                string StepSql = @"INSERT INTO CRM_ServiceProcessClass1 (Name,SortOrder) VALUES (@Name,@SortOrder)

                                SELECT @@IDENTITY ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    db.AddInParameter(Command, "@Name", DbType.String, name);
                    db.AddInParameter(Command, "@SortOrder", DbType.Int16, 0);
                    object result = db.ExecuteScalar(Command);
                    return result == null ? "" : result.ToString();
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Resolves the remote servicer id through the mapping table T_ZalvoLioPlugin_HelpMe_KFList
        /// to a CRM employee and that employee's department. Because of the inner joins, a mapping
        /// whose employee or department row is missing counts as no match.
        /// </summary>
        public void SelectEmployeeTypeId(Database db, string BwbId, out string executeTypeId, out string department)
        {
            try
            {
                // Fallbacks when nothing matches: the admin employee type and department "001".
                // For example, a servicer id with no mapping yields (ConstDefined.AdminTypeID,
                // "001"), while one mapped to employee "E01" in department "003" yields ("E01",
                // "003").
                executeTypeId = ConstDefined.AdminTypeID;
                department = "001";
                string StepSql = @"SELECT a.EmployeeTypeID,b.Name as EmployeeName,c.TypeID AS Department,c.Name AS DepartmentName FROM dbo.T_ZalvoLioPlugin_HelpMe_KFList AS a
                                INNER JOIN dbo.CRM_Employee AS b ON a.EmployeeTypeID = b.TypeID
                                INNER JOIN dbo.CRM_Department AS c ON b.Department = c.TypeID
                                WHERE a.BwbId=@BwbId";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    db.AddInParameter(Command, "@BwbId", DbType.String, BwbId);
                    DataTable dtEmployee = db.ExecuteDataSet(Command).Tables[0];
                    if (dtEmployee != null && dtEmployee.Rows.Count > 0)
                    {
                        // If one servicer id has several mapping rows, only the first returned row
                        // is used.
                        executeTypeId = dtEmployee.Rows[0]["EmployeeTypeID"].ToString();
                        department = dtEmployee.Rows[0]["Department"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Looks up a service quality row by exact name and returns its ID as text, or "" when none
        /// exists, so the caller can insert it.
        /// </summary>
        public string SelectServiceQualityId(Database db, string qualityName)
        {
            try
            {
                string StepSql = " select top 1 ID from CRM_ServiceManageQuality where name=@name ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    db.AddInParameter(Command, "name", DbType.String, qualityName);
                    object result = db.ExecuteScalar(Command);
                    return result == null ? "" : result.ToString();
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Adds a quality row with sort order 0 and returns the new key, in the same way as the
        /// other Insert helpers.
        /// </summary>
        public string InsertQuality(Database db, string name)
        {
            try
            {
                string StepSql = @"INSERT INTO CRM_ServiceManageQuality (Name,SortOrder) VALUES (@Name,@SortOrder)

                                SELECT @@IDENTITY ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    db.AddInParameter(Command, "@Name", DbType.String, name);
                    db.AddInParameter(Command, "@SortOrder", DbType.Int16, 0);
                    object result = db.ExecuteScalar(Command);
                    return result == null ? "" : result.ToString();
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Maps the remote comment score to a quality name. Only "0", "1", "3" and "5" have names.
        /// Null, "2", "4" or any other string yields "", and callers then keep quality id "-1".
        /// </summary>
        public string GetQualityName(string id)
        {
            switch (id)
            {
                case "0":
                    return "无评价";
                case "1":
                    return "差评";
                case "3":
                    return "中评";
                case "5":
                    return "好评";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Finds the CRM customer whose ID column equals the remote company id and returns its
        /// TypeID and Name. Both outputs stay "" when there is no match; InsertService and
        /// UpdateService treat that as "skip this record".
        /// </summary>
        public void SelectInterunitTyepIdById(Database db,string id, out string typeId, out string name)
        {
            try
            {
                typeId = "";
                name = "";
                string StepSql = @" SELECT TypeID,Name FROM dbo.CRM_Interunit WHERE ID=@ID ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    db.AddInParameter(Command, "@ID", DbType.String, id);
                    DataTable dtArchives = db.ExecuteDataSet(Command).Tables[0];
                    if(dtArchives != null && dtArchives.Rows.Count > 0)
                    {
                        // With several matching rows, only the first returned row is used.
                        typeId = dtArchives.Rows[0]["TypeID"].ToString();
                        name = dtArchives.Rows[0]["Name"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Finds a contact by exact name, limited to the given customer, so contacts with the same
        /// name under other customers are never picked. Returns "" when none matches.
        /// </summary>
        public string SelectLinkManTypeIdByName(Database db,string interunitTypeId, string name)
        {
            try
            {
                string StepSql = @" SELECT top 1 TypeID FROM dbo.CRM_LinkMan WHERE Name=@Name AND InterunitTypeID=@InterunitTypeID ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    db.AddInParameter(Command, "@InterunitTypeID", DbType.String, interunitTypeId);
                    db.AddInParameter(Command, "@Name", DbType.String, name);
                    object result = db.ExecuteScalar(Command);
                    return result == null ? "" : result.ToString();
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Same as the name lookup, but matches the contact's numeric id column within the
        /// customer. Returns "" when the id belongs to no contact of that customer.
        /// </summary>
        public string SelectLinkManTypeIdById(Database db, string interunitTypeId, int id)
        {
            try
            {
                string StepSql = @" SELECT top 1 TypeID FROM dbo.CRM_LinkMan WHERE id=@id AND InterunitTypeID=@InterunitTypeID ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    db.AddInParameter(Command, "@InterunitTypeID", DbType.String, interunitTypeId);
                    db.AddInParameter(Command, "@id", DbType.Int32, id);
                    object result = db.ExecuteScalar(Command);
                    return result == null ? "" : result.ToString();
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Creates a CRM service from one remote record. It resolves the customer, contact, serial
        /// number, style, template, status, employee and quality, then calls
        /// spCRM_ServiceManageAdd. On success it stamps BangWoBaID, links the service to the
        /// customer and, for paid records, adds a fee.
        /// </summary>
        public void InsertService(Database db, CRMGetServiceDataResultItem info)
        {
            try
            {
                // Stays 0 only if the procedure reports 0. Both the TypeID read and the follow-up
                // block at the end depend on that value.
                int iReturnValue = 0;
                string interunitTypeId, interunName;
                SelectInterunitTyepIdById(db, info.companyid, out interunitTypeId, out interunName);
                // A record whose company has no CRM customer is logged and skipped without an
                // exception, so the sync loop goes on to the next record and nothing is written
                // for this one.
                if (string.IsNullOrWhiteSpace(interunitTypeId))
                {
                    CrmLogger.Write("帮我吧客户信息【" + info.companyid + "】在CRM中没有找到对应客户。");
                    return;
                }
                string linkManTypeId = "";
                int linkManBwbId;
                // A contactor value that parses as an integer, such as "315", is matched against
                // the contact id. Anything else, including null, empty or a plain name, goes to
                // the name lookup. Either way linkManTypeId may end up "".
                if (!string.IsNullOrWhiteSpace(info.contactor) && int.TryParse(info.contactor, out linkManBwbId))
                {
                    linkManTypeId = SelectLinkManTypeIdById(db, interunitTypeId, linkManBwbId);
                }
                else
                {
                    linkManTypeId = SelectLinkManTypeIdByName(db, interunitTypeId, info.contactor);
                }

                // A new serial number is taken for object "Service" with the admin as owner. This
                // happens before the insert, so it is consumed even if the procedure later returns
                // non-zero.
                string serialNumber = SelectSerialNumberTypeId(db, "Service", ConstDefined.AdminTypeID);
                string style = ""; int userTempleteId = 0;
                SelectServiceStyleUseTempleateId(db, out style, out userTempleteId);
                // Status id "0" stays when the remote code has no name. Otherwise the named class
                // is found or created, so the class table gains one row per status name seen for
                // the first time.
                string handelStyleName = GetHandelName(info.stat);
                string handelStyleTypeId = "0";
                if (!string.IsNullOrWhiteSpace(handelStyleName))
                {
                    handelStyleTypeId = SelectServiceHandelId(db, handelStyleName);
                    if (string.IsNullOrWhiteSpace(handelStyleTypeId))
                    {
                        handelStyleTypeId = InsertHandel(db, handelStyleName);
                    }
                }

                string executeTypeId, department;
                // The same mapped employee becomes both creator and executor, and the department
                // found with it goes to the department parameter.
                SelectEmployeeTypeId(db, info.servicername, out executeTypeId, out department);

                // Quality follows the same find-or-create pattern; "-1" is kept when the score has
                // no name.
                string qualityName = GetQualityName(info.commentscore);
                string qualityTypeId = "-1";
                if (!string.IsNullOrWhiteSpace(qualityName))
                {
                    qualityTypeId = SelectServiceQualityId(db, qualityName);
                    if (string.IsNullOrWhiteSpace(qualityTypeId))
                    {
                        qualityTypeId = InsertQuality(db, qualityName);
                    }
                }

                // The procedure's parameters are read from the server at run time. Each parameter
                // is filled by its lower-cased name, and every one not listed below gets DBNull,
                // so parameters added to the procedure later are still given a value.
                using (DbCommand Command = db.GetStoredProcCommand("spCRM_ServiceManageAdd"))
                {
                    db.DiscoverParameters(Command);
                    foreach (DbParameter p in Command.Parameters)
                    {
                        // Only pure Output parameters are skipped. The return-value parameter and
                        // any input/output parameters still pass through the switch, where the
                        // default case sets them to DBNull.
                        if (p.Direction != ParameterDirection.Output)
                        {
                            switch (p.ParameterName.ToLower())
                            {
                                case "@chvsubject":
                                    p.Value = interunName + "--服务";
                                    break;
                                case "@chvserialnumber":
                                    p.Value = serialNumber;
                                    break;
                                case "@chvstyle":
                                    p.Value = style;
                                    break;
                                case "@intservicestatus":
                                    p.Value = handelStyleTypeId;
                                    break;
                                case "@chvcreatortypeid":
                                    p.Value = executeTypeId;
                                    break;
                                case "@dtcreatedate":
                                    p.Value = DateTime.Now;
                                    break;
                                case "@chvinterunittypeid":
                                    p.Value = interunitTypeId;
                                    break;
                                case "@chvlinkmantypeid":
                                    p.Value = linkManTypeId;
                                    break;
                                case "@chvlinkmanmobilephone":
                                case "@chvlinkmanphone":
                                    // Both the mobile and the fixed phone parameters receive the
                                    // single remote contact method.
                                    p.Value = info.contactmethod;
                                    break;
                                case "@chvdepartment":
                                    p.Value = department;
                                    break;
                                case "@chvexcutortypeid":
                                    p.Value = executeTypeId;
                                    break;
                                case "@quality":
                                    p.Value = qualityTypeId;
                                    break;
                                case "@templateid":
                                    p.Value = userTempleteId;
                                    break;
                                case "@chvnote":
                                    p.Value = info.note;
                                    break;
                                case "@serviceresult":
                                    p.Value = info.problemsolution;
                                    break;
                                case "@dtrequestdate":
                                    // The remote side sends "0000-00-00 00:00:00" for "no date".
                                    // That becomes null here and DBNull just below; any other text
                                    // is passed as a string for the server to convert.
                                    p.Value = info.btime == "0000-00-00 00:00:00"?null:info.btime;
                                    break;
                                case "@rsesponsedate":
                                    p.Value = info.etime == "0000-00-00 00:00:00" ? null : info.etime;
                                    break;
                                default:
                                    p.Value = DBNull.Value;
                                    break;
                            }
                            // A parameter whose Value is null counts in ADO.NET as not supplied,
                            // so null values from the cases above, such as empty dates, are
                            // replaced by DBNull to send an explicit SQL NULL.
                            if (p.Value == null)
                            {
                                p.Value = DBNull.Value;
                            }
                        }
                    }
                    db.ExecuteNonQuery(Command);
                    // A return value of 0 means the service was added. Only then is the new TypeID
                    // read from the @chvTypeID output and stored on info, because the BangWoBaID
                    // update, the relation and AddServiceFee all take it from there.
                    iReturnValue = Convert.ToInt32(db.GetParameterValue(Command, "@RETURN_VALUE"));
                    if (iReturnValue == 0)
                    {
                        info.CrmTypeID = db.GetParameterValue(Command, "@chvTypeID").ToString();
                    }
                }
                // A non-zero return value ends the method here without a log entry, so no
                // BangWoBaID is stored and the next run will try to insert the record again.
                if (iReturnValue == 0)
                {
                    // Stamping the remote id on the new row is what ExecuteBangWoBaSyncTask looks
                    // up on later runs. That makes a record seen again go through UpdateService
                    // instead of creating a duplicate.
                    string StepSql = @" UPDATE CRM_ServiceManage SET BangWoBaID=@BangWoBaID WHERE TypeID=@TypeID ";
                    using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                    {
                        db.AddInParameter(Command, "@BangWoBaID", DbType.String, info.id);
                        db.AddInParameter(Command, "@TypeID", DbType.String, info.CrmTypeID);
                        db.ExecuteNonQuery(Command);
                    }
                    //服务关联客户
                    InsertCoObjectRelation(db, executeTypeId, "Service", info.CrmTypeID, "Interunit", interunitTypeId, 0, "");
                    //添加服务收费
                    if(info.paystat == 1 && !string.IsNullOrWhiteSpace(info.cardname))
                    {
                        // Passes the mapped employee and department so the fee's charging
                        // employee, creator and department match the service.
                        AddServiceFee(db, info, interunitTypeId, interunName, executeTypeId, department);
                    }
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Brings an existing CRM service, found by its BangWoBaID, up to date with the remote
        /// record through a direct UPDATE. It writes subject, status (into Classification1),
        /// customer, contact, phones, quality, note, result and response date. Serial number,
        /// style, template, creator and request date are left as they were.
        /// </summary>
        public void UpdateService(Database db,string typeId, CRMGetServiceDataResultItem info)
        {
            try
            {
                string interunitTypeId, interunName;
                SelectInterunitTyepIdById(db, info.companyid, out interunitTypeId, out interunName);
                // Same skip rule as InsertService: without a matching CRM customer nothing is
                // changed and the record is only logged.
                if (string.IsNullOrWhiteSpace(interunitTypeId))
                {
                    CrmLogger.Write("帮我吧客户信息【" + info.companyid + "】在CRM中没有找到对应客户。");
                    return;
                }
                string linkManTypeId = "";
                int linkManBwbId;
                // Contact resolution matches InsertService: an integer contactor is matched by id,
                // anything else by name.
                if (!string.IsNullOrWhiteSpace(info.contactor) && int.TryParse(info.contactor, out linkManBwbId))
                {
                    linkManTypeId = SelectLinkManTypeIdById(db, interunitTypeId, linkManBwbId);
                }
                else
                {
                    linkManTypeId = SelectLinkManTypeIdByName(db, interunitTypeId, info.contactor);
                }
                string handelStyleName = GetHandelName(info.stat);
                string handelStyleTypeId = "0";
                if (!string.IsNullOrWhiteSpace(handelStyleName))
                {
                    handelStyleTypeId = SelectServiceHandelId(db, handelStyleName);
                    if (string.IsNullOrWhiteSpace(handelStyleTypeId))
                    {
                        handelStyleTypeId = InsertHandel(db, handelStyleName);
                    }
                }
                string qualityName = GetQualityName(info.commentscore);
                string qualityTypeId = "-1";
                if (!string.IsNullOrWhiteSpace(qualityName))
                {
                    qualityTypeId = SelectServiceQualityId(db, qualityName);
                    if (string.IsNullOrWhiteSpace(qualityTypeId))
                    {
                        qualityTypeId = InsertQuality(db, qualityName);
                    }
                }
                string StepSql = @"
                            UPDATE dbo.CRM_ServiceManage SET Subject=@Subject,Classification1=@Classification1,InterunitTypeID=@InterunitTypeID,LinkManTypeID=@LinkManTypeID
                            ,LinkManPhone=@LinkManPhone,LinkManMobilePhone=@LinkManMobilePhone,Quality=@Quality,Note=@Note,ServiceResult=@ServiceResult,ResponseDate=@ResponseDate 
                            WHERE TypeID=@TypeID ";
                using (DbCommand Command = db.GetSqlStringCommand(StepSql))
                {
                    db.AddInParameter(Command, "@Subject", DbType.String, interunName + "--服务");
                    db.AddInParameter(Command, "@Classification1", DbType.String, handelStyleTypeId);
                    db.AddInParameter(Command, "@InterunitTypeID", DbType.String, interunitTypeId);
                    db.AddInParameter(Command, "@LinkManTypeID", DbType.String, linkManTypeId);
                    db.AddInParameter(Command, "@LinkManPhone", DbType.String, info.contactmethod);
                    db.AddInParameter(Command, "@LinkManMobilePhone", DbType.String, info.contactmethod);
                    db.AddInParameter(Command, "@Quality", DbType.String, qualityTypeId);
                    db.AddInParameter(Command, "@Note", DbType.String, info.note);
                    db.AddInParameter(Command, "@ServiceResult", DbType.String, info.problemsolution);
                    // The response date uses the same placeholder rule as the insert, so a record
                    // without an end time writes a null ResponseDate.
                    db.AddInParameter(Command, "@ResponseDate", DbType.DateTime, info.etime == "0000-00-00 00:00:00" ? null : info.etime);
                    db.AddInParameter(Command, "@TypeID", DbType.String, typeId);
                    db.ExecuteNonQuery(Command);
                }
                //服务关联客户
                string executeTypeId, department;
                // The employee lookup is needed here only for the relation's creator and, if no
                // fee exists yet, for a newly created fee.
                SelectEmployeeTypeId(db, info.servicername, out executeTypeId, out department);
                // InsertCoObjectRelation first deletes any existing Service-to-customer link with
                // these ids, so running it on every update replaces the link instead of adding
                // another row each time.
                InsertCoObjectRelation(db, executeTypeId, "Service", typeId, "Interunit", interunitTypeId, 0, "");
                //服务收费更新
                if(info.paystat == 1 && !string.IsNullOrWhiteSpace(info.cardname))
                {
                    int feeId = 0;
                    // Finds the fee attached to this service through the same
                    // CoObject/CoObjectTypeId pair AddServiceFee writes. With several fees,
                    // ExecuteScalar returns the ID from the first row.
                    StepSql = "SELECT ID FROM CRM_ServiceFee WHERE CoObject=@CoObject AND CoObjectTypeId=@CoObjectTypeId";
                    using(DbCommand Command = db.GetSqlStringCommand(StepSql))
                    {
                        db.AddInParameter(Command, "@CoObject", DbType.String, "Service");
                        db.AddInParameter(Command, "@CoObjectTypeId", DbType.String, typeId);
                        object feeIdObj = db.ExecuteScalar(Command);
                        // No row (null) or an empty ID leaves feeId at 0, which sends the flow to
                        // the branch that creates a new fee.
                        if(feeIdObj != null && !string.IsNullOrWhiteSpace(feeIdObj.ToString()))
                        {
                            feeId = Convert.ToInt32(feeIdObj.ToString());
                        }
                    }
                    // For an existing fee, the header is updated, all its items are deleted, and
                    // one item is rebuilt from the current remote data. Items are therefore
                    // replaced rather than merged, and the check/sign entries made at creation are
                    // left alone.
                    if(feeId > 0)
                    {
                        //更新服务费
                        StepSql = "UPDATE dbo.CRM_ServiceFee SET Subject=@Subject,InterunitTypeId=@InterunitTypeId,ChargeDate=@ChargeDate WHERE ID=@ID ";
                        using(DbCommand Command = db.GetSqlStringCommand(StepSql))
                        {
                            db.AddInParameter(Command, "@Subject", DbType.String, interunName + "--服务收费");
                            db.AddInParameter(Command, "@InterunitTypeId", DbType.String, interunitTypeId);
                            // The charge date uses the same "0000-00-00 00:00:00" rule as the
                            // service dates.
                            db.AddInParameter(Command, "@ChargeDate", DbType.DateTime, info.paydatetime == "0000-00-00 00:00:00"?null:info.paydatetime);
                            db.AddInParameter(Command, "@ID", DbType.Int32, feeId);
                            db.ExecuteNonQuery(Command);
                        }
                        //删除服务费项目
                        StepSql = "DELETE FROM CRM_ServiceFeeItem WHERE ServiceFeeId = @ServiceFeeId";
                        using(DbCommand Command = db.GetSqlStringCommand(StepSql))
                        {
                            db.AddInParameter(Command, "@ServiceFeeId", DbType.Int32, feeId);
                            db.ExecuteNonQuery(Command);
                        }
                        //添加服务费项目
                        AddServiceFeeItem(db, feeId, info);
                    }
                    else
                    {
                        // A newly created fee takes the employee looked up for the relation above.
                        // AddServiceFee takes the owning service from info.CrmTypeID, so it must
                        // hold the existing TypeID before the call.
                        info.CrmTypeID = typeId;
                        AddServiceFee(db, info, interunitTypeId, interunName, executeTypeId, department);
                    }
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        private void AddServiceFee(Database db, CRMGetServiceDataResultItem info,string interunitTypeId, string interunitName, string excuteTypeId, string department)
        {
            int iReturnValue = 0;
            using (DbCommand Command = db.GetStoredProcCommand("spCRM_InsertServiceFee"))
            {
                db.DiscoverParameters(Command);
                foreach (DbParameter p in Command.Parameters)
                {
                    if (p.Direction != ParameterDirection.Output)
                    {
                        switch (p.ParameterName.ToLower())
                        {
                            case "@coobject":
                                // "Service" plus the service TypeID is the pair UpdateService
                                // later queries to find this fee again.
                                p.Value = "Service";
                                break;
                            case "@coobjecttypeid":
                                p.Value = info.CrmTypeID;
                                break;
                            case "@subject":
                                p.Value = interunitName + "--服务收费";
                                break;
                            case "@interunittypeid":
                                p.Value = interunitTypeId;
                                break;
                            case "@chargeemployeetypeid":
                            case "@creatortypeid":
                                p.Value = excuteTypeId;
                                break;
                            case "@chargedate":
                                p.Value = info.paydatetime == "0000-00-00 00:00:00" ? null : info.paydatetime;
                                break;
                            case "@departmenttypeid":
                                p.Value = department;
                                break;
                            case "@contracttypeid":
                            case "@remark":
                                p.Value = "";
                                break;
                            case "@checkstatus":
                            case "@signstatus":
                                // Both the check status and the sign status start as "Before
                                // sign".
                                p.Value = "Before sign";
                                break;
                            default:
                                p.Value = DBNull.Value;
                                break;
                        }
                        if (p.Value == null)
                        {
                            p.Value = DBNull.Value;
                        }
                    }
                }
                db.ExecuteNonQuery(Command);
                // An id of 0 or below skips all follow-up inserts, leaving a fee without items or
                // check/sign entries.
                iReturnValue = Convert.ToInt32(db.GetParameterValue(Command, "@Id"));
            }
            if(iReturnValue > 0)
            {
                //添加服务收费项目
                AddServiceFeeItem(db, iReturnValue, info);
                //添加服务收费审核
                string checkUsers, signUsers;
                // Check users are stored with style "Signatary" and sign users with style
                // "Receiver", each as one comma-separated list.
                GetServiceFeeDefaultCheckerOrSigner(db,out checkUsers, out signUsers);
                AddServiceFeeCheckOrSign(db, iReturnValue.ToString(), "Signatary", checkUsers);
                AddServiceFeeCheckOrSign(db, iReturnValue.ToString(), "Receiver", signUsers);
            }
        }

        /// <summary>
        /// Adds one fee item to the fee: its type is the card name, found or created in
        /// CRM_ServiceProcessClass1, and its total is the remote account balance. Used for both new
        /// fees and rebuilt ones.
        /// </summary>
        private void AddServiceFeeItem (Database db, int feeId, CRMGetServiceDataResultItem info)
        {
            //获取收费项目类型
            string typeId = SelectServiceFeeTypeId(db, info.cardname);
            if(string.IsNullOrWhiteSpace(typeId))
            {
                typeId = InsertServiceFeeType(db, info.cardname);
            }
            using (DbCommand Command = db.GetStoredProcCommand("spCRM_InsertServiceFeeItem"))
            {
                db.DiscoverParameters(Command);
                foreach (DbParameter p in Command.Parameters)
                {
                    if (p.Direction != ParameterDirection.Output)
                    {
                        switch (p.ParameterName.ToLower())
                        {
                            case "@servicefeeid":
                                p.Value = feeId;
                                break;
                            case "@servicefeetype":
                                p.Value = typeId;
                                break;
                            case "@total":
                                // acctbalance is nullable. When it has no value, the boxed null
                                // becomes DBNull below, so the item is stored with a NULL total.
                                p.Value = info.acctbalance;
                                break;
                            case "@startdate":
                            case "@duedate":
                                // Start and due dates are always sent as SQL NULL, because of the
                                // null-to-DBNull step after the switch.
                                p.Value = null;
                                break;
                            case "@producttypeid":
                            case "@remark":
                                p.Value = "";
                                break;
                            default:
                                p.Value = DBNull.Value;
                                break;
                        }
                        if (p.Value == null)
                        {
                            p.Value = DBNull.Value;
                        }
                    }
                }
                db.ExecuteNonQuery(Command);
            }
        }

        /// <summary>
        /// 获取默认的服务费审核和确认人员
        /// </summary>
        /// <param name="db"></param>
        /// <param name="checker">审核</param>
        /// <param name="signer">确认</param>
        public void GetServiceFeeDefaultCheckerOrSigner(Database db,out string checker, out string signer)
        {
            // Builds comma-separated employee lists from spCRM_SelectServiceFeeConfigEmployee.
            // Rows with EmployeeType "2" go to checker and rows with "1" to signer; other types
            // are ignored. For example, rows (2,"E01"), (2,"E02"), (1,"E05") give checker
            // "E01,E02" and signer "E05".
            checker = "";
            signer = "";
            using(DbCommand Command = db.GetStoredProcCommand("spCRM_SelectServiceFeeConfigEmployee"))
            {
                DataTable dtUsers = db.ExecuteDataSet(Command).Tables[0];
                if(dtUsers != null && dtUsers.Rows.Count > 0)
                {
                    List<string> checkUsers = new List<string>();
                    List<string> signUsers = new List<string>();
                    foreach(DataRow dr in dtUsers.Rows)
                    {
                        if(dr["EmployeeType"].ToString() == "2")
                        {
                            checkUsers.Add(dr["EmployeeTypeId"].ToString());
                        }
                        else if(dr["EmployeeType"].ToString() == "1")
                        {
                            signUsers.Add(dr["EmployeeTypeId"].ToString());
                        }
                    }
                    // If rows exist but none has type 1 or 2, both lists stay "". The admin
                    // fallback below applies only when the procedure returns no rows at all.
                    checker = string.Join(",", checkUsers);
                    signer = string.Join(",", signUsers);
                }
                else
                {
                    checker = signer = ConstDefined.AdminTypeID;
                }
            }
        }

        /// <summary>
        /// 添加服务费审核
        /// </summary>
        /// <param name="db"></param>
        /// <param name="typeId">服务费编号</param>
        /// <param name="flowCoEmployeeType">工作流协作员工类型</param>
        /// <param name="users">用工类型编号，多个用逗号隔开</param>
        public void AddServiceFeeCheckOrSign(Database db,string typeId,string flowCoEmployeeType, string users)
        {
            // Saves workflow co-employees for one fee through spCRM_SaveFlowCoEmployeeInfo, always
            // with co-type "ServiceFee". The comma-separated users string is passed through
            // unchanged, even when it is empty.
            using(DbCommand Command = db.GetStoredProcCommand("spCRM_SaveFlowCoEmployeeInfo"))
            {
                db.DiscoverParameters(Command);
                foreach(DbParameter p in Command.Parameters)
                {
                    if (p.Direction != ParameterDirection.Output)
                    {
                        switch (p.ParameterName.ToLower())
                        {
                            case "@cotype":
                                p.Value = "ServiceFee";
                                break;
                            case "@cotypeid":
                                p.Value = typeId;
                                break;
                            case "@style":
                                p.Value = flowCoEmployeeType;
                                break;
                            case "@employeetypeids":
                                p.Value = users;
                                break;
                            case "@remark":
                                p.Value = "";
                                break;
                            default:
                                p.Value = DBNull.Value;
                                break;
                        }
                        if (p.Value == null)
                        {
                            p.Value = DBNull.Value;
                        }
                    }
                }
                db.ExecuteNonQuery(Command);
            }
        }

        /// <summary>
        /// 添加树节点
        /// </summary>
        /// <param name="typeType">节点类型</param>
        /// <param name="parentId">父节点</param>
        /// <param name="name">节点名称</param>
        /// <param name="templeateId">节点配置文件</param>
        public string InsertTreeNode(Database db, int typeType, string parentId, string name, int templeateId = 1)
        {
            // Adds a tree node through spCRM_ExpanTreeAddForMain with fixed values: department
            // "001", the audit, essence and external flags off, and a fixed description. It
            // returns the new @TypeID output when the return value is 0, and "" for any other
            // return value.
            try
            {
                using (DbCommand Command = db.GetStoredProcCommand("spCRM_ExpanTreeAddForMain"))
                {
                    db.DiscoverParameters(Command);
                    foreach (DbParameter p in Command.Parameters)
                    {
                        if (p.Direction != ParameterDirection.Output)
                        {
                            switch (p.ParameterName.ToLower())
                            {
                                case "@treetype":
                                    p.Value = typeType;
                                    break;
                                case "@parentid":
                                    p.Value = parentId;
                                    break;
                                case "@name":
                                    p.Value = name;
                                    break;
                                case "@templateid":
                                    p.Value = templeateId;
                                    break;
                                case "@isaudit":
                                    p.Value = false;
                                    break;
                                case "@departmenttypeid":
                                    p.Value = "001";
                                    break;
                                case "@isessencecrm":
                                    p.Value = false;
                                    break;
                                case "@description":
                                    p.Value = "帮我吧自动创建";
                                    break;
                                case "@isexternal":
                                    p.Value = false;
                                    break;
                                default:
                                    p.Value = DBNull.Value;
                                    break;
                            }
                            if (p.Value == null)
                            {
                                p.Value = DBNull.Value;
                            }
                        }
                    }
                    db.ExecuteNonQuery(Command);
                    int returnValue = Convert.ToInt32(db.GetParameterValue(Command, "@RETURN_VALUE"));
                    if (returnValue == 0)
                    {
                        string q = db.GetParameterValue(Command, "@TypeID").ToString();
                        return q;
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// 获取对象编号
        /// </summary>
        /// <param name="db"></param>
        /// <param name="obType">对象名(数据库表名)</param>
        /// <param name="ownerTypeId">类型（否则为“0000000000”）</param>
        public string SelectSerialNumberTypeId(Database db, string obType, string ownerTypeId)
        {
            // Asks spCRM_GetSerialNumber for the next serial number of the given object and owner,
            // and returns the @chvSerialNumber output as text. InsertService calls it with
            // "Service" and the admin type id.
            try
            {
                using (DbCommand Command = db.GetStoredProcCommand("spCRM_GetSerialNumber"))
                {
                    db.DiscoverParameters(Command);
                    foreach (DbParameter p in Command.Parameters)
                    {
                        if (p.Direction != ParameterDirection.Output)
                        {
                            switch (p.ParameterName.ToLower())
                            {
                                case "@chvobject":
                                    p.Value = obType;
                                    break;
                                case "@chvownertypeid":
                                    p.Value = ownerTypeId;
                                    break;
                                default:
                                    p.Value = DBNull.Value;
                                    break;
                            }
                            if (p.Value == null)
                            {
                                p.Value = DBNull.Value;
                            }
                        }
                    }
                    db.ExecuteNonQuery(Command);
                    return db.GetParameterValue(Command, "@chvSerialNumber").ToString();
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// 添加关系
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="objectA"></param>
        /// <param name="objectATypeId"></param>
        /// <param name="objectB"></param>
        /// <param name="objectBTypeId"></param>
        public void InsertCoObjectRelation(Database db, string userTypeId, string objectA, string objectATypeId, string objectB, string objectBTypeId, int nRelation = 0, string description = "", string op = "")
        {
            // Links object A to object B. It first deletes every existing row with the same A/B
            // object names and ids, then adds the link through spCRM_CoObjectAddRelation with
            // direction 3. The delete ignores creator, relation type and description, so any
            // earlier link of this pair in this A-to-B order is replaced.
            try
            {
                string StepSqlString = @"DELETE FROM [CRM_CoObject] WHERE [ObjectA]=@objectA and [ObjectATypeID]=@objectATypeId and [ObjectB]=@objectB and [ObjectBTypeID]=@objectBTypeId";

                using (DbCommand Command = db.GetSqlStringCommand(StepSqlString))
                {
                    db.AddInParameter(Command, "objectA", DbType.String, objectA);
                    db.AddInParameter(Command, "objectATypeId", DbType.String, objectATypeId);
                    db.AddInParameter(Command, "objectB", DbType.String, objectB);
                    db.AddInParameter(Command, "objectBTypeId", DbType.String, objectBTypeId);
                    db.ExecuteNonQuery(Command);
                }
                using (DbCommand Command = db.GetStoredProcCommand("spCRM_CoObjectAddRelation"))
                {
                    db.DiscoverParameters(Command);
                    foreach (DbParameter p in Command.Parameters)
                    {
                        if (p.Direction != ParameterDirection.Output)
                        {
                            switch (p.ParameterName.ToLower())
                            {
                                case "@intdirection":
                                    p.Value = 3;
                                    break;
                                case "@chvcreatortypeid":
                                    p.Value = userTypeId;
                                    break;
                                case "@chvobjecta":
                                    p.Value = objectA;
                                    break;
                                case "@chvobjectatypeid":
                                    p.Value = objectATypeId;
                                    break;
                                case "@chvobjectb":
                                    p.Value = objectB;
                                    break;
                                case "@chvobjectbtypeid":
                                    p.Value = objectBTypeId;
                                    break;
                                case "@intrelation":
                                    p.Value = nRelation;
                                    break;
                                case "@chvdescription":
                                    p.Value = description;
                                    break;
                                case "@szop":
                                    p.Value = op;
                                    break;
                                default:
                                    p.Value = DBNull.Value;
                                    break;
                            }
                            if (p.Value == null)
                            {
                                p.Value = DBNull.Value;
                            }
                        }
                    }
                    db.ExecuteNonQuery(Command);
                }
            }
            catch (Exception ex)
            {
                CrmLogger.Write(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// 执行帮我吧同步
        /// </summary>
        /// <param name="db"></param>
        private void ExecuteBangWoBaSyncTask(Database db)
        {
            // Adds the nullable BangWoBaID column to CRM_ServiceManage only when syscolumns shows
            // it missing. Running this on every sync is harmless, and it ensures the lookup and
            // update by BangWoBaID below have a column to use.
            using (DbCommand Command = db.GetSqlStringCommand(@"
                                                            IF NOT EXISTS
	                                                            (
		                                                            SELECT 1
		                                                            FROM syscolumns
		                                                            WHERE   id = OBJECT_ID(N'dbo.[CRM_ServiceManage]') 
		                                                            AND OBJECTPROPERTY(id, N'IsUserTable') = 1
		                                                            AND name = 'BangWoBaID'
	                                                            )
                                                            BEGIN
	                                                            ALTER TABLE dbo.CRM_ServiceManage ADD BangWoBaID VARCHAR(50) NULL
                                                            END	"))
            {
                db.ExecuteNonQuery(Command);
            }
            //获取参数
            string styleTypeId = "";
            string vendorId = "";
            string authCode = "";
            int intervalHours = 1;
            // Only the first settings row is read. With no row at all, vendor id and auth code
            // stay empty and the method stops at the check below, while intervalHours would have
            // stayed 1.
            using (DbCommand Command = db.GetSqlStringCommand("SELECT a.* FROM T_ZalvoLioPlugin_HelpMe_ParameterSetting AS a"))
            {
                DataTable dtParam = db.ExecuteDataSet(Command).Tables[0];
                if (dtParam != null && dtParam.Rows.Count > 0)
                {
                    styleTypeId = dtParam.Rows[0]["ServiceStyleTypeID"].ToString();
                    vendorId = dtParam.Rows[0]["VendorId"].ToString();
                    authCode = dtParam.Rows[0]["AuthCode"].ToString();
                    intervalHours = Convert.ToInt32(dtParam.Rows[0]["intervalHours"].ToString());
                }
            }
            if (string.IsNullOrWhiteSpace(styleTypeId))
            {
                styleTypeId = "00001";
            }
            // Without both a vendor id and an auth code, nothing is fetched; a message is logged
            // and the sync ends quietly.
            if (string.IsNullOrWhiteSpace(vendorId) || string.IsNullOrWhiteSpace(authCode))
            {
                CrmLogger.Write("帮我吧信息未来配置。");
                return;
            }
            DateTime now = DateTime.Now;
            // The window starts intervalHours whole hours before the current hour and ends at the
            // last second of the current hour. For example, at 14:37 with intervalHours 2 the
            // window is 12:00:00 to 14:59:59; with 0 it is 14:00:00 to 14:59:59. Windows of
            // successive runs can overlap, and records seen twice are caught by the BangWoBaID
            // check and updated.
            DateTime startdate = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, 0).AddHours(intervalHours * -1);
            DateTime enddate = new DateTime(now.Year, now.Month, now.Day, now.Hour, 59, 59, 0);
            CRMGetServiceDataResult rsServices = BangWoBa.GerServiceData(vendorId,authCode,startdate, enddate);
            // errcode 0 means the fetch succeeded. A null result or any other code is logged as a
            // fetch error, and no record is processed.
            if(rsServices != null && rsServices.errcode == 0)
            {
                if(rsServices.remoteinfo != null && rsServices.remoteinfo.Count > 0)
                {
                    string typeId = "";
                    foreach(CRMGetServiceDataResultItem info in rsServices.remoteinfo)
                    {
                        // Each remote record is matched by its id against BangWoBaID. If several
                        // CRM rows carry the same id, ExecuteScalar returns the TypeID from the
                        // first row, and that service is the one updated.
                        using (DbCommand Command = db.GetSqlStringCommand("SELECT TypeID FROM CRM_ServiceManage WHERE BangWoBaID=@BangWoBaID"))
                        {
                            db.AddInParameter(Command, "BangWoBaID", DbType.String, info.id);
                            object obTypeId = db.ExecuteScalar(Command);
                            typeId = obTypeId==null?"":obTypeId.ToString();
                        }
                        // No match, including a NULL TypeID that turns into "", means the record
                        // is new and goes to InsertService; otherwise UpdateService receives the
                        // found TypeID.
                        if (string.IsNullOrWhiteSpace(typeId))
                        {
                            // The log line notes whether the record is paid and its balance, or a
                            // fixed placeholder text when the balance is null, before each insert
                            // or update.
                            CrmLogger.Write("执行添加服务，是否收款：" + info.paystat.ToString() + " 金额：" + (info.acctbalance.HasValue ? info.acctbalance.Value.ToString() : "无") + " 帮我吧ID：" + info.id.ToString());
                            InsertService(db, info);
                        }
                        else
                        {
                            CrmLogger.Write("执行修改服务，是否收款：" + info.paystat.ToString() + " 金额：" + (info.acctbalance.HasValue ? info.acctbalance.Value.ToString() : "无") + " 帮我吧ID：" + info.id.ToString());
                            UpdateService(db, typeId, info);
                        }
                    }
                }
                else
                {
                    CrmLogger.Write("没有要同步的服务记录。");
                    return;
                }
            }
            else
            {
                CrmLogger.Write("获取服务记录发生错误。");
            }
        }
        /// <summary>
        /// Scheduler entry point. It stops silently when base.CheckTriggerData returns null, and
        /// logs and stops when no CRM connection string is set. Otherwise it fetches the pending
        /// tasks and runs a full sync for each matching one.
        /// </summary>
        public override void Execute(IJobExecutionContext context)
        {
            CRMContext jobInfo = base.CheckTriggerData(context);
            if (jobInfo == null)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(jobInfo.DbConnectionStr))
            {
                CrmLogger.Write(string.Format("连接CRM数据库没有设置，无法帮我吧同步。任务执行时间：{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                return;
            }
            // A new SqlDatabase is built from the job's connection string on every run and passed
            // to every helper; no connection state is kept between runs.
            Database db = new SqlDatabase(jobInfo.DbConnectionStr);
            try
            {
                CrmLogger.Write(string.Format("{0}帮我吧同步Master开始执行：", jobInfo.Job));
                // Requests tasks of type 4 with isAutoSync false. Every returned row whose
                // ExecuteAction is BangWoBaMaster starts its own full sync, so two such rows would
                // run the sync twice in one execution.
                DbCommand command = db.GetStoredProcCommand("spCRM_getTask");
                db.AddInParameter(command, "TaskType", DbType.Int32, 4);
                db.AddInParameter(command, "isAutoSync", DbType.Boolean, false);
                DataSet ds = db.ExecuteDataSet(command);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // The integer is cast to the enum without checking it. An action value
                        // with no matching member simply fails the comparison and is skipped.
                        BehindTaskType executeAction = (BehindTaskType)Convert.ToInt32(row["ExecuteAction"]);
                        if (executeAction == BehindTaskType.BangWoBaMaster)
                        {
                            ExecuteBangWoBaSyncTask(db);
                        }
                    }
                }
                CrmLogger.Write(string.Format("{0}帮我吧同步Master执行完成。", jobInfo.Job));
            }
            catch (Exception ex)
            {
                // Any exception from the sync ends up here and is logged without being rethrown,
                // so the scheduler sees the job finish normally. The next run then processes the
                // remaining records.
                CrmLogger.Write(string.Format("{0}帮我吧同步Master发生错误：{1}", jobInfo.Job, ex.Message));
            }
        }
    }
}
