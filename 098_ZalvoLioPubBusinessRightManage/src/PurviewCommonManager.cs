/*
 * Business layer for grant settings. Each method forwards to a PurviewCommonManageDAL created in
 * the constructor and adds logging or row mapping on top. SaveBatch writes settings and, for two
 * object types, records an audit entry under the current user. GetListByBizobject turns the
 * returned rows into PurviewCommonInfo objects, and RemoveBatch deletes settings without an audit
 * entry. Errors follow the data layer's pattern: custom exceptions pass through, and anything else
 * is logged and wrapped as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.LogManage;

namespace ZalvoLio.PubBusiness.RightManage {
    public class PurviewCommonManager : CrmBllBase {
        /// <summary>
        /// A single data-access instance, created in the constructor and reused by every call on
        /// this manager.
        /// </summary>
        PurviewCommonManageDAL DAL;

        public PurviewCommonManager( LoginUserInfo m_LoginUserInfo )
            : base( m_LoginUserInfo ) {
            DAL = new PurviewCommonManageDAL();
        }
        /// <summary>
        /// 批量设置权限：编辑器
        /// </summary>
        /// <param name="mainObj"></param>
        /// <param name="bizObjIDs"></param>
        /// <param name="departmentLst"></param>
        /// <param name="groupLst"></param>
        /// <param name="employeeLst"></param>
        /// <returns></returns>
        public bool SaveBatch( CrmBizObjectType mainObj, List<string> bizObjIDs, List<string> departmentLst, List<string> groupLst, List<string> employeeLst ,List<string> useModuleLst=null) {
            // useModuleLst defaults to null, and the data layer then writes no module-range
            // settings.
            try {
                DAL.InsertBatch( mainObj, bizObjIDs, departmentLst, groupLst, employeeLst,useModuleLst );
                // The audit entry is added only after InsertBatch succeeds, and only for Editor
                // (Save action) and Weblead (Setting action). Other object types are saved without
                // a log.
                if ( mainObj == CrmBizObjectType.Editor ) {
                    LogInfoManager.Singleton.AddLog( CurrentUserInfo, LogAction.Save, CrmBizObjectType.Log_Authority, "编辑器模版授权" ); 
                } else if ( mainObj == CrmBizObjectType.Weblead ) {
                    LogInfoManager.Singleton.AddLog( CurrentUserInfo, LogAction.Setting, CrmBizObjectType.Log_Authority, "表单使用设置" ); 
                }
                // Success is always reported as true; failures arrive as exceptions, never as
                // false.
                return true;
            } catch ( CrmCustomException ) {
                throw;
            } catch (System.Exception ex ) {
                Logger.Write( string.Format( "{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message );
            }
        }
        /// <summary>
        /// 根据业务对象类型查询权限设置：编辑器
        /// </summary>
        /// <param name="mainObj"></param>
        /// <param name="mainObjIDs"></param>
        /// <returns></returns>
        public List<PurviewCommonInfo> GetListByBizobject( CrmBizObjectType mainObj, string mainObjIDs ) {
            try {
                List<PurviewCommonInfo> pLst = new List<PurviewCommonInfo>();
                DataTable dt = DAL.SelectListByBizobject( mainObj, mainObjIDs );
                // Builds one PurviewCommonInfo per row, in the query's type-then-ID order. An
                // empty table gives an empty list.
                foreach ( DataRow dr in dt.Rows)
                {
                    pLst.Add( new PurviewCommonInfo( dr ) );
                }
                return pLst;
            } catch ( CrmCustomException ) {
                throw;
            } catch ( System.Exception ex ) {
                Logger.Write( string.Format( "{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message );
            }
        }
        /// <summary>
        /// 批量删除权限：编辑器
        /// </summary>
        /// <param name="mainObj"></param>
        /// <param name="bizObjIDs"></param>
        /// <returns></returns>
        public bool RemoveBatch( CrmBizObjectType mainObj, List<string> bizObjIDs ) {
            try {
                // Unlike SaveBatch, deletion writes no audit entry.
                DAL.DeleteBatch( mainObj, bizObjIDs );
                return true;
            } catch ( CrmCustomException ) {
                throw;
            } catch ( System.Exception ex ) {
                Logger.Write( string.Format( "{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex ) );
                throw new ProgramException( ex.Message );
            }
        }
    }
}
