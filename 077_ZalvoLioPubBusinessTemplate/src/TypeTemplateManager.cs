/*
 * Gives the business layer access to the Word document stored for a business object and the HTML
 * file name it was converted to. Each document method makes one call to TypeTemplateManagerDAL: a
 * CrmCustomException passes through unchanged, and anything else is logged and rethrown as
 * ProgramException with code -1. GetTypeTemplateDetails instead hands off to the data layer's own
 * manager without this handling.
 */
using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.Template
{
    /// <summary>
    /// 业务对象的Word文档（CRM_OfficeFileData）
    /// </summary>
    public class TypeTemplateManager : CrmBllBase
    {
        private TypeTemplateManagerDAL dal;

        public TypeTemplateManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            // Every manager gets its own DAL instance and keeps it for its lifetime.
            dal = new TypeTemplateManagerDAL();
        }

        /// <summary>
        /// 取得业务对象Word文档转换后的HTML文件名；没有文档时为空字符串
        /// </summary>
        /// <param name="coObject">业务对象类型</param>
        /// <param name="coObjectTypeId">业务对象编号</param>
        public string GetWordStreamInfo(CrmBizObjectType coObject, string coObjectTypeId)
        {
            try
            {
                // Returns an empty string, not null, when no row or no name is stored, because the
                // DAL converts with Convert.ToString.
                return dal.SelectHtmlFilePhyPath(coObject, coObjectTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 读取业务对象保存的Word文档（列 OfficeFileData）；读取器由调用方读取
        /// </summary>
        /// <param name="coObject">业务对象类型</param>
        /// <param name="coObjectTypeId">业务对象编号</param>
        public IDataReader GetWordStream(CrmBizObjectType coObject, string coObjectTypeId)
        {
            try
            {
                // The reader is returned open and belongs to the caller, who reads column 0 and
                // must dispose it.
                return dal.SelectOfficeFileData(coObject, coObjectTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 读取业务对象保存的Word文档（不分对象类型，列0为OfficeFileData）；读取器由调用方读取
        /// </summary>
        /// <param name="objId">业务对象编号</param>
        public IDataReader GetWordStream(string objId)
        {
            try
            {
                return dal.SelectOfficeFileData(objId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存业务对象已有的Word文档（不分对象类型）；对象还没有文档时返回false
        /// </summary>
        /// <param name="objId">业务对象编号</param>
        /// <param name="buff">Word文档</param>
        public bool SetWordStream(string objId, byte[] buff)
        {
            try
            {
                // True when at least one row was updated. The update matches only the object id,
                // so rows of different object types with that id are all changed. Nothing is
                // inserted when no row exists.
                return dal.UpdateOfficeFileData(objId, buff) > 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存业务对象的Word文档：对象还没有文档时新增，否则更新；fileName为转换后的HTML文件名（HtmlFilePhyPath）
        /// </summary>
        /// <param name="coObject">业务对象类型</param>
        /// <param name="objId">业务对象编号</param>
        /// <param name="buff">Word文档</param>
        /// <param name="fileName">HTML文件名</param>
        /// <param name="filePathAndName">页面上的HTML文件路径（表中无此列）</param>
        /// <param name="currTypeId">页面传来的当前编号（表中无此列）</param>
        public bool SetWordStream(CrmBizObjectType coObject, string objId, byte[] buff, string fileName, string filePathAndName, string currTypeId)
        {
            try
            {
                // An insert or an update each affect a row, so true means the save landed.
                return dal.SaveOfficeFileData(coObject, objId, buff, fileName) > 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 取得类型模板详情（模板表由ZalvoLio.BLL.TypeTemplateManager读取）；没有时为null
        /// </summary>
        /// <param name="templateTypeID">类型ID</param>
        /// <param name="typeTemplate">类型模板</param>
        public TypeTemplateInfo GetTypeTemplateDetails(string templateTypeID, TypeTemplate typeTemplate)
        {
            // Builds a new data-layer manager on every call, and its exceptions reach the caller
            // unwrapped.
            return new ZalvoLio.BLL.TypeTemplateManager().GetTypeTemplateDetails(templateTypeID, typeTemplate);
        }
    }
}
