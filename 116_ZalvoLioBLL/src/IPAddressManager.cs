/*
 * Manages stored IP address ranges. Add and Update turn the dotted start and end addresses into
 * unsigned 32-bit integers in host order and store them alongside the text before passing the
 * model to the DAL. Save chooses between Add and Update by the model's ID. GetList and GetById
 * wrap DAL rows in IPAddressInfo objects. Every method lets CrmCustomException through and logs
 * any other exception before rethrowing it as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using UILang = ZalvoLio.Common.Resources.UILang;
using System.Net;
using ListItem = ZalvoLio.Common.Model.ListItem;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// IP限制类.
    /// </summary>
    public class IPAddressManager : CrmBllBase
    {
        /// <summary>
        /// One DAL instance per manager, created with the field and used by every method.
        /// </summary>
        private readonly IPAddressManagerDAL dal = new IPAddressManagerDAL();

        /// <summary>
        /// 添加IP段.
        /// </summary>
        /// <param name="model">需要添加的IP段信息.</param>
        public void Add(IPAddressInfo model)
        {
            try
            {
                model.StartIPINT = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(IPAddress.Parse(model.StartIP).GetAddressBytes(), 0));
                model.EndIPINT = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(IPAddress.Parse(model.EndIP).GetAddressBytes(), 0));
                this.dal.Add(model);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 编辑IP段信息.
        /// </summary>
        /// <param name="model">需要编辑的IP段信息.</param>
        public void Update(IPAddressInfo model)
        {
            try
            {
                // Same conversion as in Add. It is recomputed on every update, so the numeric
                // columns follow any edit to the text addresses.
                model.StartIPINT = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(IPAddress.Parse(model.StartIP).GetAddressBytes(), 0));
                model.EndIPINT = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(IPAddress.Parse(model.EndIP).GetAddressBytes(), 0));
                this.dal.Update(model);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 根据ID删除遗留IP段.
        /// </summary>
        /// <param name="ids">需要删除的IP段ID集合.</param>
        public void RemoveById(List<int> ids)
        {
            try
            {
                // A null list is a no-op. Otherwise each ID is deleted by its own DAL call, in
                // list order.
                if (ids != null)
                {
                    foreach (var id in ids)
                    {
                        this.dal.Delete(id);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获得IP段列表.
        /// </summary>
        /// <param name="nvlist">匹配名称-对象项 列表.</param>
        /// <param name="pageIndex">页码.</param>
        /// <param name="pageSize">每页大小.</param>
        /// <returns>返回查询到的结果列表以及数量.</returns>
        public ListAndTotalCount<IPAddressInfo> GetList(List<ListItem> nvlist, int pageIndex, int pageSize)
        {
            try
            {
                // Filtering by the name-value pairs and paging are both done in the DAL; this
                // method only maps the returned rows.
                DataTable dt = this.dal.GetList(nvlist, pageIndex, pageSize);
                List<IPAddressInfo> ret = new List<IPAddressInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    ret.Add(new IPAddressInfo(dr));
                }

                // TotalCount is the number of rows in the table the DAL returned for this page.
                return new ListAndTotalCount<IPAddressInfo>
                {
                    TotalCount = Convert.ToInt32(dt.Rows.Count),
                    List = ret
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 保存IP段信息.
        /// </summary>
        /// <param name="model">需要保存的IP段信息.</param>
        public void Save(IPAddressInfo model)
        {
            try
            {
                // ID is compared with null, so it is nullable. A lifted comparison with null is
                // false, which sends null, 0 and negative IDs to Add. For example, ID = 5 goes to
                // Update and ID = null goes to Add.
                if (model.ID > 0 && model.ID != null)
                {
                    this.Update(model);
                }
                else
                {
                    this.Add(model);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 根据ID获得IP段信息.
        /// </summary>
        /// <param name="id">IP段信息ID.</param>
        /// <returns>返回查找到的IP段信息.</returns>
        public IPAddressInfo GetById(int id)
        {
            try
            {
                DataTable dt = this.dal.GetById(id);
                // Only the first row is used. If the DAL returns no rows, the indexer throws
                // IndexOutOfRangeException, which is logged and rethrown as ProgramException.
                return new IPAddressInfo(dt.Rows[0]);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
