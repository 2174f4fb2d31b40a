/*
 * Joins two criteria with AND or OR into a binary tree, so nested And and Or calls build compound
 * WHERE conditions. When the text is rendered, a node passes its own alias map to both children
 * before asking each for its text, so a map set on the root reaches every leaf. Parameter
 * collection does not pass the map down, so GetNamedParametersMap builds keys from whichever map
 * each child last received. Rendering the text first keeps the keys and the placeholders in step.
 * OR nodes wrap themselves in parentheses and AND nodes do not, so an OR stays grouped inside an
 * AND.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    public class LogicalExpression : ICriterion
    {

        /// <summary>
        /// Both children must be non-null, because every method here calls into both.
        /// </summary>
        private ICriterion _lhs;  // 左子表达式

        private ICriterion _rhs;  // 右子表达式
        /// <summary>
        ///  逻辑运算符 包含OR ,AND 类型;
        /// </summary>
        private string _op;


        /// <summary>
        /// This map is held only to be handed to both children during ToQueryString; the node has
        /// no property of its own.
        /// </summary>
        private Dictionary<string, string> _propertyAliasMap;

        public string _JavaType = "com.neuxa.springbreeze.core.criterion.LogicalExpression";

        public ICriterion Lhs
        {
            set
            {
                this._lhs = value;
            }
            get
            {
                return this._lhs;
            }
        }

        public ICriterion Rhs
        {
            set
            {
                this._rhs = value;
            }
            get
            {
                return this._rhs;
            }
        }

        public string Op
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

        public Dictionary<string, string> PropertyAliasMap {

            set { this._propertyAliasMap = value; }
            get {
                return this._propertyAliasMap;
            }
        }


        private LogicalExpression(ICriterion lhs, ICriterion rhs, string op)
        {
            _lhs = lhs;
            _rhs = rhs;
            _op = op;
        }

        public void SetPropertyAliasMap(Dictionary<string, string> propertyAliases)
        {
            this._propertyAliasMap = propertyAliases;
        }

        public Dictionary<string, object> GetNamedParametersMap()
        {
            // Left keys go in first, and a right key that is already present is skipped, so when
            // both sides use the same parameter name the left value wins. Example: two BETWEEN
            // conditions on price with no postfixes give price1 and price2 from the left side
            // only.
            Dictionary<string, object> map = new Dictionary<string, object>();

            foreach (var kv in _lhs.GetNamedParametersMap())
            {
                map.Add(kv.Key, kv.Value);
            }

            foreach (var kv in _rhs.GetNamedParametersMap())
            {
                if (!map.ContainsKey(kv.Key))
                {
                    map.Add(kv.Key, kv.Value);
                }
            }
            return map;
        }
        /// <summary>
        /// 获取匿名方式的参数
        /// </summary>
        /// <returns></returns>
        public object[] GetParameters()
        {
            // Left values come before right values, the same order in which their ? marks appear
            // in the text. Each child must return a non-null array, because ToList on null throws
            // and the base class GetParameters returns null.
            List<Object> list = _lhs.GetParameters().ToList();
            list.AddRange(_rhs.GetParameters().ToList());

            return list.ToArray();
        }

        /// <summary>
        /// 获取命名参数方式的查询语句
        /// </summary>
        /// <returns>查询字符串</returns>
        public string ToQueryString()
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
        public string ToQueryString(bool namedParam)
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
        public string ToQueryString(bool namedParam, bool lowercase)
        {
            // op is lower-cased for output, but the OR test below ignores case, so parentheses are
            // added whether or not lowercase is set.
            string op = this._op;
            if (lowercase)
            {
                op = op.ToLower();
            }
            StringBuilder sb = new StringBuilder();
            if ("OR".Equals(op, StringComparison.OrdinalIgnoreCase))
            {
                sb.Append("(");
            }

            // The map is set on each child just before it renders, so a nested LogicalExpression
            // passes the same map one level further down. Example: Or of a BETWEEN on price and an
            // IN on name with one value gives "(price between @price1 and @price2 or name in
            // (@name1))".
            _lhs.SetPropertyAliasMap(_propertyAliasMap);
            sb.Append(_lhs.ToQueryString(namedParam, lowercase));
            sb.Append(" ");
            sb.Append(op);
            sb.Append(" ");
            _rhs.SetPropertyAliasMap(_propertyAliasMap);
            sb.Append(_rhs.ToQueryString(namedParam, lowercase));
            if ("OR".Equals(op, StringComparison.OrdinalIgnoreCase))
            {
                sb.Append(")");
            }
            return sb.ToString();
        }

        public static LogicalExpression Or(ICriterion lhs, ICriterion rhs)
        {
            return new LogicalExpression(lhs, rhs, "OR");
        }

        public static LogicalExpression And(ICriterion lhs, ICriterion rhs)
        {
            return new LogicalExpression(lhs, rhs, "AND");
        }
    }
}
