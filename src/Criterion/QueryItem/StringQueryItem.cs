/*
 * Holds the values of a condition on a text field and turns them into a query criterion.
 * GetCriterion returns null for a disabled item. It sends the operators like and notLike to Like
 * and NotLike, which match or exclude the single value anywhere in the text. Every other operator
 * goes to the base class. The hi, lo and in-list values are only stored here and handed out
 * through the overridden getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion.QueryItem
{
    public class StringQueryItem : QueryItem 
    {
        private string value;
        private string valueHi;
        private string valueLo;
        /// <summary>
        /// Starts empty, so GetValueIn returns an empty list rather than failing when setValueIn
        /// was never called.
        /// </summary>
        private List<string> valueIn = new List<string>();

        /// <summary>
        /// Both constants are compared with the operator ignoring case, so "LIKE" or "NOTLIKE"
        /// choose the same branches.
        /// </summary>
        private const string LIKE = "like";
        private const string NOTLIKE = "notLike";


        /// <summary>
        /// With no operator given, Operator is null, so an enabled item built this way always falls
        /// through to the base class's criterion.
        /// </summary>
        public StringQueryItem(string propertyName)
        {
            this.PropertyName = propertyName;
            this.Enable = true;
            this.Operator = null;
        }

        public StringQueryItem(string propertyName, bool enabled)
        {
            this.PropertyName = propertyName;
            this.Enable = enabled;
            this.Operator = null;
        }

        public StringQueryItem(string propertyName, string op)
        {
            this.PropertyName = propertyName;
            this.Enable = true;
            this.Operator = op;
        }

        public StringQueryItem(string propertyName, bool enabled, string op)
        {
            this.PropertyName = propertyName;
            this.Enable = enabled;
            this.Operator = op;
        }

        public override object GetValue()
        {
            return value;
        }

        public void setValue(string value)
        {
            this.value = value;
        }

        public override object GetValueHi()
        {
            return valueHi;
        }

        public void setValueHi(string valueHi)
        {
            this.valueHi = valueHi;
        }

        public override object GetValueLo()
        {
            return valueLo;
        }

        public void setValueLo(string valueLo)
        {
            this.valueLo = valueLo;
        }

        public override List<object> GetValueIn()
        {
            // Builds a new object list on every call, so edits to the result do not change the
            // stored values.
            return valueIn.Cast<object>().ToList();
        }

        public void setValueIn(List<string> values)
        {
            // Keeps the caller's list itself, so later changes by the caller show here. A null
            // argument makes GetValueIn throw, because Cast rejects a null source.
            valueIn = values;
        }

        public override ICriterion GetCriterion(string postfix)
        {
            if (!IsEnabled())
            {
                return null;
            }

            if (LIKE.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
            {
                return Like(postfix);
            }
            else if (NOTLIKE.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
            {
                return NotLike(postfix);
            }

            return base.GetCriterion(postfix);
        }

        protected ICriterion Like(string postfix)
        {
            if (!IsEnabled())
            {
                return null;
            }

            // A null value yields no criterion at all. An empty string is not null and still
            // reaches QueryUtils.
            if (GetValue() == null)
            {
                return null;
            }

            return QueryUtils.Like(GetPropertyName(), GetValue(), postfix, LikeMode.ANYWHERE);
        }

        protected ICriterion NotLike(string postfix)
        {
            if (!IsEnabled())
            {
                return null;
            }

            if (GetValue() == null)
            {
                return null;
            }

            return QueryUtils.NotLike(GetPropertyName(), GetValue(), postfix, LikeMode.ANYWHERE);
        }
    }
}
