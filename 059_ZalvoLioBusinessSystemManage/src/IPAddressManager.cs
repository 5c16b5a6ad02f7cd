/*
 * Business layer for IP range records: it converts the dotted start and end addresses to 32-bit
 * integers before storing, lists and fetches records, and deletes them by id. One
 * IPAddressManagerDAL instance is created with each manager and used by all its methods. Save
 * chooses Add or Update from the ID, and both of those compute StartIPINT and EndIPINT before
 * passing the model to the DAL. Every method wraps its work the same way: a CrmCustomException
 * passes through, and any other exception is logged and replaced by a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Business.SystemManage
{
    public class IPAddressManager : CrmBllBase
    {
        /// <summary>
        /// Created once for each manager and reused by all of its methods.
        /// </summary>
        private readonly IPAddressManagerDAL dal = new IPAddressManagerDAL();

        public IPAddressManager(LoginUserInfo user)
            : base(user)
        {
        }

        public void Add(IPAddressInfo model)
        {
            try
            {
                model.StartIPINT = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(IPAddress.Parse(model.StartIP).GetAddressBytes(), 0));
                model.EndIPINT = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(IPAddress.Parse(model.EndIP).GetAddressBytes(), 0));
                dal.Add(model);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        public void Update(IPAddressInfo model)
        {
            try
            {
                // This is the same conversion as Add, so an edited range keeps its integers in
                // step with its text addresses.
                model.StartIPINT = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(IPAddress.Parse(model.StartIP).GetAddressBytes(), 0));
                model.EndIPINT = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(IPAddress.Parse(model.EndIP).GetAddressBytes(), 0));
                dal.Update(model);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        public void RemoveById(List<int> ids)
        {
            try
            {
                // A null list is treated as nothing to delete.
                if (ids != null)
                {
                    foreach (int id in ids)
                    {
                        // Each id is deleted by its own statement, so a failure partway through
                        // leaves the earlier ids already deleted.
                        dal.Delete(id);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        public ListAndTotalCount<IPAddressInfo> GetList(List<ZalvoLio.Common.Model.ListItem> nvlist, int pageIndex, int pageSize)
        {
            try
            {
                DataTable dt = dal.GetList(nvlist, pageIndex, pageSize);
                List<IPAddressInfo> list = new List<IPAddressInfo>();

                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new IPAddressInfo(row));
                }
                // TotalCount is the number of rows the DAL returned for this call.
                return new ListAndTotalCount<IPAddressInfo> { TotalCount = dt.Rows.Count, List = list };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        public void Save(IPAddressInfo model)
        {
            try
            {
                // A positive ID means an existing record to update; any other value inserts a new
                // one.
                if (model.ID > 0)
                {
                    Update(model);
                }
                else
                {
                    Add(model);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        public IPAddressInfo GetById(int id)
        {
            try
            {
                // When no row matches, the table is empty and Rows[0] throws; that exception is
                // logged and surfaces as a ProgramException rather than a business not-found
                // error.
                return new IPAddressInfo(dal.GetById(id).Rows[0]);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
