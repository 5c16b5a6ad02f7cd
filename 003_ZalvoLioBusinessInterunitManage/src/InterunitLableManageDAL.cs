/*
 * Reads and writes the labels kept in dbo.CRM_Lable, grouped by an InterunitStyle value, and the
 * links in dbo.CRM_ObjectLable that attach labels to interunit records. Each public method builds
 * one parameterized SQL text or stored procedure command through DbInstance, runs it, and returns
 * a DataTable, a DataRow, a bool, or writes back into label.ID. All methods share one error
 * pattern: CrmCustomException passes through untouched, while database and other exceptions are
 * logged with a localized prefix and rethrown as ProgramException with code -1. InsertLabel and
 * UpdateLabel do not check names themselves, so Exists is the place to test for a duplicate name
 * within a style before calling them.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// DbInstance and Logger come from CrmDalBase; this class keeps no fields of its own, so calls
    /// do not depend on each other's order.
    /// </summary>
    public class InterunitLableManageDAL : CrmDalBase
    {
        /// <summary>
        /// Adds the label at the end of its style's ordering and stores the new row id in label.ID.
        /// Owner comes from usertypeid, and Personal is always written as false.
        /// </summary>
        public void InsertLabel(string usertypeid, InterunitLabelInfo label)
        {
            try
            {
                // SortOrder is one more than the current maximum within the same InterunitStyle,
                // e.g. 4 becomes 5. For a style with no labels, MAX yields NULL, NULL+1 stays
                // NULL, and ISNULL turns it into 1. The new identity is copied into the output
                // parameter IDENTITY so the C# side can read it.
                string sql = @"
                                DECLARE @SortOrder INT;
                                SELECT @SortOrder=MAX(SortOrder)+1 FROM dbo.CRM_Lable WHERE InterunitStyle=@InterunitStyle;
                                INSERT INTO dbo.CRM_Lable
                                        ( lableName ,
                                          Owner ,
                                          Personal ,
                                          SortOrder ,
                                          InterunitStyle,
                                          Color
                                        )
                                VALUES  ( @lableName , -- lableName - varchar(50)
                                          @Owner , -- Owner - varchar(30)
                                          @Personal , -- Personal - bit
                                          ISNULL(@SortOrder,1) , -- SortOrder - int
                                          @InterunitStyle,  -- InterunitStyle - varchar(30)
                                          @Color
                                        )
                                SET @IDENTITY=@@IDENTITY;
";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "lableName", DbType.String, label.LabelName);
                    this.DbInstance.AddInParameter(cmd, "Owner", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(cmd, "Personal", DbType.Boolean, false);
                    this.DbInstance.AddInParameter(cmd, "InterunitStyle", DbType.String, label.InterunitStyle);
                    this.DbInstance.AddInParameter(cmd, "Color", DbType.String, label.Color);                   
                    // The output parameter is declared as a 4-byte Int32 and only holds a value
                    // once ExecuteNonQuery has run.
                    this.DbInstance.AddOutParameter(cmd, "IDENTITY", DbType.Int32, 4);
                    this.DbInstance.ExecuteNonQuery(cmd);
                    label.ID = Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "IDENTITY"));
                }
            }
            catch (CrmCustomException)
            {
                // Rethrown with a bare throw so the stack is kept; this handler must stay before
                // catch (Exception), which would otherwise log and wrap it.
                throw;
            }
            catch (DbException e)
            {
                // The full exception text goes only to the log; the caller gets a ProgramException
                // built from e.Message, with null and -1 as its other arguments.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                // Anything that is neither a CrmCustomException nor a DbException, such as a
                // conversion failure, is logged under UNKNOWN_ERROR and wrapped the same way.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// Changes only the name and color of the row with that id; style, owner and SortOrder stay
        /// as they were. An id that matches no row updates nothing and raises no error.
        /// </summary>
        public void UpdateLabel(int labelid, string labelName, string color)
        {
            try
            {
                string sql = @"UPDATE dbo.CRM_Lable
                                SET lableName=@labelName,
                                    Color=@Color
                                WHERE id=@labelid";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "labelName", DbType.String, labelName);
                    this.DbInstance.AddInParameter(cmd, "Color", DbType.String, color); 
                    this.DbInstance.AddInParameter(cmd, "labelid", DbType.Int32, labelid);

                    this.DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// Both statements go to the server in one command: first the label row, then every
        /// CRM_ObjectLable link with that LableID, whatever its object type.
        /// </summary>
        public void DeleteLabel(int labelid)
        {
            try
            {
                string sql = @"DELETE dbo.CRM_Lable WHERE id=@labelid;
                               DELETE dbo.CRM_ObjectLable WHERE LableID=@labelid;";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "labelid", DbType.Int32, labelid);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        public void UpdateSortOrderSetting(string settingXML)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_updateLabelSortOrderSetting"))
                {
                    this.DbInstance.AddInParameter(cmd, "@Setting", DbType.String, settingXML);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// Returns the first row of the result with every column of the label, or null when no
        /// label has that id.
        /// </summary>
        public DataRow SelectLabel(int labelid)
        { 
            try
            {
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand("SELECT * FROM dbo.CRM_Lable WHERE id=@labelid;"))
                {
                    this.DbInstance.AddInParameter(cmd, "labelid", DbType.Int32, labelid);
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// When includeParent is false, only labels whose InterunitStyle matches exactly are
        /// returned, ordered by SortOrder. When it is true, the work goes to spCRM_getLabForStyle
        /// and only its first result set is returned.
        /// </summary>
        public DataTable SelectLabels(string interunitStyle, bool includeParent = false)
        { 
            try
            {
                if (!includeParent)
                {
                    string sql = "SELECT * FROM dbo.CRM_Lable WHERE InterunitStyle=@InterunitStyle ORDER BY SortOrder ASC";
                    using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                    {
                        this.DbInstance.AddInParameter(cmd, "InterunitStyle", DbType.String, interunitStyle);
                        DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                        return dt;
                    }
                }
                else
                {
                    // Here the parameter name carries the @ prefix, unlike the SQL-text branch
                    // above.
                    using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_getLabForStyle"))
                    {
                        this.DbInstance.AddInParameter(cmd, "@InterunitStyle", DbType.String, interunitStyle);
                        DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];

                        return dt;
                    }
                }
            }
            catch (CrmCustomException)
{
    throw;
}
catch (DbException e)
{
    this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
    throw new ProgramException(e.Message, null, -1);
}
catch (Exception e)
{
    this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
    throw new ProgramException(e.Message, null, -1);
}
        }
        /// <summary>
        /// Returns id, lableName and Color for every label of every style. SortOrder restarts at 1
        /// in each style, so labels from different styles with equal SortOrder sit next to each
        /// other in no fixed order between them.
        /// </summary>
        public DataTable SelectLabels()
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(@"select id,lableName,Color from crm_lable order by sortOrder"))
                {
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// Toggles one label on one interunit record. If the link already exists it is deleted,
        /// otherwise it is inserted with usertypeid as creator. Calling it twice with the same
        /// arguments returns the link to its starting state.
        /// </summary>
        public void SetLabel(string usertypeid, string interunittypeid,int labelid)
        { 
            try
            {
                // The object column is fixed to 'Interunit' in both the existence test and the
                // insert, so links for other object types with the same ids are never touched.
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
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@InterunitId", DbType.String, interunittypeid);
                    this.DbInstance.AddInParameter(cmd, "@LableID", DbType.Int32, labelid);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, usertypeid);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
           
        }
        /// <summary>
        /// Returns the full label rows linked to the given interunit id through CRM_ObjectLable,
        /// ordered by the labels' SortOrder. An id with no links gives an empty table, not null.
        /// </summary>
        public DataTable SelectInterunitLabels(string typeId)
        {
            try
            {
                string sql = @"SELECT  b.*
                            FROM    CRM_ObjectLable AS a
                                    INNER JOIN dbo.CRM_Lable AS b ON a.LableID = b.id
                            WHERE   a.object = 'Interunit'
                                    AND a.objectTypeID = @InterunitTypeId
                            ORDER BY b.SortOrder ASC";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@InterunitTypeId", DbType.String, typeId);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        public bool Exists(string interunitStyle, string labelName,int labelid=0)
        { 
            try
            {
                string sql = string.Format(@"
                    SELECT 1 FROM dbo.CRM_Lable WHERE InterunitStyle=@InterunitStyle AND lableName=@lableName {0}", labelid == 0 ? "" : " AND ID!=@ID");
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                { this.DbInstance.AddInParameter(cmd, "InterunitStyle", DbType.String, interunitStyle); 
                    this.DbInstance.AddInParameter(cmd, "lableName", DbType.String, labelName);
                    // The ID parameter is added in both cases, even when the SQL text does not
                    // mention @ID.
                    this.DbInstance.AddInParameter(cmd, "ID",DbType.Int32,labelid);
                    using (IDataReader reader = this.DbInstance.ExecuteReader(cmd))
                    {
                        // Read returns true as soon as one matching row exists; the reader is
                        // disposed on leaving the using block.
                        return reader.Read();
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
    }
}
