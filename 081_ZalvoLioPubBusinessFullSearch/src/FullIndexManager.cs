/*
 * Removes full-text index rows for business objects, checking a system setting before handing each
 * delete to FullIndexManagerDAL. The single-id overload acts only when the full-index switch in
 * the system configuration is on. The list overload acts only once the first full index build has
 * reached BuildCompleted. Both rethrow CrmCustomException unchanged; any other exception is logged
 * and its message is wrapped in a ProgramException.
 */
#region Using Namespace

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

using ZalvoLio.Model;

#endregion

namespace ZalvoLio.PubBusiness.FullSearch
{
    /// <summary>
    /// 全文索引表（CRM_FullIndexTables）维护
    /// </summary>
    public class FullIndexManager : CrmBllBase
    {
        public FullIndexManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {

        }

        /// <summary>
        /// 删除一条记录
        /// </summary>
        /// <param name="cobjectId">建立索引的记录内码</param>
        public void Remove(CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                //打开开关之前不处理
                var config = ZalvoLio.PubBusiness.Configuration.SystemConfigManager.Create<SystemConfigInfo>(true);
                // With the switch off the call returns without deleting anything, so rows already
                // in the index table stay where they are.
                if (!config.FullIndexEnable)
                { return; }

                var dal = new FullIndexManagerDAL();
                dal.Delete(cobjectType, cobjectId);
            }
            catch (CrmCustomException) { throw; }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // The thrown exception carries only the message; the full exception text, stack
                // trace included, is kept only in the log line above.
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除一批记录
        /// </summary>
        /// <param name="cobjectType">对象类别</param>
        /// <param name="cobjectIds">对象的主键集合</param>
        public void Remove(CrmBizObjectType cobjectType, List<string> cobjectIds)
        {
            try
            {
                //已建立索引后才做更新操作
                var config = ZalvoLio.PubBusiness.Configuration.SystemConfigManager.Create<SystemConfigInfo>(false);
                // This overload tests the first-build state, not the enable switch. For the same
                // configuration the two overloads can therefore differ, one deleting and the other
                // doing nothing.
                if (config.FirstBuildFullIndexState == FirstBuildFullIndexState.BuildCompleted)
                {
                    var dal = new FullIndexManagerDAL();
                    dal.Delete(cobjectType, cobjectIds);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
    }

    
}//End Namespace
