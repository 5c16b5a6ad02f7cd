/*
 * Holds three strings and has no behaviour; callers set and read them.
 */
namespace ZalvoLio.Model
{
    public class SequenceCheckInfo
    {

        public string SenderCheckOpinionLower { get; set; }

        public string InfoCreatorTypeID { get; set; }

        public string InfoCreatorName { get; set; }
    }
}
