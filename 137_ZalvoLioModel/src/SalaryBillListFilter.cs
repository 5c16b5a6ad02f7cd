using System;

namespace ZalvoLio.Model
{
   /// <summary>
   /// Query filter for the payslip list. Null fields are not applied.
   /// </summary>
   public  class SalaryBillListFilter
    {
       /// <summary>
       /// 人主态
       /// </summary>
       public string TypeID { get; set; }
       /// <summary>
       /// 工资开始
       /// </summary>
       public DateTime? SalaryStartDate { get; set; }
       /// <summary>
       /// 工资结束时间
       /// </summary>
       public DateTime? SalaryEndDate { get; set; }
       /// <summary>
       /// 部门主态
       /// </summary>
       public string DepartmentID { get; set; }
       /// <summary>
       /// 人员姓名
       /// </summary>
       public string EmployeeName { get; set; }
       /// <summary>
       /// 创始时间
       /// </summary>
       public DateTime? CreatStartDate { get; set; }
       /// <summary>
       /// 创始结束时间
       /// </summary>
       public DateTime? CreatEndDate { get; set; }

       /// <summary>
       /// The page index and size are nullable and lower case. Their base (zero or one) is decided
       /// by the code that reads them, not here.
       /// </summary>
       public int? pageindex { get; set; }

       public int? pagesize { get; set; }
    }
}
