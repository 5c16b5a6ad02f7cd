/*
 * Removes full-text index entries for business objects, either one id or a list of ids, through
 * FullIndexManagerDAL. Each overload first reads SystemConfigInfo and silently skips the delete
 * when its gate is closed. Both overloads share the same error handling: custom exceptions pass
 * through, and anything else is logged and wrapped as ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    public class FullIndexManager : CrmBllBase
    {
        /// <summary>
        /// 移除全文检索引项项
        /// </summary>
        /// <param name="cobjectType"></param>
        /// <param name="cobjectId"></param>
        public void Remove(CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // The single-id removal is gated on FullIndexEnable, with the config created using
                // true.
                if (ConfigBuilder.Create<SystemConfigInfo>(true).FullIndexEnable)
                {
                    new FullIndexManagerDAL()
                        .Delete(cobjectType, cobjectId);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 批量移除全文检索引项项
        /// </summary>
        /// <param name="cobjectType"></param>
        /// <param name="cobjectIds"></param>
        public void Remove(CrmBizObjectType cobjectType, List<string> cobjectIds)
        {
            try
            {
                // The batch overload gates on a different setting: deletes run only after the
                // first index build has reached BuildCompleted, and the config is created using
                // false. Any other state leaves the index untouched and raises no error.
                SystemConfigInfo info = ConfigBuilder.Create<SystemConfigInfo>(false);
                if (info.FirstBuildFullIndexState == FirstBuildFullIndexState.BuildCompleted)
                {
                    new FullIndexManagerDAL()
                        .Delete(cobjectType, cobjectIds);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }
    }
}
