/*
 * Splits and classifies comma-separated condition text. ParseCommaExpr cuts a string into items at
 * commas outside brackets, using a small state table so that a bracketed range such as [1,5] stays
 * one item. ParseItem tells whether an item is a single value, a bracketed range, or a bracketed
 * range followed by a slash part. ParseItemType strips one of three two-character prefixes and
 * reports which one it found. The methods share no state and can be called in any order.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    using Jalnovik.EDS.ExcelAddIn.Core.Const;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class ExpressionParse
    {
        public IList<string> ParseCommaExpr(string commaExpr)
        {
            List<string> list = new List<string>();

            // 状态转换表写在这里
            // 状态0：字符串开始
            // 状态1：普通串
            // 状态2：逗号
            // 状态3：扫描完整个数组还在闭合状态是错误

            List<int> startFlagSet = new List<int>(4);
            // Each table is indexed by the current state and gives the next state for one kind of
            // character. An opening bracket moves every state to 3, where commas no longer split.
            startFlagSet.Add(3);
            startFlagSet.Add(3);
            startFlagSet.Add(3);
            startFlagSet.Add(3);

            List<int> normalFlagSet = new List<int>(4);
            // An ordinary character moves states 0, 1 and 2 to 1 but leaves state 3 alone, so text
            // inside brackets keeps the bracket state.
            normalFlagSet.Add(1);
            normalFlagSet.Add(1);
            normalFlagSet.Add(1);
            normalFlagSet.Add(3);

            List<int> commaFlagSet = new List<int>(4);
            commaFlagSet.Add(2);
            commaFlagSet.Add(2);
            commaFlagSet.Add(2);
            commaFlagSet.Add(3);

            List<int> blankFlagSet = new List<int>(4);
            // Whitespace at the start or after a comma keeps state 0, whitespace after text keeps
            // state 1, and inside brackets it stays 3.
            blankFlagSet.Add(0);
            blankFlagSet.Add(1);
            blankFlagSet.Add(0);
            blankFlagSet.Add(3);

            List<int> exitFlagSet = new List<int>(4);
            // A closing bracket returns every state to 1, even with no opening bracket before it,
            // so nested brackets end at the first closing character.
            exitFlagSet.Add(1);
            exitFlagSet.Add(1);
            exitFlagSet.Add(1);
            exitFlagSet.Add(1);

            StringBuilder sb = new StringBuilder(256);
            int state = 0;
            foreach (char c in commaExpr)
            {
                if (SystemKey.IsLeftSmallBracket(c)
              || SystemKey.IsLeftMidBracket(c)
              )
                {
                    state = startFlagSet[state];
                }
                else if (SystemKey.IsRightSmallBracket(c)
                    || SystemKey.IsRightMidBracket(c)
                    )
                {
                    state = exitFlagSet[state];
                }
               
                else if (SystemKey.IsComma(c))
                {
                    state = commaFlagSet[state];
                }
                else if (Char.IsWhiteSpace(c))
                {
                    state = blankFlagSet[state];
                }
                else
                {
                    state = normalFlagSet[state];
                }

                // Only a comma outside brackets reaches state 2. That comma is dropped and the
                // buffer is emitted, while every other character, brackets and spaces included, is
                // kept, so items are not trimmed. A blank buffer is neither emitted nor cleared.
                // Example: "[1,3], 5" yields "[1,3]" and " 5".
                if (state == 2)
                {
                    var item = sb.ToString();
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        list.Add(item);
                        sb.Clear();
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }

            // 扫描完整个字符串，还是左开区间，必然是错误的逗号表达式
            if (state == 3)
            {
                // Ending in state 3 means an opening bracket was never closed, as in "[1,3".
                throw new Exception(string.Format("分析逗号表达式:\\\"{0}\\\", 发现错误, 括号没有闭合", commaExpr));
            }
            // The text after the last comma has no comma to emit it, so it is emitted here, again
            // only when it is not blank.
            var lastItem = sb.ToString();
            if (!string.IsNullOrWhiteSpace(lastItem))
            {
                list.Add(lastItem);
                sb.Clear();
            }
            return list;
        }
        public CommaExpressItemType ParseItem(string item)
        {
            var tmp = item.Trim();
            // item must not be empty after trimming, because tmp[0] is read directly. An item
            // counts as a range only if it starts with a character the SystemKey opening-bracket
            // checks accept.
            if (SystemKey.IsLeftSmallBracket(tmp[0])
            || SystemKey.IsLeftMidBracket(tmp[0])
            )
            {
                // The slash search starts after the last closing bracket, so a slash inside the
                // brackets does not count. Example: "[1,9]/2" is a discrete range and "[1,9]" is a
                // continuous one. With no closing bracket, lEndIndex is -1 and a slash anywhere
                // counts.
                var lEndIndex = tmp.LastIndexOfAny(new char[] { ']', '】', ')', '）' });
                if (tmp.IndexOf('/', lEndIndex + 1) > lEndIndex)
                {
                    return CommaExpressItemType.DiscreteRange;
                }

                return CommaExpressItemType.ContinousRange;
            }

            return CommaExpressItemType.Single;
        }

        public string ParseItemType(string text, out CommaExpressItemComputeType itemType)
        {
            int index = 0;
            // Example: "<>abc" sets NotEqual and returns "abc". Text without one of the three
            // prefixes sets Unknown and is returned whole.
            if (text.StartsWith("!>"))
            {
                itemType = CommaExpressItemComputeType.NotIn;
                index = "!>".Length;
            }

            else if (text.StartsWith("<>"))
            {
                itemType = CommaExpressItemComputeType.NotEqual;
                index = "<>".Length;
            }
            else if (text.StartsWith(">>"))
            {
                itemType = CommaExpressItemComputeType.Contains;
                index = ">>".Length;
            }
            else
            {
                itemType = CommaExpressItemComputeType.Unknown;
            }
            return text.Substring(index);
        }
    }
}
