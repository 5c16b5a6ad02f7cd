/*
 * Extends InterunitSearchFilter with a filter column, several name-text filters and four
 * duplicate-check switches that compare customer or contact phone numbers and email addresses.
 */
namespace ZalvoLio.Model
{
    public class InterunitMergeFilter : InterunitSearchFilter 
    {
        public string FilterColumn { get; set; }
        
        public string StyleName { get; set; }
        public string DepartmentName { get; set; }
        
        public string TradeName { get; set; }
       
        public string TypeName { get; set; }
        
        public string PropertyName { get; set; }
        
        public string SourceName { get; set; }

        /// <summary>
        /// 按客户电话相同查重
        /// </summary>
        public bool InterunitTelEqual { get; set; }

        /// <summary>
        /// 按联系人电话相同查重
        /// </summary>
        public bool LinkManTelEqual { get; set; }

        /// <summary>
        /// 按客户邮箱相同查重
        /// </summary>
        public bool InterunitMailEqual { get; set; }

        /// <summary>
        /// 按联系人邮箱相同查重
        /// </summary>
        public bool LinkManMailEqual { get; set; }

        /// <summary>
        /// All setup is left to the base constructor, so the four equality switches start false and
        /// the added strings start null until the caller sets them.
        /// </summary>
        public InterunitMergeFilter()
            : base()
        {
        }
    }

    
}
