/*
 * Marks whether a field is a condition or an operation field.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    /// <summary>
    /// 字段类型:条件字段,操作\控制字段
    /// </summary>
    public enum FieldType
    {
        Condition,
        Operation
    }
}
