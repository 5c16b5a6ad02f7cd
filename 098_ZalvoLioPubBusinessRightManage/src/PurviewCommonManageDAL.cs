/*
 * Stores and reads grant settings that link business objects to grantees such as departments,
 * groups, employees and module ranges. InsertBatch and DeleteBatch each build an XML string that
 * names the target business object IDs. They pass that string, with the object type in its
 * database form, to a stored procedure in a single call. SelectListByBizobject instead runs inline
 * SQL with one parameter per comma-separated ID and returns the raw result table. All three
 * methods handle errors the same way: custom exceptions pass through, and any other error is
 * logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;


namespace ZalvoLio.PubBusiness.RightManage
{
    /// <summary>
    /// 权限设置数据库操作
    /// </summary>
    public class PurviewCommonManageDAL : CrmDalBase
    {
        /// <summary>
        /// 批量设置权限
        /// </summary>
        /// <param name="mainObj">授权的业务对象类型</param>
        /// <param name="bizObjIDs">授权的业务对象ID列表</param>
        /// <param name="departmentLst">被授权的部门列表</param>
        /// <param name="groupLst">被授权的群组列表</param>
        /// <param name="employeeLst">被授权的员工列表</param>
        /// <param name="useModuleLst">被授权的模块列表</param>
        public void InsertBatch( CrmBizObjectType mainObj, List<string> bizObjIDs, List<string> departmentLst, List<string> groupLst, List<string> employeeLst,List<string> useModuleLst )
        {
            // Any failure inside ends in one of the catches below, including a
            // NullReferenceException from a null bizObjIDs, departmentLst, groupLst or
            // employeeLst, and that one becomes a ProgramException.
            try
            {
                StringBuilder sb = new StringBuilder(512);
                sb.Append( "<Root>" );

                //业务对象
                sb.Append( "<BizObject>" );
                // The BizObject section lists each target ID once, whatever the grantees are. If
                // all grantee lists are empty, the XML still names the objects and carries an
                // empty PurviewInfo.
                foreach ( string bizObjID in bizObjIDs )
                {
                    sb.AppendFormat( "<ID Value=\"{0}\"/>", bizObjID );
                }
                sb.Append( "</BizObject>" );
                //权限信息
                sb.Append( "<PurviewInfo>" );
                // PurviewInfo is the cross product of objects and grantees. For bizObjIDs [A,B],
                // departmentLst [D1] and employeeLst [E1,E2], it holds 2 × 3 = 6 Setting elements,
                // each tagged with its object ID and the integer PurviewType.
                foreach ( string bizObjID in bizObjIDs )
                {
                    //被授权部门列表
                    foreach ( var item in departmentLst )
                    {
                        sb.AppendFormat( "<Setting BizObjectID=\"{0}\" PurviewType=\"{1}\" PurviewObjID=\"{2}\"/>",
                            bizObjID, (int)PurviewType.Department, item );
                    }
                    //被授权群组列表
                    foreach ( var item in groupLst )
                    {
                        sb.AppendFormat( "<Setting BizObjectID=\"{0}\" PurviewType=\"{1}\" PurviewObjID=\"{2}\"/>",
                            bizObjID, (int)PurviewType.UserGroup, item );
                    }
                    //被授权员工列表
                    foreach ( var item in employeeLst )
                    {
                        sb.AppendFormat( "<Setting BizObjectID=\"{0}\" PurviewType=\"{1}\" PurviewObjID=\"{2}\"/>",
                            bizObjID, (int)PurviewType.Employee, item );
                    }
                    // Only the module list may be null, and it is skipped when it is. The other
                    // three lists are enumerated without a check.
                    if (useModuleLst != null)
                    {
                        foreach (var item in useModuleLst)
                        {
                            sb.AppendFormat("<Setting BizObjectID=\"{0}\" PurviewType=\"{1}\" PurviewObjID=\"{2}\"/>",
                                bizObjID, (int)PurviewType.ModuleRange, item);
                        }
                    }
                }
                sb.Append( "</PurviewInfo>" );
                sb.Append( "</Root>" );

                using ( DbCommand dbCommand = DbInstance.GetStoredProcCommand( "spCRM_PurviewCommonUpdate" ) )
                {
                    // The enum is sent in its database string form from CrmBizObjectTypeDBMap, the
                    // same mapping SelectListByBizobject uses for BizType, so rows written here
                    // are matched by type when read back.
                    DbInstance.AddInParameter( dbCommand, "@BizObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObj)  );
                    DbInstance.AddInParameter( dbCommand, "@SettingXML", DbType.String, sb.ToString() );
                    DbInstance.ExecuteNonQuery( dbCommand );
                }
            }
            catch ( CrmCustomException )
            {
                // Custom exceptions are rethrown unchanged. Database and other errors are logged
                // here and wrapped in a ProgramException that keeps only the original message, not
                // the inner exception.
                throw;
            }
            catch ( DbException ex )
            {
                // Database errors are logged with the data-access text, and other errors with the
                // unknown-error text below, so the two can be told apart in the log.
                Logger.Write( string.Format( "{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message );
            }
        }
        /// <summary>
        /// 加载权限设置结果
        /// </summary>
        public DataTable SelectListByBizobject( CrmBizObjectType mainObj, string mainObjIDs )
        {
            try
            {
                // Split gives one parameter per comma-separated piece, without trimming: "5,9"
                // yields @mainObjID0 and @mainObjID1, and the filter becomes BizObjectID in
                // (@mainObjID0,@mainObjID1). An empty string still yields one empty ID. A null
                // string throws and is wrapped as ProgramException.
                string[] arrIDs = mainObjIDs.Split( ',' );
                List<string> idLst = new List<string>();                    
                for ( int i=0; i<arrIDs.Length; i++ )
                {
                    idLst.Add( string.Format("@mainObjID{0}",i));
                }
                // PurviewObjName depends on the PurviewType code: 0 returns the ID itself, 1 the
                // department name, 2 the CRM_LimitTemplet name matched by ID cast to text, and 3
                // the employee name. A missing join row or any other code gives an empty string.
                // Distinct merges a grantee shared by several requested objects into one row, and
                // rows are sorted by type, then ID.
                string strSQL = @"select distinct a.PurviewType,a.PurviewObjID,
                                                            PurviewObjName=case a.PurviewType 
                                                            when 0 then a.PurviewObjID  
                                                            when 1 then isnull(b.Name,'') 
                                                            when 2 then isnull(c.Name,'') 
                                                            when 3 then isnull(d.Name,'') 
                                                            else '' end
                                from CRM_PurviewCommon a 
                                left join CRM_Department b on a.PurviewObjID=b.TypeID
                                left join CRM_LimitTemplet c on a.PurviewObjID=CAST(c.ID AS VARCHAR)
                                left join CRM_Employee d on a.PurviewObjID=d.TypeID
                                where a.BizType=@BizType and a.BizObjectID in (" + string.Join( ",", idLst ) + ") order by a.PurviewType,a.PurviewObjID";
                using ( DbCommand dbCommand = DbInstance.GetSqlStringCommand( strSQL ) )
                {
                    DbInstance.AddInParameter( dbCommand, "@BizType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObj) );
                    // Values are bound by the same index i as the placeholders built above, so
                    // each placeholder gets the piece at its own position in arrIDs.
                    for ( int i=0; i<arrIDs.Length; i++ )
                    {
                        DbInstance.AddInParameter( dbCommand, string.Format("mainObjID{0}",i), DbType.String, arrIDs[i] );
                    }
                    // Only the first table of the result is returned. A filter that matches
                    // nothing gives an empty table.
                    return DbInstance.ExecuteDataSet( dbCommand ).Tables[0];
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message );
            }
        }
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="bizObjIDs"></param>
        public void DeleteBatch( CrmBizObjectType mainObj, List<string> bizObjIDs )
        {
            try
            {
                StringBuilder sb = new StringBuilder(512);
                sb.Append( "<Root>" );
                //业务对象
                sb.Append( "<BizObject>" );
                // DeleteBatch sends the same BizObject section as InsertBatch but no PurviewInfo,
                // so the delete procedure receives only the object IDs and the type.
                foreach ( string bizObjID in bizObjIDs )
                {
                    sb.AppendFormat( "<ID Value=\"{0}\"/>", bizObjID );
                }
                sb.Append( "</BizObject>" );
                sb.Append( "</Root>" );

                using ( DbCommand dbCommand = DbInstance.GetStoredProcCommand( "spCRM_PurviewCommonDelete" ) )
                {
                    DbInstance.AddInParameter( dbCommand, "@BizObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObj)  );
                    DbInstance.AddInParameter( dbCommand, "@SettingXML", DbType.String, sb.ToString() );
                    DbInstance.ExecuteNonQuery( dbCommand );
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex ) );
                throw new ProgramException( ex.Message );
            }
            catch ( Exception ex )
            {
                Logger.Write( string.Format( "{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message );
            }
        }
    }
}
