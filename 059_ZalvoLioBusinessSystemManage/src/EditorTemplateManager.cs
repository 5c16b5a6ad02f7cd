/*
 * Business-layer access to editor content templates. Each public method creates a new
 * EditorTemplateManagerDAL, stores it in the shared dal field and maps the DataTable it returns to
 * ContentTemplateInfo or ContentTemplateDetail objects. Writes also record an entry through
 * LogInfoManager, and deletion removes the matching permission records through
 * PurviewCommonManager. Every method rethrows CrmCustomException unchanged. Any other exception is
 * logged and replaced by a ProgramException with the original message and code -1; only the two
 * list methods log database exceptions with the data-access message, and the others log them as
 * unknown errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.RightManage;
using System.Data;
using ZalvoLio.PubBusiness.LogManage;


namespace ZalvoLio.Business.SystemManage
{
    public class EditorTemplateManager : CrmBllBase
    {
        /// <summary>
        /// Reassigned at the start of every method rather than in the constructor, so a call never
        /// reuses the DAL created by an earlier call.
        /// </summary>
        EditorTemplateManagerDAL dal;

        public EditorTemplateManager(LoginUserInfo user) : base(user) { }

        /// <summary>
        /// 获取编辑器模版
        /// </summary>
        /// <param name="TemplateType">电子邮件正文=1、表单模版=2、回访语=3、短信模版=4、活动邀请模版=5</param>
        /// <param name="keyWords">检索字符串</param>
        /// <param name="pageIndex">页码</param>
        public ListAndTotalCount<ContentTemplateInfo> GetListByType(int TemplateType, string keyWords,int pageIndex)
        {
            try
            {
                dal = new EditorTemplateManagerDAL();
                // Rows are mapped one by one, so each row must carry the columns
                // ContentTemplateInfo reads; the list keeps the order in which the DAL returned
                // them.
                DataTable dataTable = dal.GetListByType(TemplateType, keyWords,pageIndex);
                List<ContentTemplateInfo> templates = new List<ContentTemplateInfo>();
                foreach (DataRow row in dataTable.Rows)
                {
                    templates.Add(new ContentTemplateInfo(row));
                }
                // The total comes only from the RecordCount column of the first row and is 0 when
                // no rows come back; templates.Count gives only the number of rows returned.
                return new ListAndTotalCount<ContentTemplateInfo> {
                    TotalCount =  dataTable.Rows.Count>0 && dataTable.Rows[0]["RecordCount"]!=null ?(int)dataTable.Rows[0]["RecordCount"]:0,
                    List=templates
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbExp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExp));
                throw new ZalvoLio.Common.Exception.ProgramException(dbExp.Message, null, -1);

            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 添加邮件、短信、活动邀请弹屏编辑器模版中获取表单模版
        /// </summary>
        public List<ContentTemplateInfo> GetTemplateListForHtmlEditor(ContentTemplateType TemplateType,string curUserTypeId)
        {
            try
            {
                dal = new EditorTemplateManagerDAL();
                // Filters by template type and by the caller-supplied user type id, and returns
                // every matching row with no paging and no total.
                DataTable dataTable = dal.SelectTemplateListForHtmlEditor(TemplateType, curUserTypeId);
                List<ContentTemplateInfo> templates = new List<ContentTemplateInfo>();
                foreach (DataRow row in dataTable.Rows)
                {
                    templates.Add(new ContentTemplateInfo(row));
                }

                return templates;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbExp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExp));
                throw new ZalvoLio.Common.Exception.ProgramException(dbExp.Message, null, -1);

            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }


        /// <summary>
        /// 根据ID查询编辑器模版
        /// </summary>
        public ContentTemplateDetail GetById(int id)
        {
            try
            {
                dal = new EditorTemplateManagerDAL();
                DataTable dataTable = dal.GetById(id);
                // When no row exists for the id, Rows[0] throws, and the caller receives a
                // ProgramException rather than a null result.
                return new ContentTemplateDetail(dataTable.Rows[0]);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除编辑器模版
        /// </summary>
        public void RemoveById(List<int> ids)
        {
            try
            {
                if(!ids.Equals(null)){
                    dal=new EditorTemplateManagerDAL();
                    // Each id is removed by its own DAL call; an exception on one skips the
                    // remaining ids, the permission removal and the log entry.
                    foreach(int id in ids)
                    {
                        dal.RemoveById(id);
                    }
                }
                //删除权限
                PurviewCommonManager pcm = new PurviewCommonManager(this.CurrentUserInfo);
                // Permission records are keyed by the id as a string, so [5, 12] becomes "5" and
                // "12" under CrmConstantObj.
                List<string> sIds = ids.Select(p=>p.ToString()).ToList();
                pcm.RemoveBatch(CrmBizObjectType.CrmConstantObj, sIds);
                //日志管理
                LogInfoManager.Singleton.AddLog(CurrentUserInfo,LogAction.删除编辑器模版,CrmBizObjectType.后台个性化设置,"编辑器模版删除");

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存编辑器模版（新增，修改）
        /// </summary>
        public void Save(ContentTemplateDetail model)
        {
            try
            {
                dal = new EditorTemplateManagerDAL();
                // The save goes ahead only when no other template with this name exists; an update
                // may keep its own name. Otherwise the
                // method returns without saving, logging or throwing, so the caller cannot tell
                // that nothing was saved.
                DataTable current = model.ID > 0 ? dal.GetById(model.ID.Value) : null;
                bool keepsOwnName = current != null && current.Rows.Count > 0 && new ContentTemplateDetail(current.Rows[0]).Name == model.Name;
                if (!dal.IsExists(model.Name) || keepsOwnName)
                {
                    // A null ID compares false with 0, so a model without an ID is added, the same
                    // as one with ID 0 or below.
                    if (model.ID>0)  //修改
                    {
                        // Updates stamp EditorTypeID and adds stamp CreatorTypeID with the current
                        // user's TypeID, replacing any value the caller set on the model.
                        model.EditorTypeID = CurrentUserInfo.TypeID;
                        dal.Update(model);
                        //日志管理
                        LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.编辑编辑器模版, CrmBizObjectType.后台个性化设置, "编辑器模版修改");
                    }
                    else              //添加
                    {
                        model.CreatorTypeID = CurrentUserInfo.TypeID;
                        dal.Add(model);
                        //日志管理
                        LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.添加编辑器模版, CrmBizObjectType.后台个性化设置, "编辑器模版添加");
                        
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ZalvoLio.Common.Exception.ProgramException(exp.Message, null, -1);
            }
        }
    }
}
