using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 权限模板（用户组）的权限设置
    /// </summary>
    [Serializable]
    public class UserGroupRightConfigInfo
    {
        public UserGroupRightConfigInfo()
        {
            this.RightSetting = new Dictionary<string, long>();
            this.CanViewInterunitStyles = new List<string>();
            this.CanViewInterunitOfMoreDepartments = new List<string>();
            this.CanViewEmployeeStyleIDs = new List<int>();
            this.InterunitStyleAdvancedRightSetting = new Dictionary<string, long>();
            this.CanViewSaleTaskStyles = new List<string>();
            this.CanViewServiceStyles = new List<string>();
            this.WorkFlowRightSetting = new List<WorkFlowRightInfo>();
            this.CanUseCustomReports = new List<string>();
        }

        /// <summary>
        /// Builds the settings of one group from the result sets of the group query, by position:
        /// group row, module rights, customer styles, sale styles, service styles, departments,
        /// advanced customer-style rights, workflow rights.
        /// </summary>
        public UserGroupRightConfigInfo(DataSet ds)
            : this()
        {
            if (ds == null || ds.Tables.Count == 0)
            {
                return;
            }
            if (ds.Tables[0].Rows.Count > 0)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(ds.Tables[0].Rows[0]);
                this.ID = reader.ReadInt("ID");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.MsgCount = reader.ReadInt("MsgCount") ?? 0;
                string styles = reader.ReadString("CanViewEmployeeStyles");
                if (!string.IsNullOrWhiteSpace(styles))
                {
                    foreach (string s in styles.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int id;
                        if (int.TryParse(s.Trim(), out id))
                        {
                            this.CanViewEmployeeStyleIDs.Add(id);
                        }
                    }
                }
            }
            if (ds.Tables.Count > 1)
            {
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    // A module listed twice keeps the bits of both rows.
                    string name = dr["FunName"].ToString();
                    long right = Convert.ToInt64(dr["FunLimit"]);
                    this.RightSetting[name] = this.RightSetting.ContainsKey(name) ? this.RightSetting[name] | right : right;
                }
            }
            FillTypeIds(ds, 2, this.CanViewInterunitStyles);
            FillTypeIds(ds, 3, this.CanViewSaleTaskStyles);
            FillTypeIds(ds, 4, this.CanViewServiceStyles);
            FillTypeIds(ds, 5, this.CanViewInterunitOfMoreDepartments);
            if (ds.Tables.Count > 6)
            {
                foreach (DataRow dr in ds.Tables[6].Rows)
                {
                    string style = dr["InterUnitStyleTypeID"].ToString();
                    long right = Convert.ToInt64(dr["FunLimit"]);
                    this.InterunitStyleAdvancedRightSetting[style] = this.InterunitStyleAdvancedRightSetting.ContainsKey(style) ? this.InterunitStyleAdvancedRightSetting[style] | right : right;
                }
            }
            if (ds.Tables.Count > 7)
            {
                foreach (DataRow dr in ds.Tables[7].Rows)
                {
                    this.WorkFlowRightSetting.Add(new WorkFlowRightInfo(dr));
                }
            }
        }

        private static void FillTypeIds(DataSet ds, int index, List<string> list)
        {
            if (ds.Tables.Count > index)
            {
                list.AddRange(ds.Tables[index].Rows.Cast<DataRow>().Select(dr => dr["TypeID"].ToString()).Distinct());
            }
        }

        /// <summary>
        /// 权限组编号（为空表示尚未保存的个人权限）
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 职员编号（个人权限）
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 短信条数
        /// </summary>
        public int MsgCount { get; set; }

        /// <summary>
        /// 模块权限（模块名，权限位）
        /// </summary>
        public Dictionary<string, long> RightSetting { get; set; }

        /// <summary>
        /// 可查看的客户主分类
        /// </summary>
        public List<string> CanViewInterunitStyles { get; set; }

        /// <summary>
        /// 可查看客户的更多部门
        /// </summary>
        public List<string> CanViewInterunitOfMoreDepartments { get; set; }

        /// <summary>
        /// 可查看的职员类型
        /// </summary>
        public List<int> CanViewEmployeeStyleIDs { get; set; }

        /// <summary>
        /// 客户主分类高级权限（主分类编码，权限位）
        /// </summary>
        public Dictionary<string, long> InterunitStyleAdvancedRightSetting { get; set; }

        /// <summary>
        /// 可查看的跟单主分类
        /// </summary>
        public List<string> CanViewSaleTaskStyles { get; set; }

        /// <summary>
        /// 可查看的服务主分类
        /// </summary>
        public List<string> CanViewServiceStyles { get; set; }

        /// <summary>
        /// 工作流分类权限
        /// </summary>
        public List<WorkFlowRightInfo> WorkFlowRightSetting { get; set; }

        /// <summary>
        /// 可使用的自定义报表
        /// </summary>
        public List<string> CanUseCustomReports { get; set; }
    }
}
