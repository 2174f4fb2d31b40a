/*
 * Builds an SQL range condition, "alias BETWEEN lo AND hi" or its NOT BETWEEN form, for one
 * property, along with the two bound values. The constructor is private, so instances come only
 * from the static Between and NotBetween factories. ToQueryString writes the text with either
 * named @ placeholders or two ? marks. GetNamedParametersMap gives the values under the same names
 * without the @, and GetParameters gives them in placeholder order. Both the text and the keys
 * take the alias from GetPropertyAlias, so any alias map must be set before either call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    public class BetweenExpression : AbstractCriterion
    {
        private object _lo;

        private object _hi;

        private String _op;

        private String _postfix;

        public string _JavaType = "com.neuxa.springbreeze.core.criterion.BetweenExpression";

        public object Lo
        {
            set
            {
                this._lo = value;
            }
            get
            {
                return this._lo;
            }
        }

        public object Hi
        {
            set
            {
                this._hi = value;
            }
            get
            {
                return this._hi;
            }
        }

        public String Op
        {
            set
            {
                this._op = value;
            }
            get
            {
                return this._op;
            }
        }

        public String Postfix
        {
            set
            {
                this._postfix = value;
            }
            get
            {
                return this._postfix;
            }
        }

        /// <summary>
        /// The base constructor trims propertyName when it is non-empty. The factories pass BETWEEN
        /// or NOT BETWEEN as op, in upper case.
        /// </summary>
        private BetweenExpression(string propertyName, object lo, object hi, String op, String postfix) : base(propertyName)
        {
            this._lo = lo;
            this._hi = hi;
            this._op = op;
            this._postfix = postfix;
        }

        /// <summary>
        /// 获取命名参数方式的查询语句
        /// </summary>
        /// <returns>查询字符串</returns>
        public override string ToQueryString()
        {
            // Defaults to named placeholders and lower-case keywords.
            return ToQueryString(true, true);
        }

        /// <summary>
        /// 获取查询字符串
        /// </summary>
        /// <param name="namedParam"> 
        ///  是否需要把参数设置为名字参数
        ///  param=true 查询条件类似: price BETWEEN @price1  and  @price2  参数字典为 [{"@prcie1",100},{"@price2",300}]
        ///  param=false 查询条件类似: price BETWEEN  ?  and  ?
        /// </param>
        /// <returns>查询字符串</returns>
        public override string ToQueryString(bool namedParam)
        {
            return ToQueryString(namedParam, true);
        }

        /// <summary>
        /// 获取查询字符串
        /// </summary>
        /// <param name="namedParam"> 
        ///  是否需要把参数设置为名字参数
        ///  param=true 查询条件类似: price BETWEEN @price1  and  @price2  参数字典为 [{"@prcie1",100},{"@price2",300}]
        ///  param=false 查询条件类似: price BETWEEN  ?  and  ?
        /// </param>
        /// <param name="lowercase"> 
        /// 是否小写语法关键字(between and or),否则大写
        /// </param>
        /// <returns>查询字符串</returns>
        public override string ToQueryString(bool namedParam, bool lowercase)
        {
            // The alias goes in front of the operator as it is, dots included, so a qualified
            // column such as t.price stays qualified; only the parameter names below have their
            // dots replaced.
            string propertyAlias = GetPropertyAlias();
            string op = this._op;
            string and = "AND";
            StringBuilder sb = new StringBuilder();
            // Lower-casing covers both the operator and the joining AND. With lowercase=false they
            // keep the upper case the factories gave them.
            if (lowercase)
            {
                op = op.ToLower();
                and = and.ToLower();
            }

            sb.Append(propertyAlias);
            sb.Append(" ");
            sb.Append(op);

            // Parameter names replace each dot with an underscore, and a postfix, when given, goes
            // between the alias and the 1 or 2. Example: alias t.price with postfix _a gives
            // "t.price between @t_price_a1 and @t_price_a2". The anonymous branch writes " ? and
            // ?" with a lower-case and whatever lowercase says, bound in the order GetParameters
            // returns.
            if (namedParam){ 
                //命名参数构造
                propertyAlias = propertyAlias.Replace(".", "_");
                sb.Append(" @");
                sb.Append(propertyAlias);
                if (this._postfix != null)
                {
                    sb.Append(this._postfix);
                }
                sb.Append("1 ");
                sb.Append(and);
                sb.Append(" @");
                sb.Append(propertyAlias);
                if (this._postfix != null)
                {
                    sb.Append(this._postfix);
                }
                sb.Append("2");
            } else {
                //匿名参数构造
                sb.Append(" ? and ?");
            }
            return sb.ToString();
        }
        public override Dictionary<string, object> GetNamedParametersMap()
        {
            // Keys are built like the placeholder names in ToQueryString, but without the leading
            // @: the alias with dots replaced, the postfix or nothing, then 1 for Lo and 2 for Hi.
            // Example: price with no postfix gives {price1: lo, price2: hi}.
            string propertyAlias = GetPropertyAlias();

            propertyAlias = propertyAlias.Replace(".", "_");
            var aliasExtend = _postfix == null ? "" : _postfix;
            var dict = new Dictionary<string, object>();
            dict.Add(propertyAlias + aliasExtend + "1", _lo);
            dict.Add(propertyAlias + aliasExtend + "2", _hi);
            return dict;
        }

        public override object[] GetParameters()
        {
            // Lo comes first and Hi second, matching the order of the two ? marks.
            return new object[] { _lo, _hi };
        }

        public static BetweenExpression Between(string property, object lo, object hi)
        {
            return Between(property, lo, hi, null);
        }

        /// <summary>
        /// Two conditions on the same property with different postfixes get distinct parameter
        /// names. This matters once LogicalExpression merges their maps and keeps only the first
        /// value for a repeated key.
        /// </summary>
        public static BetweenExpression Between(string property, object lo, object hi, string postfix)
        {
            return new BetweenExpression(property, lo, hi, "BETWEEN", postfix);
        }

        public static BetweenExpression NotBetween(string property, object lo, object hi)
        {
            return NotBetween(property, lo, hi, null);
        }

        public static BetweenExpression NotBetween(string property, object lo, object hi, string postfix)
        {
            return new BetweenExpression(property, lo, hi, "NOT BETWEEN", postfix);
        }
    }
}
