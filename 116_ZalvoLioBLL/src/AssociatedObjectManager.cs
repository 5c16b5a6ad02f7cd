/*
 * Works with relations between CRM business objects through one BasicObjectManagerDAL. The
 * constructor creates that DAL and every method on the instance shares it. Most methods pass their
 * arguments straight to the DAL. Two methods filter what the DAL returns: GetCoCreateMenus drops
 * Promotion unless that module is valid for the current user, and SelectCoObjectItems keeps the
 * Customer or Sales configured entries whose IDs the DAL reports for the employee. Errors follow
 * one rule: CrmCustomException is rethrown with its original stack, and anything else is logged
 * and replaced by a ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.Configuration;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    public class AssociatedObjectManager : CrmBllBase
    {
        /// <summary>
        /// Created once per manager in the constructor and reused by every method on the same
        /// instance.
        /// </summary>
        BasicObjectManagerDAL Dal;
        public AssociatedObjectManager()
        {
            this.Dal = new BasicObjectManagerDAL();
        }
        public CoObjectRelationInfo GetCoObjectRelation(Int32 coid)
        {
            try
            {
                DataRow row = Dal.SelectCoObjectRelation(coid);
                return new CoObjectRelationInfo(row);
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace of the custom exception.
                throw;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        public void UpdateCoObjectRelationDescription(CoObjectRelationInfo relation)
        {
            try
            {
                Dal.UpdateCoObjectRelationDescriptoin(relation);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        /// <summary>
        /// The direction value is handed to the DAL along with the ID; this layer does not
        /// interpret it.
        /// </summary>
        public void DeleteBatchCoObjectRelationById(Int32 id, CoObjectDirection direction)
        {
            try
            {
                Dal.DeleteBatchCoObjectRelationById(id, direction);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        public void RemoveCoForm(Int32 coid)
        {
            try
            {
                Dal.DeleteCoForm(coid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        /// <summary>
        /// Links one object of type A, given by a single type ID, to many objects of type B. The
        /// list of B IDs goes to the DAL unchanged, with no check for empty or duplicate entries
        /// here.
        /// </summary>
        public void BatchSaveCoObject(CrmBizObjectType coObjectA, string coObjectATypeID, CrmBizObjectType coObjectB, List<string> coObjectBTypeIds)
        {
            try
            {
                Dal.BatchSaveCoObject(coObjectA, coObjectATypeID, coObjectB, coObjectBTypeIds);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        public List<CrmBizObjectType> GetCoCreateMenus(CrmBizObjectType obj)
        {
            try
            {
                List<CrmBizObjectType> menuList = new List<CrmBizObjectType>();
                // The module validator is fetched once before the loop and reused for every row.
                var builder = ModuleValidateManager.Instance;
                foreach (DataRow row in Dal.SelectCoCreateMenus(obj).Rows)
                {
                    var bizObj = CrmBizObjectTypeDBMap.FromDBString(row["object"].ToString());
                    // Because of the short-circuit, IsValid is called only for Promotion rows. For
                    // example, rows Customer and Promotion with the Promotion module invalid for
                    // the current user's TypeID give a result of just Customer.
                    if (bizObj != CrmBizObjectType.Promotion ||
                        builder.IsValid(Frame.Const.SoftWareMoudle.Promotion, this.CurrentUserInfo.TypeID))
                    {
                        menuList.Add(bizObj);
                    }
                }
                return menuList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
        public CrmBizObjectType[] SelectCoObjectItems(CrmBizObjectType obj, string employee)
        {
            try
            {
                List<CrmBizObjectType> types = new List<CrmBizObjectType>();
                // Passing a one-element array means the returned list holds one dictionary, read
                // below as list[0]; the 0 argument goes to the DAL as is.
                List<Dictionary<int, bool>> list = Dal.SelectCoObjectItems(new CrmBizObjectType[] { obj }, 0, employee);

                // Only Customer and Sales are handled; any other object type returns an empty
                // array.
                if (obj == CrmBizObjectType.Customer)
                {
                    var customerConfig = ConfigBuilder.Create<CustomerConfigInfo>().CoObjectList;
                    foreach (CoObjectConfigItemInfo item in customerConfig)
                    {
                        // The entry with ID 1 is always left out. Any other entry is kept when its
                        // ID is a key in the dictionary, whatever its bool value. With config IDs
                        // 1, 2 and 3 and keys {1, 3}, only item 3's Type is added.
                        if (item.ID != 1 && list[0].ContainsKey(item.ID))
                        {
                            types.Add(item.Type);
                        }
                    }
                }
                else if (obj == CrmBizObjectType.Sales)
                {
                    var salesConfig = ConfigBuilder.Create<SalesConfigInfo>().CoObjectList;
                    foreach (CoObjectConfigItemInfo item in salesConfig)
                    {
                        if (item.ID != 1 && list[0].ContainsKey(item.ID))
                        {
                            types.Add(item.Type);
                        }
                    }
                }
                // The result follows the order of the configured list, not the order of the DAL's
                // rows.
                return types.ToArray();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception error)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, error.ToString()));
                throw new ProgramException(error.Message);
            }
        }
    }
}
