/*
 * Represents one comparison of a property with a single value, used for equality, ordering and
 * LIKE tests. Instances come only from the static factories, which fix the operator text.
 * ToQueryString writes "alias op @name" or "alias op ?". GetNamedParametersMap and GetParameters
 * supply the matching value under the same derived name. The alias comes from the base class, so
 * it reflects whatever alias map QueryCriteria pushed in before rendering.
 */
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using System.Collections.Generic;
using System.Text;
namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    /// <summary>
    /// 简单表达式，用来构建=、!=、>=、>、<=、<、Like、Not Like
    /// </summary>
    public sealed class SimpleExpression : AbstractCriterion
    {
        /// <summary>
        /// Fixed type-name string that no method here reads.
        /// </summary>
        public string _JavaType = "com.neuxa.springbreeze.core.criterion.SimpleExpression";
        private object _value;
        private string _op;
        /// <summary>
        /// Optional suffix added to the parameter name. Null means no suffix.
        /// </summary>
        private string _postfix;
        private LikeMode _matchMode;
        /// <summary>
        /// LIKE 值的格式, 依 LikeMode 的顺序: EXACT, START, END, ANYWHERE
        /// </summary>
        private static readonly string[] likeFormats = { "{0}", "{0}%", "%{0}", "%{0}%" };

        public object value
        { get { return _value; } set { _value = value; } }
        public string op
        { get { return _op; } set { _op = value; } }
        public LikeMode MatchMode
        { get { return _matchMode; } set { _matchMode = value; } }

        /// <summary>
        /// Private, so the operator is always one of the strings the factories pass.
        /// </summary>
        private SimpleExpression(string propertyName, object value, string op, string postfix, LikeMode likeMode = LikeMode.ANYWHERE) : base(propertyName)
        {
            this._value = value;
            this._op = op;
            this._postfix = postfix;
            this._matchMode = likeMode;
        }
        public override Dictionary<string, object> GetNamedParametersMap()
        {
            string alias = this.GetPropertyAlias();
            // Dots would break a parameter name, so "t.name" becomes "t_name". This must match the
            // rewrite in ToQueryString, or the text and the map would name different parameters.
            alias = alias.Replace(".", "_");
            alias = alias + ((this._postfix == null) ? "" : this._postfix);
            Dictionary<string, object> map = new Dictionary<string, object>(1);
            // The operator is compared after upper-casing, so the check does not depend on how the
            // factories spelled it.
            if ("LIKE".Equals(this._op.ToUpper()) || "NOT LIKE".Equals(this._op.ToUpper()))
            {
                // Wraps the value as the match mode asks: ANYWHERE makes "abc" "%abc%", START
                // "abc%", END "%abc", EXACT "abc". A null value formats as empty.
                string value = string.Format(likeFormats[(int)this._matchMode], this._value);
                map.Add(alias, value);
            }
            else
            {
                // Non-LIKE values are passed through as given, including null.
                map.Add(alias, this._value);
            }
            return map;
        }

        /// <summary>
        /// Same value rule as the named map, returned as a one-item array for positional "?"
        /// placeholders.
        /// </summary>
        public override object[] GetParameters()
        {
            if ("LIKE".Equals(this._op.ToUpper()) || "NOT LIKE".Equals(this._op.ToUpper()))
            {
                string value = string.Format(likeFormats[(int)this._matchMode], this._value);
                return new object[] { value };
            }
            return new object[] { this._value };
        }

        public override string ToQueryString()
        {
            return this.ToQueryString(true, true);
        }

        public override string ToQueryString(bool namedParam)
        {
            return this.ToQueryString(namedParam, true);
        }

        public override string ToQueryString(bool namedParam, bool lowercase)
        {
            string alias = this.GetPropertyAlias();
            // Only the output is lowered; the stored operator keeps its case for the LIKE checks.
            string op = this._op;
            if (lowercase)
            {
                op = op.ToLowerInvariant();
            }
            StringBuilder buf = new StringBuilder();
            buf.Append(alias);
            buf.Append(" ");
            buf.Append(op);
            if (namedParam)
            {
                // The left side keeps the dotted alias; only the parameter name after "@" gets
                // underscores and the postfix.
                alias = alias.Replace(".", "_");
                buf.Append(" @");
                buf.Append(alias);
                if (this._postfix != null)
                {
                    buf.Append(this._postfix);
                }
            }
            else
            {
                buf.Append(" ?");
            }
            return buf.ToString();
        }
        #region constructor
        /// <summary>
        /// The short overloads pass a null postfix and the ANYWHERE mode; only Like and NotLike use
        /// the caller's mode.
        /// </summary>
        public static SimpleExpression Eq(string propertyName, object value)
        {
            return Eq(propertyName, value, null);
        }
        public static SimpleExpression Eq(string propertyName, object value, string postfix)
        {
            return new SimpleExpression(propertyName, value, "=", postfix, LikeMode.ANYWHERE);
        }
        public static SimpleExpression Ne(string propertyName, object value)
        {
            return Ne(propertyName, value, null);
        }
        public static SimpleExpression Ne(string propertyName, object value, string postfix)
        {
            return new SimpleExpression(propertyName, value, "<>", postfix, LikeMode.ANYWHERE);
        }
        public static SimpleExpression Lt(string propertyName, object value)
        {
            return Lt(propertyName, value, null);
        }
        public static SimpleExpression Lt(string propertyName, object value, string postfix)
        {
            return new SimpleExpression(propertyName, value, "<", postfix, LikeMode.ANYWHERE);
        }
        public static SimpleExpression Le(string propertyName, object value)
        {
            return Le(propertyName, value, null);
        }
        public static SimpleExpression Le(string propertyName, object value, string postfix)
        {
            return new SimpleExpression(propertyName, value, "<=", postfix, LikeMode.ANYWHERE);
        }
        public static SimpleExpression Gt(string propertyName, object value)
        {
            return Gt(propertyName, value, null);
        }
        public static SimpleExpression Gt(string propertyName, object value, string postfix)
        {
            return new SimpleExpression(propertyName, value, ">", postfix, LikeMode.ANYWHERE);
        }
        public static SimpleExpression Ge(string propertyName, object value)
        {
            return Ge(propertyName, value, null);
        }
        public static SimpleExpression Ge(string propertyName, object value, string postfix)
        {
            return new SimpleExpression(propertyName, value, ">=", postfix, LikeMode.ANYWHERE);
        }
        public static SimpleExpression Like(string propertyName, object value, LikeMode likeMode)
        {
            return Like(propertyName, value, null, likeMode);
        }
        public static SimpleExpression Like(string propertyName, object value, string postfix, LikeMode likeMode)
        {
            return new SimpleExpression(propertyName, value, "LIKE", postfix, likeMode);
        }
        public static SimpleExpression NotLike(string propertyName, object value, LikeMode likeMode)
        {
            return NotLike(propertyName, value, null, likeMode);
        }
        public static SimpleExpression NotLike(string propertyName, object value, string postfix, LikeMode likeMode)
        {
            return new SimpleExpression(propertyName, value, "NOT LIKE", postfix, likeMode);
        }
        #endregion
    }
}
