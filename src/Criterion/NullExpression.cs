/*
 * Renders a unary null check on one property: callers get instances only through IsNull or
 * IsNotNull, which fix the operator text, and ToQueryString appends that operator to the property
 * alias. No values are bound, so both parameter accessors return empty collections.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    public class NullExpression : AbstractCriterion
    {
        /// <summary>
        /// Operator text fixed by the factories; the Op setter can replace it, and a null value
        /// makes lowercasing throw.
        /// </summary>
        private string _op;

        public String Op
        {
            get { return _op; }
            set { _op = value; }
        }

        public String _JavaType = "com.neuxa.springbreeze.core.criterion.NullExpression";

        private NullExpression(string propertyName, string op)
            : base(propertyName)
        {
            _op = op;
        }

        public override Dictionary<string, object> GetNamedParametersMap()
        {
            return new Dictionary<string, object>(0);
        }

        public override object[] GetParameters()
        {
            return new object[0];
        }

        /// <summary>
        /// With both flags true, an alias of "age" from IsNull renders as "age is null".
        /// </summary>
        public override string ToQueryString()
        {
            return ToQueryString(true, true);
        }

        public override string ToQueryString(bool namedParam)
        {
            return ToQueryString(namedParam, true);
        }

        /// <summary>
        /// namedParam does not change the output, since there are no parameters to name.
        /// </summary>
        public override string ToQueryString(bool namedParam, bool lowercase)
        {
            string propStr = GetPropertyAlias();
            string operStr = _op;
            if (lowercase)
            {
                // Invariant casing, so the text does not follow the current culture (the Turkish I).
                operStr = operStr.ToLowerInvariant();
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(propStr);
            sb.Append(" ");
            sb.Append(operStr);
            return sb.ToString();
        }

        public static NullExpression IsNull(string propertyName)
        {
            return new NullExpression(propertyName, "IS NULL");
        }

        public static NullExpression IsNotNull(string propertyName)
        {
            return new NullExpression(propertyName, "IS NOT NULL");
        }

    }
}
