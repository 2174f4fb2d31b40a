/*
 * How an item of a comma expression is to be compared.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    public enum CommaExpressItemComputeType
    {
        NotIn,
        Contains,
        Unknown,
        NotEqual,
    }
}
