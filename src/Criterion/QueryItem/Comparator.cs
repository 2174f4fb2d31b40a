/*
 * Operator text used to build comparisons in query strings.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion.QueryItem
{
    public class Comparator
    {
        //比较操作符
        public const string Equal = "=";
        public const string GreatEqual = ">=";
        public const string SmallThanEqual = "<=";
        public const string GreatThan = ">";
        public const string SmallThan = "<";
        public const string Not = "!=";
        /// <summary>
        /// Word operators carry a space on each side, so they can be joined straight between a
        /// property and a value. The symbol operators carry no spaces.
        /// </summary>
        public const string Like = " like ";
        public const string Between = " between ";
        public const string Is = " is ";
        public const string In = " in ";
    }
}
