/*
 * Builds an SQL membership condition, "alias IN (...)" or "alias NOT IN (...)", over an array of
 * values for one property. The private constructor is reached only through the In and notIn
 * factories. ToQueryString writes one placeholder per value, either named or as ?, and
 * GetParameters returns the same array, so anonymous marks bind by position. The keys from
 * GetNamedParametersMap carry the leading @.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    public class InExpression : AbstractCriterion
    {

        private object[] values;

        private string op;

        private string postfix;

        public string _JavaType = "com.neuxa.springbreeze.core.criterion.InExpression";

        public object[] Values
        {
            set { this.values = value; }
            get { return this.values; }
        }

        public string Op
        {
            set { this.op = value; }
            get { return this.op; }
        }

        public string Postfix
        {
            set { this.postfix = value; }
            get { return this.postfix; }
        }

        /// <summary>
        /// values is stored as given, not copied, so later changes to the caller's array show up in
        /// the query and the parameters. It must not be null, because ToQueryString and
        /// GetNamedParametersMap read its Length.
        /// </summary>
        private InExpression(string propertyName, object[] values, string op, string postfix) : base(propertyName)
        {
            this.values = values;
            this.op = op;
            this.postfix = postfix;
        }

        public override Dictionary<string, object> GetNamedParametersMap()
        {
            string propertyAlias = GetPropertyAlias();

            propertyAlias = propertyAlias.Replace(".", "_");
            var dict = new Dictionary<string, object>();
            // Names are numbered from 1 in array order, the same numbering ToQueryString uses, so
            // each value is stored under the name of its placeholder.
            for (int i = 0; i < values.Length; i++)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("@").Append(propertyAlias += postfix).Append(i + 1);
                dict.Add(sb.ToString(), values[i]);
            }
            return dict;
        }
        public override object[] GetParameters()
        {
            // Returns the stored array itself, not a copy. Its order matches the ? marks.
            return values;
        }

        /// <summary>
        /// 获取命名参数方式的查询语句
        /// </summary>
        /// <returns>查询字符串</returns>
        public override string ToQueryString()
        {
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
            // The alias keeps its dots in the column part; they are replaced only in the
            // placeholder names further down.
            string propertyAlias = GetPropertyAlias();
            string op = this.op;
            // Only the operator is lower-cased, because the text has no other keyword.
            if (lowercase)
            {
                op = op.ToLowerInvariant();
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(propertyAlias);
            sb.Append(" ");
            sb.Append(op);
            sb.Append(" ");

            // An empty values array yields "alias in ()" in both branches.
            if (namedParam)
            {
                sb.Append("(");
                propertyAlias = propertyAlias.Replace(".", "_");
                for (int i = 0; i < values.Length; i++)
                {
                    if (i != 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append("@").Append(propertyAlias += postfix).Append(i + 1);
                }
                sb.Append(")");
            }
            else {
                // In the anonymous form, three values give "(?,?,?)", with commas only between the
                // marks.
                sb.Append("(");
                for (int i = 0; i < values.Length; i++)
                {
                    sb.Append("?");
                    if (i < values.Length - 1)
                    {
                        sb.Append(",");
                    }
                }
                sb.Append(")");
            }
            return sb.ToString();
        }


        public static InExpression In(string propertyName, object[] values)
        {
            return In(propertyName, values, null);
        }

        /// <summary>
        /// A null postfix adds nothing to the placeholder names, because string concatenation
        /// treats null as empty.
        /// </summary>
        public static InExpression In(string propertyName, object[] values, string postfix)
        {
            return new InExpression(propertyName, values, "IN", postfix);
        }

        public static InExpression notIn(string propertyName, object[] values)
        {
            return notIn(propertyName, values, null);
        }

        public static InExpression notIn(string propertyName, object[] values, string postfix)
        {
            return new InExpression(propertyName, values, "NOT IN", postfix);
        }
    }
}
