/*
 * Manages relations between business objects and, for each main object type, the configured list
 * of associated objects, on top of `BasicObjectManagerDAL`. Every public method wraps its data
 * access the same way: a `CrmCustomException` is rethrown unchanged, and any other exception is
 * logged with the unknown-error text and rethrown as a `ProgramException` with code -1.
 * `GetCoObjectItems` keeps per-user arrays in `CurrentUserInfo.Config.AllCoobjects` and
 * `ShowCoobjects`, keyed by main object. `SaveCobject` and `SetCobjectSort` remove those entries,
 * for the current user or for every online user, so the next read goes back to the database.
 * `GetCobject` and `GetCoObjectItems` both drop types rejected by `DisabledInEssence` or
 * `DisabledInterunitCircle`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.OutSidePlugInterface;
using ZalvoLio.OutSidePlugInterfaceManager;
using ZalvoLio.PubBusiness.OnlineUser;

namespace ZalvoLio.PubBusiness.CoObject
{
    /// <summary>
    /// Each instance is bound to the login user given to the constructor, and the user-scoped
    /// queries below read that user's TypeID through `CurrentUserInfo`.
    /// </summary>
    public class AssociatedObjectManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and used by every method of the instance for all
        /// database work.
        /// </summary>
        private BasicObjectManagerDAL Dal;
        public AssociatedObjectManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            Dal = new BasicObjectManagerDAL();
        }

        /// <summary>
        /// 获取关系对象关系信息
        /// </summary>
        /// <returns></returns>
        public CoObjectRelationInfo GetCoObjectRelation(int coid)
        {
            try
            {
                // Whatever the DAL returns for coid is handed straight to the
                // `CoObjectRelationInfo` constructor, with no null or empty check at this level.
                return new CoObjectRelationInfo(Dal.SelectCoObjectRelation(coid));
            }
            catch (CrmCustomException)
            {
                // Rethrowing with a bare throw keeps the custom exception's type, message and
                // stack, so callers can tell domain errors apart from the generic -1 failures.
                throw;
            }
            catch (Exception ex)
            {
                // The full exception, including its stack trace, goes only to the log; the
                // `ProgramException` thrown next carries just the message and code -1.
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void UpdateCoObjectRelationDescription(CoObjectRelationInfo relation)
        {
            try
            {
                // The stored relation is reloaded so that only Description is taken from the
                // caller's object; every other field written back comes from the database copy.
                var _item = GetCoObjectRelation(relation.ID);
                _item.Description = relation.Description;
                Dal.UpdateCoObjectRelationDescriptoin(_item);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 批量删除关联关系
        /// </summary>
        /// <param name="id">列表中第1个关联关系的ID</param>
        /// <returns></returns>
        public void DeleteBatchCoObjectRelationById(int id, CoObjectDirection direction)
        {
            try
            {
                // The id is the first relation in the list, per the summary, and direction is
                // passed through for the DAL to decide which related rows go with it.
                Dal.DeleteBatchCoObjectRelationById(id, direction);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除关系对象
        /// </summary>
        /// <returns></returns>
        public void RemoveCoForm(int coid)
        {
            try
            {
                Dal.DeleteCoForm(coid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 批量保存关系对象
        /// </summary>
        /// <returns></returns>
        public void BatchSaveCoObject(CrmBizObjectType coObjectA, string coObjectATypeID,
            CrmBizObjectType coObjectB, List<string> coObjectBTypeIds)
        {
            try
            {
                // One A type id is paired with a list of B type ids, and the whole batch is scoped
                // by the current user's TypeID.
                Dal.BatchSaveCoObject(CurrentUserInfo.TypeID, coObjectA, coObjectATypeID, coObjectB, coObjectBTypeIds);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取创建菜单列表
        /// </summary>
        /// <returns></returns>
        public List<CrmBizObjectType> GetCoCreateMenus(CrmBizObjectType obj)
        {
            try
            {
                List<CrmBizObjectType> lst = new List<CrmBizObjectType>();
                ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager mvm =
                    PubBusiness.ProductModules.ModuleValidateManager.Instance;
                // Each row holds the object's database string in the "object" column, which
                // `FromDBString` maps back to the enum, and rows are added in query order.
                foreach (DataRow dr in Dal.SelectCoCreateMenus(CurrentUserInfo.TypeID, obj).Rows)
                {
                    var ct = CrmBizObjectTypeDBMap.FromDBString(dr["object"].ToString());
                    // Example: with rows for customer and ServicePorfolio, and the service
                    // portfolio module invalid for this TypeID, only customer is returned; every
                    // other type is added without a module check.
                    if (ct == CrmBizObjectType.ServicePorfolio &&
                        !mvm.IsValid(Frame.Const.SoftWareMoudle.SERVICEPORTFOLIO, CurrentUserInfo.TypeID))
                    {
                        continue;
                    }
                    lst.Add(ct);
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 添加删除操作
        /// </summary>
        public void SaveCobject(CrmBizObjectType mainobject, List<CobjectConfigInfo> colist, bool issys)
        {
            try
            {
                // A user-level save changes only the current user's configuration and clears only
                // that user's ShowCoobjects entry. AllCoobjects is kept, so `GetCoObjectItems`
                // later takes its second branch and rebuilds just the show list.
                if (!issys)
                {
                    Dal.UpdateUserConfigCobject(mainobject.ToString(),
                        colist, CurrentUserInfo.TypeID);
                    CrmBizObjectType[] outobj = null;
                    CurrentUserInfo.Config.ShowCoobjects.TryRemove(mainobject, out outobj);
                }
                else
                {
                    // A system-level save affects everyone, so both cached arrays for this main
                    // object are dropped for every online user, which forces a full rebuild on
                    // their next `GetCoObjectItems` call.
                    Dal.UpdateSysConfigCobject(mainobject.ToString(), colist);
                    foreach (var u in OnlineUserManager.Instance.GetAllOnlineUser())
                    {
                        CrmBizObjectType[] outobj = null;
                        u.Config.ShowCoobjects.TryRemove(mainobject, out outobj);
                        u.Config.AllCoobjects.TryRemove(mainobject, out outobj);
                    }
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="obj">主对象名称</param>
        public List<CobjectConfigInfo> GetCobject(CrmBizObjectType obj, bool sys, bool onlyshow = false)
        {
            try
            {
                List<CobjectConfigInfo> lst = new List<CobjectConfigInfo>();
                #region
                // The empty string asks for no excluded object, the same argument the cached path
                // of `GetCoObjectItems` passes.
                DataTable dt = Dal.SelectConfigCobject(obj.ToString(), CurrentUserInfo.TypeID, sys, onlyshow,"");
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lst.Add(new CobjectConfigInfo(dr));
                    }
                }
                #endregion
                // The Essence check removes the same types that `DisabledInEssence` rejects;
                // outside the Essence edition that method returns false for all types anyway.
                if (PubBusiness.ProductModules.ModuleValidateManager.Instance.IsEssenceCRM)
                {
                    lst.RemoveAll(item => DisabledInEssence(item.CobjectType));
                }
                // This filter runs in every edition and removes the two interunit types only when
                // their plugin service is absent.
                lst.RemoveAll(item => DisabledInterunitCircle(item.CobjectType));
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 目的是用缓存，减少sql
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="onlyshow"></param>
        /// <param name="exceptionObject">不予显示的特殊对象</param>
        /// <returns></returns>
        public CrmBizObjectType[] GetCoObjectItems(CrmBizObjectType obj, bool onlyshow = false ,string exceptionObject="")
        {
            try
            {
                // Empty by default, so the method never returns null.
                CrmBizObjectType[] result = new CrmBizObjectType[] { };
                // The per-user cache is used only when nothing is excluded. Results filtered by
                // exceptionObject differ from the full list, so they are rebuilt on every call and
                // never stored.
                if (string.IsNullOrWhiteSpace(exceptionObject))
                {
                    // On a cache miss both arrays are built from one query pass: every allowed
                    // type goes into alllist, and those flagged `ShowInDetailsTab` go into
                    // showlist as well.
                    if (!CurrentUserInfo.Config.AllCoobjects.ContainsKey(obj))
                    {
                        var ctype = typeof(CrmBizObjectType);
                        var showlist = new List<CrmBizObjectType>();
                        var alllist = new List<CrmBizObjectType>();
                        foreach (DataRow dr in Dal.SelectConfigCobject(obj.ToString(), CurrentUserInfo.TypeID, false, false,"").Rows)
                        {
                            var singobj = (CrmBizObjectType)Enum.Parse(ctype, dr["CobjectType"].ToString());
                            if (!DisabledInEssence(singobj) && !DisabledInterunitCircle(singobj))
                            {
                                alllist.Add(singobj);
                                // A DBNull flag counts as not shown, so the show list is always a
                                // subset of the all list in the same row order.
                                if (dr["ShowInDetailsTab"] != DBNull.Value && Convert.ToBoolean(dr["ShowInDetailsTab"])) showlist.Add(singobj);
                            }
                        }
                        // `TryAdd` leaves an existing entry in place if one was added under the
                        // same key since the `ContainsKey` check, so the result read below still
                        // comes from the cache.
                        CurrentUserInfo.Config.AllCoobjects.TryAdd(obj, alllist.ToArray());
                        CurrentUserInfo.Config.ShowCoobjects.TryAdd(obj, showlist.ToArray());
                    }
                    else if (!CurrentUserInfo.Config.ShowCoobjects.ContainsKey(obj))
                    {
                        var ctype = typeof(CrmBizObjectType);
                        var showlist = new List<CrmBizObjectType>();
                        foreach (DataRow dr in Dal.SelectConfigCobject(obj.ToString(), CurrentUserInfo.TypeID,false,false,"").Rows)
                        {
                            var singobj = (CrmBizObjectType)Enum.Parse(ctype, dr["CobjectType"].ToString());
                            if (!DisabledInEssence(singobj)
                                && !DisabledInterunitCircle(singobj)
                                && dr["ShowInDetailsTab"] != DBNull.Value
                                && Convert.ToBoolean(dr["ShowInDetailsTab"]))
                            {
                                showlist.Add(singobj);
                            }
                        }
                        CurrentUserInfo.Config.ShowCoobjects.TryAdd(obj, showlist.ToArray());
                    }
                    // Both keys are present by this point, so the indexer does not miss. Example:
                    // with onlyshow true and a show list of [A], the result is [A] even if the all
                    // list is [A, B].
                    result = onlyshow
                        ? CurrentUserInfo.Config.ShowCoobjects[obj]
                        : CurrentUserInfo.Config.AllCoobjects[obj];
                }
                else
                {
                    // Queried on every call with the excluded object passed to the DAL, and the
                    // filter steps below match the cached path.
                    var dt = Dal.SelectConfigCobject(obj.ToString(), CurrentUserInfo.TypeID, false, false, exceptionObject);
                    var dtCount = dt.Rows.Count;
                    {{
                        var ctype = typeof(CrmBizObjectType);
                        var alllist = new List<CrmBizObjectType>();
                        var showlist = new List<CrmBizObjectType>();
                        for (var i = 0; i < dtCount; i++)
                        {
                            // A `CobjectType` value that is not an enum name makes `Enum.Parse`
                            // throw, which the generic catch turns into a `ProgramException`.
                            var singobj = (CrmBizObjectType)Enum.Parse(ctype, dt.Rows[i]["CobjectType"].ToString());
                            if (!DisabledInEssence(singobj) && !DisabledInterunitCircle(singobj))
                            {
                                alllist.Add(singobj);

                                if (dt.Rows[i]["ShowInDetailsTab"] != DBNull.Value && Convert.ToBoolean(dt.Rows[i]["ShowInDetailsTab"])) showlist.Add(singobj);
                            }
                        }

                        result = onlyshow ? showlist.ToArray() : alllist.ToArray();
                    }}
                }
                
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void SetCobjectSort(List<CobjectConfigInfo> lst)
        {
            try
            {
                // An empty list throws at lst[0] and ends up as a `ProgramException`. Cache
                // entries are cleared only for the first item's MainObject.
                CrmBizObjectType mainobject = lst[0].MainObject;
                Dal.UpdateCobjectSort(lst);
                // Sort order is part of the cached arrays, so both entries for this main object
                // are dropped for every online user and rebuilt in the new order on their next
                // read.
                foreach (var u in OnlineUserManager.Instance.GetAllOnlineUser())
                {
                    CrmBizObjectType[] outobj = null;
                    u.Config.ShowCoobjects.TryRemove(mainobject, out outobj);
                    u.Config.AllCoobjects.TryRemove(mainobject, out outobj);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void RemoveCOGather(CrmBizObjectType bizobject, string objectTypeId, string gatherId)
        {
            try
            {
                // Removes the gather identified by the business object, object type id and gather
                // id; this layer adds no checks.
                Dal.DeleteCoGather(bizobject, objectTypeId, gatherId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(
                     string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Returns true only when the Essence edition is active and the type is one of the listed
        /// ones. Every other type, and every type outside Essence, returns false.
        /// </summary>
        private bool DisabledInEssence(CrmBizObjectType t)
        {
            if (PubBusiness.ProductModules.ModuleValidateManager.Instance.IsEssenceCRM)
            {
                switch (t)
                {
                    case CrmBizObjectType.dictionary_object_quotationdetail:
                    case CrmBizObjectType.dictionary_object_productcategorylog:
                    case CrmBizObjectType.dictionary_object_productcategorychangeorder:
                    case CrmBizObjectType.dictionary_object_productcategoryaddlogs:
                    case CrmBizObjectType.dictionary_object_productcategoryeditlogs:
                    case CrmBizObjectType.dictionary_object_productcategorydeletelogs:
                    case CrmBizObjectType.dictionary_object_productcategory:
                    case CrmBizObjectType.dictionary_object_productcategoryprice:
                    case CrmBizObjectType.dictionary_object_agentbuyproduct:
                    case CrmBizObjectType.dictionary_object_agentbuyproductdetail:
                    case CrmBizObjectType.dictionary_object_customerbuyproduct:
                    case CrmBizObjectType.dictionary_object_customerbuyproductdetail:
                    case CrmBizObjectType.dictionary_object_quotation:
                    case CrmBizObjectType.dictionary_object_agent:
                    case CrmBizObjectType.dictionary_object_agentlinkman:
                    case CrmBizObjectType.dictionary_object_customer:
                    case CrmBizObjectType.dictionary_object_product:
                    case CrmBizObjectType.dictionary_object_campaign:
                    case CrmBizObjectType.dictionary_object_linkman:
                    case CrmBizObjectType.dictionary_object_serviceportfolio:
                        return true;
                }
            }
            return false;
        }
        private bool DisabledInterunitCircle(CrmBizObjectType t)
        {
             // Only these two types can be rejected, and only when no `IPlugin_InterunitCircle`
             // service is registered with the plugin manager; every other type returns false.
             return (t == CrmBizObjectType.dictionary_object_interactioncomsultation
                || t == CrmBizObjectType.dictionary_object_companyrevenue)
                && !OutSidePlugInterfaceManager.Manager.Instance.CheckServiceExists(typeof(OutSidePlugInterface.IPlugin_InterunitCircle));
        }
    }
}
