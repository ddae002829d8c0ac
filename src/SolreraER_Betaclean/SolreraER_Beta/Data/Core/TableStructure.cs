/*
 * Field metadata for a table. SolreraDataTable reads FieldName and IsPrimaryKey from it to build
 * delete filters.
 */
namespace SoldeVex.PriveBex.Data.Core
{
    //one field of a table, as SDATATABLEFIELD describes it
    public class TableStructure
    {
        public string FieldName { get; set; }
        public string FormatRef { get; set; }
        /// <summary>
        /// Marks the fields whose values identify a row for deletion.
        /// </summary>
        public bool IsPrimaryKey { get; set; }
        public bool AllowNull { get; set; }
        public bool IsRequired { get; set; }
        public int Length { get; set; }
        public string TableRef { get; set; }
        public string ValueField { get; set; }
    }
}
