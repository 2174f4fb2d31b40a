/*
 * The shape of an item in a comma expression.
 */
using System;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    public enum CommaExpressItemType
    {
        Single,
        ContinousRange,
        DiscreteRange,
        Unknown
    }
}
