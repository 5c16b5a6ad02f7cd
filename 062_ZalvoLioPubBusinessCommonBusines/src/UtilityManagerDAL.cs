/*
 * Collects separate lookups against the CRM database. It generates a business serial number
 * through a stored procedure, finds the maximum length of the SerialNumber column of a business
 * table, and reads the DBVersion and PackVersion system parameters. It also maps contact ids to
 * unit ids and reads one column of an employee row. Each method builds and disposes its own
 * command and needs no other call first. Database errors are logged as DATA_ACCESS_ERROR and other
 * errors as UNKNOWN_ERROR, and both are rethrown as ProgramException; CrmCustomException is
 * rethrown unchanged.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 获取系统参数
    /// CRM.UtilityManager
    /// </summary>
    public class UtilityManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 获取业务类型编号
        /// </summary>
        /// <param name="obType">对象类型</param>
        /// <param name="ownerTypeID">顾问编号</param>
        /// <returns>编号</returns>
        public string GetSerialNumberTypeID(CrmBizObjectType obType, string ownerTypeID)
        {
            try
            {
                // The owner id passes through ReplaceSqlInjectChar before binding, so the
                // procedure receives that method's output rather than the caller's raw string.
                ownerTypeID = ownerTypeID.ReplaceSqlInjectChar();
                 
                // The number comes from the stored procedure spCRM_GetSerialNumber, which is given
                // the object type and owner id.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_GetSerialNumber"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvObject", DbType.String, obType);
                    DbInstance.AddInParameter(dbCommand, "@chvOwnerTypeID", DbType.String, ownerTypeID);
                    // An output parameter of size 30 that the procedure fills with the new number.
                    DbInstance.AddOutParameter(dbCommand, "@chvSerialNumber", DbType.String, 30);

                    DbInstance.ExecuteNonQuery(dbCommand);
                    // Read only after ExecuteNonQuery has run the procedure; ToString turns the
                    // output value into the returned number.
                    return DbInstance.GetParameterValue(dbCommand, "@chvSerialNumber").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取业务编号设置后字段的最大长度
        /// </summary>
        /// <param name="obType"></param>
        /// <returns></returns>
        public int SelectSerialNumberMaxLength(CrmBizObjectType obType)
        {
            try
            {
                string tableName = "";
                string colName = "SerialNumber";
                // Each supported object type maps to one table whose SerialNumber column is
                // measured; PublicForm maps to dbo.wf_instance.
                if (obType == CrmBizObjectType.ContractManage)
                    tableName = "dbo.CRM_ContractManage";
                else if (obType == CrmBizObjectType.InterUnit)
                    tableName = "dbo.CRM_Interunit";
                else if (obType == CrmBizObjectType.Activity)
                    tableName = "dbo.CRM_Activity";
                else if (obType == CrmBizObjectType.Fee)
                    tableName = "dbo.CRM_Fee";
                else if(obType==CrmBizObjectType.ProvidePrice)
                    tableName = "dbo.CRM_ProvidePrice"; 
                else if (obType == CrmBizObjectType.ServiceManage)
                    tableName = "dbo.CRM_ServiceManage";
                else if (obType == CrmBizObjectType.PublicForm)
                {
                    tableName = "dbo.wf_instance";
                }
                // Any other object type has no table and returns 0 without a query.
                if (string.IsNullOrWhiteSpace(tableName))
                    return 0;
                // syscolumns.length counts bytes, so an nvarchar column, at two bytes per
                // character, is halved: nvarchar(50) stores 100 and returns 50, while varchar(50)
                // returns 50 as is. If the table or column is not found, the variables stay NULL
                // and NULL is selected. The names formatted in come only from the fixed table
                // chain above.
                string sql = string.Format(@"
                    DECLARE @Length TINYINT,
		                    @Type sysname;

                    SELECT @Length=a.[length],@Type=b.[name] FROM syscolumns AS a
                    INNER JOIN systypes AS b ON a.xtype=b.xtype AND a.type=b.type AND a.usertype=b.usertype AND a.id=OBJECT_ID('{0}') AND a.[name]='{1}'
                    
                    IF @Type='nvarchar'
                        select @Length/2;
                    else
                        select @Length;
                ", tableName, colName);
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    object res = DbInstance.ExecuteScalar(dbCommand);
                    // A NULL result from a missing table or column becomes 0, the same as an
                    // unsupported type.
                    return res== DBNull.Value?0:Convert.ToInt32(res);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取当前crm版本
        /// </summary>
        /// <returns></returns>
        public string GetCRMVer()
        {
            try
            {
                string sql = "select [Value] from CRM_SystemParameter where Parameter='DBVersion'";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    object ret = this.DbInstance.ExecuteScalar(dbCommand);
                    // ExecuteScalar gives null only when no DBVersion row exists, which raises the
                    // business error; a row whose Value is NULL is not caught by this check and
                    // goes on to ToString.
                    if (ret == null)
                    {
                        throw new BusinessException(UILang.Base.CRMVER_NULL);
                    }
                    return ret.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 查询当前的crm补丁版本号
        /// </summary>
        /// <returns>补丁版本号</returns>
        public string GetCRMVerPack()
        {
            try
            {
                string sql = "select [Value] from CRM_SystemParameter where Parameter='PackVersion'";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    object ret = this.DbInstance.ExecuteScalar(dbCommand);
                    // Same rule as GetCRMVer, using the PackVersion row and its own error text.
                    if (ret == null)
                    {
                        throw new BusinessException(UILang.Base.CRMVERPACK_NULL);
                    }
                    return ret.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据联系人编号查询单位编号
        /// </summary>
        /// <param name="lst">联系人编号集合</param>
        /// <returns>单位编号</returns>
        public DataTable selectInterunitByLinkman(List<string> lst)
        {
            try
            {
                DataTable taTemp = new DataTable();
                List<string> listTemp = new List<string>();
                // A null or empty list skips the query and returns a new DataTable with no columns
                // or rows.
                if (lst != null && lst.Count > 0)
                {
                    for (int i = 0; i < lst.Count; i++)
                    {
                        // Builds one placeholder per id; for example, three ids give
                        // in(@typeID0,@typeID1,@typeID2).
                        listTemp.Add(string.Format("@typeID{0}", i));
                    }
                    // distinct returns each unit once, even when several of the given contacts
                    // belong to it.
                    string sql = string.Format("select distinct interunitTypeId from crm_Linkman where typeId in({0})", string.Join(",", listTemp));
                    using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                    {
                        // Bound in the same order as the placeholders, so the id at position i
                        // lands on typeID{i}.
                        for (int i = 0; i < lst.Count; i++)
                        {
                            DbInstance.AddInParameter(dbCommand, string.Format("typeID{0}", i), DbType.String, lst[i]);
                        }
                        taTemp = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    }
                }
                return taTemp;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// Reads the value of one named column from the employee row whose TypeID equals employee.
        /// </summary>
        public object SelectEmployeeAttr(string employee, string attrField)
        {
            try
            {
                // The column name is wrapped in brackets with each ] doubled, which is how T-SQL
                // quotes an identifier; a]b becomes [a]]b], and a null attrField becomes [].
                string sql=string.Format("SELECT [{0}] FROM CRM_Employee where TypeID=@TypeID",(attrField ?? "").Replace("]", "]]"));
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The id arrives as a string but is bound as Int32, so it has to be
                    // convertible to an integer.
                    DbInstance.AddInParameter(dbCommand, "TypeID", DbType.Int32, employee);
                    object ret = this.DbInstance.ExecuteScalar(dbCommand);
                    // Returned as is: null when no employee has this TypeID, DBNull when that
                    // employee's column is NULL.
                    return ret;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
