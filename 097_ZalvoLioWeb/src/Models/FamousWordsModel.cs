using System;
using System.ComponentModel.DataAnnotations;
namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 名言警句
    /// </summary>
    [Serializable]
   public class FamousWordsModel
    {
        /// <summary>
        /// 主键
        /// </summary>
        [Display(Name = "Id")]
        public int Id { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        [Display(Name = "Content")]
        public string Content { get; set; }
        /// <summary>
        /// 优先级（1为按顺序显示，0为随机显示）
        /// </summary>
        [Display(Name = "Tick")]
        public int Tick { get; set; }
    }
}
