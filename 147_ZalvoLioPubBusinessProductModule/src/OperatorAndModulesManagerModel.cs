/*
 * Holds the data types used with the product-module DAL: ModuleOperator, which is built from a
 * result row, and ModuleFilter, the paged filter that SelectOperatorByModule reads.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Const;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.PubBusiness.ProductModules
{
    [Serializable]
    public class ModuleOperator
    {
        #region Propertys


        public string TypeID { get; set; }

        public string Name { get; set; }

        public bool? IslockLogin { get; set; }

        #endregion Propertys

        #region c-tor
        public ModuleOperator()
        {
        }

        /// <summary>
        /// A null row leaves all three properties at their defaults. Otherwise the TypeID, Name and
        /// IslockLogin columns are read through the reader from DbFieldReaderFactory.
        /// </summary>
        public ModuleOperator(DataRow row)
        {
            
            if (row != null)
            {
                ISqlDbFieldReader r = DbFieldReaderFactory.CreateReader(row);

                TypeID = r.ReadString("TypeID");
                Name = r.ReadString("Name");
                IslockLogin = r.ReadBool("IslockLogin");
            }
        }
        #endregion
    }

    public class ModuleFilter : FilterBaseWithPager
    {
        public ModuleFilter()
        {
            // The lock-login filter starts at 0 rather than null, and this value is sent to the
            // stored procedure unless the caller changes it.
            this.IslockLogin = 0;
        }

        #region Propertys

        public int? IslockLogin { get; set; }
        #endregion
    }
}
