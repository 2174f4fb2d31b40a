/*
 * Static shortcuts that forward each call to a factory on SimpleExpression, NullExpression,
 * InExpression, BetweenExpression or LogicalExpression and return its result. The postfix
 * overloads add a suffix to the generated parameter name. This lets two conditions on the same
 * property coexist in QueryCriteria's merged named map, where a repeated key keeps only its first
 * value. The result is usually typed as ICriterion. NotBetween instead returns the concrete
 * BetweenExpression, and Or and And return LogicalExpression.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    public static class QueryUtils
    {
        /// <summary>
        /// 相等 equal
        /// </summary>
        public static ICriterion Eq(string propertyName, object value)
        {
            // Operator "="; for example, Eq("age", 3) renders "age = @age" when no alias applies.
            return SimpleExpression.Eq(propertyName, value);
        }
        /// <summary>
        /// 相等 equal
        /// </summary>
        public static ICriterion Eq(string propertyName, object value, string postfix)
        {
            // The postfix follows the parameter name. Eq("t.age", 3, "_1") renders "t.age =
            // @t_age_1" and uses key "t_age_1" in the named map.
            return SimpleExpression.Eq(propertyName, value, postfix);
        }
        /// <summary>
        /// 不相等 not equal
        /// </summary>
        public static ICriterion Ne(string propertyName, object value)
        {
            // Renders with operator "<>".
            return SimpleExpression.Ne(propertyName, value);
        }
        /// <summary>
        /// 不相等 not equal
        /// </summary>
        public static ICriterion Ne(string propertyName, object value, string postfix)
        {
            return SimpleExpression.Ne(propertyName, value, postfix);
        }
        /// <summary>
        /// 小于 less than
        /// </summary>
        public static ICriterion Lt(string propertyName, object value)
        {
            // Renders with operator "<".
            return SimpleExpression.Lt(propertyName, value);
        }
        /// <summary>
        /// 小于 less than
        /// </summary>
        public static ICriterion Lt(string propertyName, object value, string postfix)
        {
            return SimpleExpression.Lt(propertyName, value, postfix);
        }
        /// <summary>
        /// 小于等于 less than or equal
        /// </summary>
        public static ICriterion Le(string propertyName, object value)
        {
            // Renders with operator "<=".
            return SimpleExpression.Le(propertyName, value);
        }
        /// <summary>
        /// 小于等于 less than or equal
        /// </summary>
        public static ICriterion Le(string propertyName, object value, string postfix)
        {
            return SimpleExpression.Le(propertyName, value, postfix);
        }
        /// <summary>
        /// 大于 great than
        /// </summary>
        public static ICriterion Gt(string propertyName, object value)
        {
            // Renders with operator ">".
            return SimpleExpression.Gt(propertyName, value);
        }
        /// <summary>
        /// 大于 great than
        /// </summary>
        public static ICriterion Gt(string propertyName, object value, string postfix)
        {
            return SimpleExpression.Gt(propertyName, value, postfix);
        }
        /// <summary>
        /// 大于等于 great than or equal
        /// </summary>
        public static ICriterion Ge(string propertyName, object value)
        {
            // Renders with operator ">=".
            return SimpleExpression.Ge(propertyName, value);
        }
        /// <summary>
        /// 大于等于 great than or equal
        /// </summary>
        public static ICriterion Ge(string propertyName, object value, string postfix)
        {
            return SimpleExpression.Ge(propertyName, value, postfix);
        }
        /// <summary>
        /// 模糊匹配
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="value">匹配值</param>
        public static ICriterion Like(string propertyName, object value, LikeMode likeMode = LikeMode.ANYWHERE)
        {
            // The mode defaults to ANYWHERE. The rendered operator is LIKE, and the parameter
            // value becomes the stored value wrapped in percent signs as the mode asks, so with
            // ANYWHERE "abc" becomes "%abc%".
            return SimpleExpression.Like(propertyName, value, likeMode);
        }
        /// <summary>
        /// 模糊匹配
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="value">匹配值</param>
        public static ICriterion Like(string propertyName, object value, string postfix, LikeMode likeMode = LikeMode.ANYWHERE)
        {
            return SimpleExpression.Like(propertyName, value, postfix, likeMode);
        }
        /// <summary>
        /// 模糊不匹配
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="value">匹配值</param>
        public static ICriterion NotLike(string propertyName, object value, LikeMode likeMode)
        {
            // Unlike Like, the mode has no default here and must be passed.
            return SimpleExpression.NotLike(propertyName, value, likeMode);
        }
        /// <summary>
        /// 模糊不匹配
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="value">匹配值</param>
        public static ICriterion NotLike(string propertyName, object value, string postfix, LikeMode likeMode)
        {
            // Same as NotLike above, with the postfix added to the parameter name.
            return SimpleExpression.NotLike(propertyName, value, postfix, likeMode);
        }
        /// <summary>
        /// 属性为null
        /// </summary>
        public static ICriterion IsNull(string propertyName)
        {
            return NullExpression.IsNull(propertyName);
        }
        /// <summary>
        /// 属性不为null
        /// </summary>
        public static ICriterion IsNotNull(string propertyName)
        {
            return NullExpression.IsNotNull(propertyName);
        }
        /// <summary>
        /// 在范围内
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="values">匹配值</param>
        public static ICriterion In(string propertyName, object[] values)
        {
            // Passes the array on as given.
            return InExpression.In(propertyName, values);
        }
        /// <summary>
        /// 在范围内
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="values">匹配值</param>
        public static ICriterion In<T>(string propertyName, IEnumerable<T> values)
        {
            // Cast<object> boxes each element, so a List<int> or List<DateTime> can be passed
            // directly while keeping its order. A null sequence reaches InExpression as a null
            // array, the same as In(name, null).
            if (values != null)
            {
                return InExpression.In(propertyName, values.Cast<object>().ToArray());
            }
            return InExpression.In(propertyName, null);
        }
        /// <summary>
        /// 在范围内
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="values">匹配值</param>
        public static ICriterion In(string propertyName, object[] values, string postfix)
        {
            return InExpression.In(propertyName, values, postfix);
        }
        /// <summary>
        /// 不在范围内
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="values">匹配值</param>
        public static ICriterion NotIn(string propertyName, object[] values)
        {
            // Forwards to the lower-case notIn factory on InExpression.
            return InExpression.notIn(propertyName, values);
        }
        /// <summary>
        /// 不在范围内
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="values">匹配值</param>
        public static ICriterion NotIn(string propertyName, object[] values, string postfix)
        {
            return InExpression.notIn(propertyName, values, postfix);
        }
        /// <summary>
        /// 范围匹配
        /// </summary>
        /// <param name="property">属性名称</param>
        /// <param name="lo">界限低值</param>
        /// <param name="hi">界限高值</param>
        public static ICriterion Between(string property, object lo, object hi)
        {
            // Low and high bounds are passed in that order and are not compared or swapped here.
            return BetweenExpression.Between(property, lo, hi);
        }
        /// <summary>
        /// 范围匹配
        /// </summary>
        /// <param name="property">属性名称</param>
        /// <param name="lo">界限低值</param>
        /// <param name="hi">界限高值</param>
        public static ICriterion Between(string property, object lo, object hi, string postfix)
        {
            return BetweenExpression.Between(property, lo, hi, postfix);
        }
        /// <summary>
        /// 不在范围之内
        /// </summary>
        public static BetweenExpression NotBetween(string property, object lo, object hi)
        {
            // Returns BetweenExpression rather than ICriterion, so callers get the concrete type.
            return BetweenExpression.NotBetween(property, lo, hi);
        }
        /// <summary>
        /// 不在范围之内
        /// </summary>
        public static BetweenExpression NotBetween(string property, object lo, object hi, string postfix)
        {
            return BetweenExpression.NotBetween(property, lo, hi, postfix);
        }
        /// <summary>
        /// or逻辑连接
        /// </summary>
        /// <param name="lhs">左边的条件</param>
        /// <param name="rhs">右边的条件</param>
        public static LogicalExpression Or(ICriterion lhs, ICriterion rhs)
        {
            // QueryCriteria joins its top-level list only with AND, so an OR between two
            // conditions has to be built here and then added as a single condition.
            return LogicalExpression.Or(lhs, rhs);
        }
        /// <summary>
        /// and逻辑连接
        /// </summary>
        /// <param name="lhs">左边的条件</param>
        /// <param name="rhs">右边的条件</param>
        public static LogicalExpression And(ICriterion lhs, ICriterion rhs)
        {
            // Combines two conditions into one LogicalExpression, which can then be added as a
            // single entry or nested inside Or.
            return LogicalExpression.And(lhs, rhs);
        }




    }
}
