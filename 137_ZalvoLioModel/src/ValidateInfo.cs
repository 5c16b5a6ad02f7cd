using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 数据验证信息
    /// </summary>
    public class ValidateInfo
    {
        #region ----- Ctors -----

        /// <summary>
        /// Holds validation settings only and does no checking itself; a null nullable field means
        /// that check is not set.
        /// </summary>
        public ValidateInfo()
        {
        }
        #endregion

        #region ----- Properties -----

        #region ----- 为空验证 -----

        /// <summary>
        /// 是否必填
        /// </summary>
        public Nullable<Boolean> AllowEmpty { get; set; } 
       
        /// <summary>
        /// 为空提示信息
        /// </summary>
        public String EmptyError { get; set; } 
     

        #endregion

        #region ----- 格式验证 -----

        /// <summary>
        /// 格式验证
        /// </summary>
        public Nullable<DataFormatType> DataFormat { get; set; } 
     

        /// <summary>
        /// 格式错误
        /// </summary>
        public String FormatError { get; set; }  
      

        #endregion

        #region ----- 长度验证 -----

        /// <summary>
        /// 最大长度
        /// </summary>
        public Nullable<int> MaxLength { get; set; }
        

        /// <summary>
        /// 最小长度
        /// </summary>
        public Nullable<int> MinLength { get; set; }
    
        /// <summary>
        /// 长度错误
        /// </summary>
        public String LengthError { get; set; }


        #endregion  
      
        #region ----- 值大小验证 -----

        /// <summary>
        /// 最大值
        /// </summary>
        public Nullable<double> MaxValue { get; set; } 

        /// <summary>
        /// 最小值
        /// </summary>
        public Nullable<Double> MinValue { get; set; }
   

        /// <summary>
        /// 值验证错误
        /// </summary>
        public String ValueError { get; set; }
   
        #endregion
     
        #region ----- 数值位数验证 -----

        /// <summary>
        /// 最大位数
        /// </summary>
        public Nullable<Int32> MaxDigit { get; set; }

        /// <summary>
        /// 最小位数
        /// </summary>
        public Nullable<Int32> MinDigit { get; set; }

        /// <summary>
        /// 位数验证错误
        /// </summary>
        public String DiditError { get; set; }

      
        #endregion
     
        #endregion
    }
}
