namespace ZalvoLio.Model
{
    /// <summary>
    /// Adds display names to the inherited search filter for use when merging duplicate partners.
    /// All of them are null until set.
    /// </summary>
    public class InterunitMergeFilter : InterunitSearchFilter 
    {
        public string FilterColumn { get; set; }
        
        public string StyleName { get; set; }
        public string DepartmentName { get; set; }
        
        public string TradeName { get; set; }
       
        public string TypeName { get; set; }
        
        public string PropertyName { get; set; }
        
        public string SourceName { get; set; }

        public InterunitMergeFilter()
            : base()
        {
        }
    }

    
}
