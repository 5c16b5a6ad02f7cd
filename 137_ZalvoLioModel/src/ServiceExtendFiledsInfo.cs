/*
 * Describes one extra field by its name, its display name and whether it shows when adding, filled
 * from a DataRow through the shared field reader.
 */
using System;

using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
   [Serializable]
   public class ServiceExtendFiledsInfo
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string Name { get; set; }
       /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 是否新增时显示
        /// </summary>
        public bool IsShowInAdd { get; set; }
       #region 构造方法
        public ServiceExtendFiledsInfo()
        { }

       /// <summary>
        /// 通过Row初始化
        /// </summary>
        /// <param name="row">Row对象</param>
       public ServiceExtendFiledsInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader dfr = DbFieldReaderFactory.CreateReader(row);

               Name = dfr.ReadString("Name");
               DisplayName = dfr.ReadString("DisplayName");
               // The column literal starts with a lowercase i, unlike the property. The nullable
               // result is folded below, so IsShowInAdd is false both when the row says false and
               // when it holds no value.
               bool? isShowInAdd = dfr.ReadBool("isShowInAdd");
               if (isShowInAdd!=null)
               {
                   IsShowInAdd = (bool)isShowInAdd;
               }
               else
               {
                   IsShowInAdd = false;
               }
            }
        }
        #endregion
    }
}
