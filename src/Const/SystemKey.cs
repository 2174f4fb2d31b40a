/*
 * Character tests for the brackets and commas of comma expressions, in half- and full-width forms.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Const
{
    public static class SystemKey
    {
        /// <summary>
        /// 左小括号 ( （
        /// </summary>
        public static bool IsLeftSmallBracket(char c)
        {
            return c == '(' || c == '（';
        }

        /// <summary>
        /// 左中括号 [ 【
        /// </summary>
        public static bool IsLeftMidBracket(char c)
        {
            return c == '[' || c == '【';
        }

        /// <summary>
        /// 右小括号 ) ）
        /// </summary>
        public static bool IsRightSmallBracket(char c)
        {
            return c == ')' || c == '）';
        }

        /// <summary>
        /// 右中括号 ] 】
        /// </summary>
        public static bool IsRightMidBracket(char c)
        {
            return c == ']' || c == '】';
        }

        /// <summary>
        /// 逗号 , ，
        /// </summary>
        public static bool IsComma(char c)
        {
            return c.ToString() == EPDSystemKeyWord.KW_Comma || c.ToString() == EPDSystemKeyWord.KW_Comma_Ch;
        }
    }
}
