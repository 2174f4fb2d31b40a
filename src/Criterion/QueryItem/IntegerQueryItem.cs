/*
 * Typed form item for int values. It holds a single value, a high and a low bound, and a list for
 * in-tests, and returns each one boxed as object through the QueryItem overrides, so callers can
 * read it without knowing its type. The constructors set PropertyName, Enable and Operator on the
 * base class. Enable defaults to true and Operator to null when they are not given.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion.QueryItem
{
    /// <summary>
    ///  单个查询条件，用于构建表单查询条件，从查询对象获取相关数据或构建SQL Where Statement
    ///  propertyName的值存放查询对象的属性名称，当值为序列或数组时，必须与查询对象的属性一一对应
    /// </summary>
    public class IntegerQueryItem : QueryItem
    {
        public IntegerQueryItem(string propertyName)
        {
            this.PropertyName = propertyName;
            this.Enable = true;
            this.Operator = null;
        }

        public IntegerQueryItem(string propertyName, bool enabled)
        {
            this.PropertyName = propertyName;
            this.Enable = enabled;
            this.Operator = null;
        }

        public IntegerQueryItem(string propertyName, string op)
        {
            this.PropertyName = propertyName;
            this.Enable = true;
            this.Operator = op;
        }

        public IntegerQueryItem(string propertyName, bool enabled, string op)
        {
            this.PropertyName = propertyName;
            this.Enable = enabled;
            this.Operator = op;
        }

        /// <summary>
        /// A value that is never set holds 0, and its getter returns a boxed 0, never null. Bounds
        /// that are never set are null, so a range with one bound stays one-sided.
        /// </summary>
        private int value;
        private int? valueHi;
        private int? valueLo;
        private List<int> valueIn = new List<int>();

        public override Object GetValue()
        {
            return value;
        }

        public void setValue(int value)
        {
            this.value = value;
        }

        public override Object GetValueHi()
        {
            return valueHi;
        }

        public void setValueHi(int valueHi)
        {
            this.valueHi = valueHi;
        }

        public override Object GetValueLo()
        {
            return valueLo;
        }

        public void setValueLo(int valueLo)
        {
            this.valueLo = valueLo;
        }

        /// <summary>
        /// Returns a new list of boxed values on each call, so editing it does not change this
        /// item. If setValueIn was given null, this throws ArgumentNullException.
        /// </summary>
        public override List<Object> GetValueIn()
        {

            return valueIn.Cast<object>().ToList();
        }

        public void setValueIn(List<int> values)
        {
            // Stores the caller's list without copying it, so later changes to that list show
            // through.
            valueIn = values;
        }


    }
}
