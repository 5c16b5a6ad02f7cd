/*
 * Holds a CoTableField name together with an isMaster flag. It has no behaviour.
 */
namespace ZalvoLio.Model
{
    public class FieldPrefixConditionRelation
    {
        public string CoTableField { get; set; }

        public bool isMaster { get; set; }
    }
}
