/*
 * Manages labels in CRM_Lable, each scoped by an InterunitStyle and ordered by SortOrder, and the
 * links in CRM_ObjectLable that attach a label to an interunit type under the fixed object value
 * 'Interunit'. Each method builds one SQL batch or stored procedure command on DbInstance, binds
 * its parameters, runs it and returns a DataTable, a DataRow, a bool or nothing. New labels take
 * their owner, and new links their creator, from CurrentUserInfo.TypeID. Every method handles
 * failures the same way: CrmCustomException passes through, and database and other exceptions are
 * logged and rethrown as ProgramException carrying only the message.
 */
using System;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using System.Data;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Uses DbInstance, CurrentUserInfo and Logger from CrmDalBase and keeps no state of its own,
    /// so each call stands alone.
    /// </summary>
    public class InterunitLableManageDAL : CrmDalBase
    {
        /// <summary>
        /// Adds the label and writes the new identity value back into label.ID, so the caller's
        /// object can then be passed to updates or deletes by id. Only LabelName and InterunitStyle
        /// are read from the argument; Owner and Personal are set here.
        /// </summary>
        public void InsertLabel(InterunitLabelInfo label)
        {
            try
            {
                // SortOrder is one past the largest SortOrder within the same InterunitStyle,
                // which puts the label at the end of that style's list. When the style has no
                // labels, MAX gives NULL, NULL+1 stays NULL and ISNULL turns it into 1. Example:
                // existing orders 1, 2 and 5 give 6. The identity comes back through the @IDENTITY
                // output parameter rather than a result set.
                string sql = @"
                                DECLARE @SortOrder INT;
                                SELECT @SortOrder=MAX(SortOrder)+1 FROM dbo.CRM_Lable WHERE InterunitStyle=@InterunitStyle;
                                INSERT INTO dbo.CRM_Lable
                                        ( lableName ,
                                          Owner ,
                                          Personal ,
                                          SortOrder ,
                                          InterunitStyle
                                        )
                                VALUES  ( @lableName , -- lableName - varchar(50)
                                          @Owner , -- Owner - varchar(30)
                                          @Personal , -- Personal - bit
                                          ISNULL(@SortOrder,1) , -- SortOrder - int
                                          @InterunitStyle  -- InterunitStyle - varchar(30)
                                        )
                                SET @IDENTITY=@@IDENTITY;
";
                // The command is disposed when the block ends. Parameter names are passed here
                // without @, while later methods pass them with @; both forms appear in this
                // class.
                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "lableName", DbType.String, label.LabelName);
                    // Owner is the current user's TypeID, not a value taken from the label.
                    this.DbInstance.AddInParameter(cmd, "Owner", DbType.String, this.CurrentUserInfo.TypeID);
                    // Personal is always stored as false by this method.
                    this.DbInstance.AddInParameter(cmd, "Personal", DbType.Boolean, false);
                    this.DbInstance.AddInParameter(cmd, "InterunitStyle", DbType.String, label.InterunitStyle);
                    // The output parameter is declared as a 4-byte Int32, and its value is read
                    // only after ExecuteNonQuery returns.
                    this.DbInstance.AddOutParameter(cmd, "IDENTITY", DbType.Int32, 4);

                    this.DbInstance.ExecuteNonQuery(cmd);

                    // Convert.ToInt32 turns the boxed output value into the id. A DBNull value
                    // here would throw and be reported through the general catch below.
                    label.ID = Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "IDENTITY"));
                }
            }
            catch (CrmCustomException)
            {
                // This is already a domain exception, so it is rethrown with its stack intact and
                // is not wrapped.
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                // Database errors are logged with the DATA_ACCESS_ERROR text plus the full
                // exception, then replaced by a ProgramException that holds only the message. This
                // catch must stay ahead of the general Exception catch to be reached.
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is logged under UNKNOWN_ERROR and wrapped the same way, so
                // callers only ever see CrmCustomException or ProgramException.
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Renames a label by id, leaving SortOrder, style and owner unchanged. An id with no row
        /// updates nothing and raises no error. Duplicate names are not checked here; Exists called
        /// with the label's id is the check that ignores the label itself.
        /// </summary>
        public void UpdateLabel(int labelid,string labelName)
        {
            try
            {
                string sql = @"UPDATE dbo.CRM_Lable
                                SET lableName=@labelName 
                                WHERE id=@labelid";
                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "labelName", DbType.String, labelName);
                    this.DbInstance.AddInParameter(cmd, "labelid", DbType.Int32, labelid);

                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Removes the label and, in the same command, every CRM_ObjectLable link whose LableID
        /// equals it, so no interunit type keeps a link to a deleted label. Other labels keep their
        /// SortOrder values, so gaps can appear; InsertLabel still appends correctly because it
        /// uses MAX+1.
        /// </summary>
        public void DeleteLabel(int labelid)
        {
            try
            {
                string sql = @"DELETE dbo.CRM_Lable WHERE id=@labelid;
                               DELETE dbo.CRM_ObjectLable WHERE LableID=@labelid;";

                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "labelid", DbType.Int32, labelid);

                    this.DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void UpdateSortOrderSetting(string settingXML)
        {
            try
            {
                using (var cmd = DbInstance.GetStoredProcCommand("spCRM_updateLabelSortOrderSetting"))
                {
                    DbInstance.AddInParameter(cmd, "@Setting", DbType.String, settingXML);

                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the first matching row, or null when no label has that id. The row stays
        /// attached to the DataTable filled by ExecuteDataSet and carries every CRM_Lable column.
        /// </summary>
        public DataRow SelectLabel(int labelid)
        {
            try
            {
                string sql = "SELECT * FROM dbo.CRM_Lable WHERE id=@labelid;";

                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "labelid", DbType.Int32, labelid);

                    var result = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return result.Rows.Count>0? result.Rows[0]:null;
                }
            } 
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Takes one of two paths. With includeParent false, it returns the labels of exactly this
        /// InterunitStyle, ordered by SortOrder. With true, the rows and their order come from
        /// spCRM_getLabForStyle. Either way only the first result table is returned, and a style
        /// with no labels gives an empty table.
        /// </summary>
        public DataTable SelectLabels(string interunitStyle, bool includeParent = false)
        {
            try
            {
                if (!includeParent)
                {
                    string sql = @"SELECT * FROM dbo.CRM_Lable WHERE InterunitStyle=@InterunitStyle ORDER BY SortOrder ASC";

                    using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                    {
                        this.DbInstance.AddInParameter(cmd, "InterunitStyle", DbType.String, interunitStyle);

                        return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }
                }
                else
                {
                    // The choice of this procedure is the only effect of includeParent; the style
                    // is passed to it as @InterunitStyle.
                    using (var cmd = DbInstance.GetStoredProcCommand("spCRM_getLabForStyle"))
                    {
                        DbInstance.AddInParameter(cmd, "@InterunitStyle", DbType.String, interunitStyle);

                        return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Lists every label across all styles with only id and lableName. InsertLabel numbers
        /// SortOrder per style, so equal values recur across styles and labels of different styles
        /// interleave, with ties in no fixed order.
        /// </summary>
        public DataTable SelectLabels()
        {
            try
            {
                string sql = "select id,lableName from crm_lable order by sortOrder";

                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置部件的标签
        /// </summary>
        /// <param name="interunittypeid">部件类型</param>
        /// <param name="labelid">标签Id</param>
        public void SetLabel(string interunittypeid, int labelid)
        {
            try
            {
                // Acts as a toggle: if the label is already linked to this interunit type, the
                // link is removed; otherwise it is added. Example: calling SetLabel with the same
                // type and label 3 twice leaves no link. The object column is fixed to 'Interunit'
                // in both the check and the write, so links for other object kinds are never
                // touched.
                string sql = @"IF EXISTS ( SELECT  1
                                        FROM    CRM_ObjectLable
                                        WHERE   object = 'Interunit'
                                                AND objectTypeID = @InterunitId
                                                AND LableID = @LableID ) 
                                DELETE  dbo.CRM_ObjectLable
                                WHERE   object = 'Interunit'
                                        AND objectTypeID = @InterunitId  AND LableID = @LableID
                            ELSE 
                                BEGIN
                                    INSERT  INTO dbo.CRM_ObjectLable
                                            ( LableID ,
                                              objectTypeID ,
                                              CreatorTypeID ,
                                              object
                                            )
                                    VALUES  ( @LableID , -- LableID - int
                                              @InterunitId , -- objectTypeID - varchar(30)
                                              @CreatorTypeID , -- CreatorTypeID - varchar(30)
                                              'Interunit'  -- object - varchar(50)
                                            )
                                END
                            ";

                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@InterunitId", DbType.String, interunittypeid);
                    this.DbInstance.AddInParameter(cmd, "@LableID", DbType.Int32, labelid);
                    // The link's creator is the current user's TypeID.
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, this.CurrentUserInfo.TypeID);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取部件的标签列表
        /// </summary>
        /// <param name="typeId">部件的typeid</param>
        /// <returns></returns>
        public DataTable SelectInterunitLabels(string typeId)
        {
            try
            {

                // Returns only the label columns (b.*) of labels linked to this interunit type,
                // ordered by SortOrder. A type with no links yields an empty table.
                string sql = @"SELECT  b.*
                            FROM    CRM_ObjectLable AS a
                                    INNER JOIN dbo.CRM_Lable AS b ON a.LableID = b.id
                            WHERE   a.object = 'Interunit'
                                    AND a.objectTypeID = @InterunitTypeId
                            ORDER BY b.SortOrder ASC";

                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@InterunitTypeId", DbType.String, typeId);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 是否存在标签
        /// </summary>
        /// <param name="interunitStyle"></param>
        /// <param name="labelName"></param>
        /// <param name="labelid"></param>
        /// <returns></returns>
        public bool Exists(string interunitStyle, string labelName, int labelid = 0)
        {
            try
            {
                // With labelid 0, any label of the style with that name counts. A nonzero labelid
                // adds ID!=@ID, so a label being renamed does not count against itself. Example:
                // for label 7 named A, Exists(style, "A", 7) is false unless another label in that
                // style is also named A.
                string sql = string.Format(@"
                    SELECT 1 FROM dbo.CRM_Lable WHERE InterunitStyle=@InterunitStyle AND lableName=@lableName {0}", labelid == 0 ? "" : " AND ID!=@ID");
                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "InterunitStyle", DbType.String, interunitStyle);
                    this.DbInstance.AddInParameter(cmd, "lableName", DbType.String, labelName);
                    // ID is bound in both cases; when the clause is absent, the parameter is
                    // simply not referenced by the query.
                    this.DbInstance.AddInParameter(cmd, "ID", DbType.Int32, labelid);
                    using (var reader = this.DbInstance.ExecuteReader(cmd))
                    {
                        // Returns true as soon as one row comes back; no row means the name is
                        // free in that style.
                        return reader.Read();
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
