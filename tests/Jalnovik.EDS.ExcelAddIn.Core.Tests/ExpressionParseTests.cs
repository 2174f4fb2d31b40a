/*
 * Tests ExpressionParse. It splits a comma expression into items, classifies each item as a single
 * value, a square-bracket range or a round-bracket stepped range, and strips a two-character
 * operator prefix.
 */
using System;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using Xunit;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    public class ExpressionParseTests
    {
        [Fact]
        public void ParseCommaExprSplitsOnHalfAndFullWidthCommasOutsideBrackets()
        {
            var parse = new ExpressionParse();

            // Both "," and "，" split only at the top level. Commas inside [], 【】 or （） stay within
            // the item, so "（4,6）/2" remains whole.
            Assert.Equal(new[] { "a", "[1,5]", "b", "【2，3】", "（4,6）/2", "c" },
                parse.ParseCommaExpr("a,[1,5],b，【2，3】,（4,6）/2，c"));
            // A bracket left open throws a plain System.Exception whose message reports the
            // unclosed bracket.
            var error = Assert.Throws<System.Exception>(() => parse.ParseCommaExpr("a,[1,5"));
            Assert.Contains("括号没有闭合", error.Message);
        }

        [Fact]
        public void ParseItemAndParseItemTypeTellTheItemsKind()
        {
            var parse = new ExpressionParse();
            CommaExpressItemComputeType type;

            // Surrounding spaces do not stop " abc " being classified as Single.
            Assert.Equal(CommaExpressItemType.Single, parse.ParseItem(" abc "));
            Assert.Equal(CommaExpressItemType.ContinousRange, parse.ParseItem("[1,5]"));
            Assert.Equal(CommaExpressItemType.DiscreteRange, parse.ParseItem("（1,5）/2"));
            // A known prefix is stripped and the rest returned: "!>" gives NotIn, "<>" gives
            // NotEqual and ">>" gives Contains. Text without a prefix is returned as is, with
            // Unknown.
            Assert.Equal("abc", parse.ParseItemType("!>abc", out type));
            Assert.Equal(CommaExpressItemComputeType.NotIn, type);
            Assert.Equal("abc", parse.ParseItemType("<>abc", out type));
            Assert.Equal(CommaExpressItemComputeType.NotEqual, type);
            Assert.Equal("abc", parse.ParseItemType(">>abc", out type));
            Assert.Equal(CommaExpressItemComputeType.Contains, type);
            Assert.Equal("abc", parse.ParseItemType("abc", out type));
            Assert.Equal(CommaExpressItemComputeType.Unknown, type);
        }
    }
}
