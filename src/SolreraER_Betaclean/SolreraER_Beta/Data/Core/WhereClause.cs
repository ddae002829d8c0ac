/*
 * A single field condition. Equal is its only operator, and deletes build one clause per key
 * field.
 */
namespace SoldeVex.PriveBex.Data.Core
{
    public enum WhereClauseOperator
    {
        Equal
    }

    public class WhereClause
    {
        public string FieldName { get; set; }
        public WhereClauseOperator Operator { get; set; }
        public object TargetValue { get; set; }
    }
}
