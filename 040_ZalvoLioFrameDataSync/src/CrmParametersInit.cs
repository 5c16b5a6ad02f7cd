/*
 * Builds ADO.NET commands that write CRM units and contacts and read CRM units back. The two Add
 * initializers ask the database for a stored procedure's parameter list. They then fill every
 * non-output parameter by name from a fixed table of defaults, so the returned command already
 * carries a value in each input slot. The two Modify initializers return UPDATE texts whose
 * parameters are declared but given no values. The sync initializer returns a SELECT whose single
 * filter value is already bound. The methods share no state and can be called in any order; each
 * needs only a Database instance.
 */
using System;
using System.Data;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Holds only static factory methods, and each call creates a new command that is not shared
    /// with other calls.
    /// </summary>
    public class CrmParametersInit
    {
        #region 横向转出
        /// <summary>
        /// 横向转出，往crm单位插入 参数 初始化;
        /// </summary >
        public static DbCommand CrmInterunitAddInit(Database db, string dept, string crmTypeId)
        {
            // Creates a StoredProcedure command whose parameter collection stays empty until the
            // discovery step below.
            DbCommand _command = db.GetStoredProcCommand("spCRM_InterunitAdd");

            // Fills the collection from the procedure's signature as reported by the database, so
            // which of the cases below actually match depends on that signature.
            db.DiscoverParameters(_command);

            foreach (System.Data.Common.DbParameter p in _command.Parameters)
            {
                // Output parameters are skipped so they stay unset and can be read after
                // execution. Every other direction goes through the switch, including a
                // return-value parameter if one is discovered.
                if (p.Direction != ParameterDirection.Output)
                {
                    // Names are lowered before matching, so a discovered '@chvDepartment' hits the
                    // '@chvdepartment' case; a name found in no case falls to the default.
                    switch (p.ParameterName.ToLower())
                    {
                       
                        // The creator and the manager both get the shared administrator type ID
                        // constant.
                        case "@chvcreatortypeid":
                        case "@managertypeid":
                            {
                                p.Value = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                                break;
                            }
                            
                        // These are the only values taken from the arguments: the department goes
                        // here and crmTypeId goes into @chvstyle.
                        case "@chvdepartment":
                            {
                                p.Value = dept;
                                break;
                            }
                        case "@chvstyle":
                            {
                                p.Value = crmTypeId;
                                break;
                            }
                        // These text columns get an empty string rather than NULL.
                        case "@c1typeid":
                        case "@c2typeid":
                        case "@c3typeid":
                        case "@c4typeid":
                        case "@c5typeid":
                        case "@c6typeid":
                        case "@c7typeid":
                        case "@c8typeid":
                        case "@usertypeid1":
                        case "@usertypeid2":
                        case "@chvdepartment1":
                        case "@chvdepartment2":
                        case "@chvdepartment3":
                        case "@chvdepartment4":
                        case "@classification4name_description":
                        case "@chvfield4":
                        case "@chvfield7":
                        case "@chvfield8":
                        case "@chvfield9":
                        case "@chvfield10":
                        case "@chvfield11":
                        case "@chvfield12":
                        case "@chvfield13":
                        case "@chvfield14":
                        case "@chvfield15":
                        case "@chvfield16":
                        case "@chvfield17":
                        case "@chvfield18":
                        case "@chvfield19":
                        case "@chvfield20":
                        case "@chvfield21":
                        case "@chvfield22":
                        case "@chvfield23":
                        case "@chvfield24":
                        case "@chvfield25":
                        case "@chvfield26":
                        case "@chvfield27":
                        case "@chvfield28":
                        case "@chvfield29":
                        case "@chvfield30":
                        case "@chvfield31":
                        case "@chvfield32":
                        case "@chvfield33":
                        case "@chvfield34":
                        case "@chvfield35":
                            {
                                p.Value = string.Empty;
                                break;
                            }
                        // The modifier is a fixed literal, not taken from any argument.
                        case "@chvmodifyer":
                            {
                                p.Value = "管理员";
                                break;
                            }
                        // Coordinates, the numeric fields and the department-range values default
                        // to integer 0.
                        case "@longitude":
                        case "@latitude":
                        case "@chvtypeid":
                        case "@numdbl1":
                        case "@numdbl2":
                        case "@numdbl3":
                        case "@numdbl4":
                        case "@intdepartmentrange":
                        case "@intdepartment1range":
                        case "@intdepartment2range":
                        case "@intdepartment3range":
                        case "@intdepartment4range":
                             {
                                p.Value = 0;
                                break;
                            }
                        // Any other input parameter is sent as NULL unless it is overwritten on
                        // the returned command.
                        default:
                            {
                                p.Value = DBNull.Value;
                                break;
                            }
                    }

                    // Catches nulls that came through the cases, e.g. a null dept or crmTypeId
                    // becomes DBNull. In ADO.NET a null Value is not the same as database NULL.
                    if (p.Value == null)
                    {
                        p.Value = DBNull.Value;
                    }
                }
            }
            return _command;
        }

        /// <summary>
        /// 横向转出，往crm联系人插入 参数 初始化;
        /// </summary >
        public static DbCommand CrmLinkManAddInit(Database db, Object linkManClassification1)
        {
            // Uses the same discover-and-fill scheme as CrmInterunitAddInit, run against the
            // contact procedure.
            DbCommand _command = db.GetStoredProcCommand("spCRM_LinkManAdd");

            db.DiscoverParameters(_command);
           
            foreach (System.Data.Common.DbParameter p in _command.Parameters)
            {
                if (p.Direction != ParameterDirection.Output)
                {
                    switch (p.ParameterName.ToLower())
                    {                        
                        // The caller's classification object is passed through unchanged; a null
                        // argument becomes DBNull through the check after the switch.
                        case "@classification1":
                            {
                                p.Value = linkManClassification1;
                                break;
                            }
                        case "@chvcreatortypeid":
                            {
                                p.Value = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                                break;
                            }
                        case "@chvdefaultlinkman"://是否为默认联系人，是1，否0
                        case "issl":
                            {
                                p.Value = 1;
                                break;
                            }
                        // The birthday defaults to 1900-1-1, sent as text. This is the same
                        // placeholder date that Utility.ConvertToDateTime returns for empty input.
                        case "@dtmbirthday":
                            {
                                p.Value = "1900-1-1";
                                break;
                            }
                        case "@chvdepartmenttypeid":
                        case "@chvdepartment":
                        case "@chvofficephone":
                        case "@chvfax":
                        case "@chvofficeemail":
                        case "@chvpersonemail":
                        case "@chvmailaddress":
                        case "@chvaddress":
                        case "@chvpostalcode":
                        case "@chvhomephone":
                        case "@chvcall":
                        case "@chvmobilephone":
                        case "@chvmimiphone":
                        case "@chvdescription":
                        case "@qqnum":
                        case "@chvsex":
                        case "@instrist":
                        case "@hometown":
                        case "@chvfield1":
                        case "@chvfield2":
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
                        case "@chvfield16":
                        case "@chvfield17":
                        case "@chvfield18":
                        case "@chvfield19":
                        case "@chvfield20":
                        case "@chvjob":
                            {
                                p.Value = string.Empty;
                                break;
                            }
                        // Uses Boolean false here, whereas @inactive below uses integer 0.
                        case "@autocreate":
                            {
                                p.Value =false;
                                break;
                            }
                        // Holidays are set to null here and turned into DBNull by the check after
                        // the switch, which gives the same result as the default case.
                        case "@holiday1":
                        case "@holiday2":
                        case "@holiday3":
                        case "@holiday4":
                        case "@holiday5":
                            {
                                p.Value = null;
                                break;
                            }
                        case "@inactive":
                            {
                                p.Value = 0;
                                break;
                            }
                        default:
                           {
                                p.Value = DBNull.Value;
                            break;
                           }
                    }

                    // In this method the check mainly converts the holiday nulls and a null
                    // classification argument.
                    if (p.Value == null)
                    {
                        p.Value = DBNull.Value;
                    }
                }
            }
            return _command;
        }


        #endregion

        #region 横向修改

        /// <summary>
        /// 横向修改crm单位，往crm单位插入 参数 初始化;
        /// </summary >
        public static DbCommand CrmInterunitModifyInit(Database db)
        {
            // A plain UPDATE of the unit rows matched by TypeID; the server stamps ModifyDate with
            // GETDATE() instead of taking it from a parameter.
            DbCommand _command = db.GetSqlStringCommand("update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE()," +
                                                    "[Name] = @chvName,[Telephone] = @chvTelephone,[Fax] = @chvFax,[Email] = @chvEmail," +

                                                    "[Description] = @chvDescription,[Field1] = @chvField1,[Field2] = @chvField2,[Field3] = @chvField3," +
                                                    "[Field5] = @chvField5,[Field6] = @chvField6  where TypeID=@Typeid");
            // Parameters are declared with a type only and no value. Each one, including @Typeid
            // in the WHERE clause, must be assigned on the returned command before it runs, under
            // the same name as its placeholder in the SQL.
            db.AddInParameter(_command, "@chvSerialNumber", DbType.AnsiString );
            db.AddInParameter(_command, "@chvName", DbType.AnsiString);
            db.AddInParameter(_command, "@chvTelephone", DbType.AnsiString);
            db.AddInParameter(_command, "@chvFax", DbType.AnsiString);
            db.AddInParameter(_command, "@chvEmail", DbType.AnsiString);

            db.AddInParameter(_command, "@chvDescription", DbType.AnsiString);
            db.AddInParameter(_command, "@chvField1", DbType.AnsiString);
            db.AddInParameter(_command, "@chvField2", DbType.AnsiString);
            db.AddInParameter(_command, "@chvField3", DbType.AnsiString);

            db.AddInParameter(_command, "@chvField5", DbType.AnsiString);
            db.AddInParameter(_command, "@chvField6", DbType.AnsiString);
            db.AddInParameter(_command, "@Typeid", DbType.AnsiString);

            return _command;
        }

        /// <summary>
        /// 横向修改crm联系人，往crm联系人插入 参数 初始化;
        /// </summary >
        public static DbCommand CrmLinkManModifyInit(Database db)
        {
            // Updates the contact rows matched by TypeID; the \t after set is only whitespace in
            // the SQL, and ModifyDate again comes from GETDATE().
            DbCommand _command = db.GetSqlStringCommand("UPDATE CRM_LinkMan set\t[ModifyDate] = GETDATE(),[Name] = @chvName," +
                                                                "[Sex] = @chvSex,[BirthDay] = @dtmBirthday,"+
	                                                            "[Job] = @chvJob,[OfficePhone] = @chvOfficePhone," +
                                                                "[OfficeEMail] = @chvOfficeEMail,[Address] = @chvAddress," +
		                                                        "[PostalCode] = @chvPostalCode,"+
	                                                            "[MobilePhone] = @chvMobilePhone," +
                                                                "[Description] = @chvDescription where TypeID=@TypeID");
            db.AddInParameter(_command, "@chvName", DbType.AnsiString);
            db.AddInParameter(_command, "@chvSex", DbType.AnsiString);
            // The birthday is the only parameter not typed as text, so its value must be a date.
            db.AddInParameter(_command, "@dtmBirthday", DbType.DateTime);
            db.AddInParameter(_command, "@chvJob", DbType.AnsiString);
            db.AddInParameter(_command, "@chvOfficePhone", DbType.AnsiString);


            db.AddInParameter(_command, "@chvOfficeEMail", DbType.AnsiString);
            db.AddInParameter(_command, "@chvAddress", DbType.AnsiString);
            db.AddInParameter(_command, "@chvPostalCode", DbType.AnsiString);
            db.AddInParameter(_command, "@chvMobilePhone", DbType.AnsiString);
            db.AddInParameter(_command, "@chvDescription", DbType.AnsiString);
            // As in the unit update, every value here is left unset.
            db.AddInParameter(_command, "@TypeID", DbType.AnsiString);
           
            return _command;
        }

        #endregion

        #region 横向转入

        /// <summary>
        /// Returns a SELECT of CRM units. When iSingle is true it filters on one TypeID, and when
        /// false on a whole Style; crmTypeId supplies that one value in either case.
        /// </summary>
        public static DbCommand CrmSyncInterunitInit(Database db, bool iSingle, string crmTypeId)
        {
            DbCommand _command = null;
            if (iSingle)
            {
                // The WHERE clause keeps rows that are not deleted, whose updateTime is NULL or
                // earlier than ModifyDate, and that are either audited or belong to a style with
                // IsAudit 0. For example, if b.IsAudit is 0 the CASE yields 1, so the row passes
                // even when a.IsAudit is 0.
                _command = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name,a.FullAddress,a.InterunitNamePy
                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.TypeID=@TypeID AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                               ");
                // Unlike the Modify commands, the value is bound here, so the command can run as
                // returned.
                db.AddInParameter(_command, "TypeID", DbType.AnsiString, crmTypeId);
            }
            else
            {
                // Uses the same columns and filters but matches every unit of the given Style.
                _command = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name,a.FullAddress,a.InterunitNamePy
                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                          ");
                db.AddInParameter(_command, "Style", DbType.AnsiString, crmTypeId);
            }
            return _command;
        }
        #endregion
    }
}
