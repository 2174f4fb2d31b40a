/*
 * Carries a column name together with an optional type, old value, new value and table name, all
 * set through the constructors. Only Name can be read or changed from outside; the other
 * properties are private. AddFidlds in QueryCriteria builds Fields from a name alone, leaving the
 * rest at their defaults.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    public class Field
    {
        public string Name { get; set; }
        private FieldType Type { get; set; }
        private object OldValue { get; set; }
        private object NewValue { get; set; }

        private string TableName { get; set; }

        /// <summary>
        /// Leaves every property at its default, so Name is null until it is set.
        /// </summary>
        public Field()
        {

        }
        public Field(string name)
        {
            this.Name = name;
        }


        public Field(string name, object oldValue, object newValue)
        {
            this.Name = name;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public Field(string name, FieldType type, object oldValue, object newValue)
        {
            this.Name = name;
            this.Type = type;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public Field(string name, FieldType type, string oldValue, string newValue, string tableName)
        {
            this.Name = name;
            this.Type = type;
            this.OldValue = oldValue;
            this.NewValue = newValue;
            this.TableName = tableName;
        }
    }
}
