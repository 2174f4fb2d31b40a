/*
 * Turns one query item (a property name, an enabled flag, an operator string and values supplied
 * by a subclass) into an ICriterion through the static helpers on QueryUtils. GetCriterion is the
 * entry point: it checks the enabled flag and the operator, then picks one protected builder by
 * matching the operator against the constant names. Each builder reads the abstract value getters
 * it needs and reduces its case where it can, such as a one-element list to Eq/Ne or a half-open
 * range to Ge/Le. A disabled item, an empty operator or a missing value gives null rather than a
 * criterion, so callers must allow for null results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion.QueryItem
{
	/// <summary>
	/// 查询项定义。
	/// </summary>
	public abstract class QueryItem
	{
		/**
		查询项默认支持的操作类型，如果需要定义新的操作类型，需要继承该类。
		 */
		private const string EQ = "eq";
		/// <summary>
		/// GetCriterion compares these names with OrdinalIgnoreCase, so "NE", "Ne" and "ne" all
		/// select the Ne builder.
		/// </summary>
		private const string NE = "ne";
		private const string LT = "lt";
		private const string LE = "le";
		private const string GT = "gt";
		private const string GE = "ge";
		private const string ISNULL = "isNull";
		private const string ISNOTNULL = "isNotNull";
		/// <summary>
		/// Its casing does not matter, because the comparison ignores case, so "in" and "IN" also
		/// reach the In builder.
		/// </summary>
		private const string IN = "In";
		private const string NOTIN = "notIn";
		private const string BETWEEN = "between";
		private const string NOTBETWEEN = "notBetween";

		/// <summary>
		/// 获得属性值，由子类实现，以实现各种类型的值的设置，如Boolean/String/Number/Date等各种类型。
		/// <para>如果查询操作类型是in/notin，getValue将返回null。获得in/notin的列表值，请使用getValueIn来获得。</para>
		/// <para>如果查询操作类型是between/notBetween，getValue将返回null。获得between/notBetween的下限值和上限值，请分别使用getValueLo/getValueHi。</para>
		/// </summary>
		/// <returns></returns>
		public abstract object GetValue();

		/// <summary>
		/// 获得连续值的上限值，由子类实现，以实现各种类型的值的设置，如Boolean/String/Number/Date等各种类型。
		/// <para>只有在查询操作类型operator是between类型时，getValueHi/getValueLo才有意义。其他类型的查询操作不会调用getValueHi/getValueLo。</para>
		/// <para>1、如果getValueHi/getValueLo都获得非空值时，将构造between/notBetween类型的查询条件；</para>
		/// <para>2、如果getValueHi/getValueLo只有一个获得非空值时，将构造ge/le类型的查询条件。</para>
		/// </summary>
		/// <returns></returns>
		public abstract object GetValueHi();

		/// <summary>
		/// 获得连续值的下限值，由子类实现，以实现各种类型的值的设置，如Boolean/String/Number/Date等各种类型。
		/// <para>只有在查询操作类型operator是between类型时，getValueHi/getValueLo才有意义。其他类型的查询操作不会调用getValueHi/getValueLo。</para>
		/// <para>1、如果getValueHi/getValueLo都获得非空值时，将构造between/notBetween类型的查询条件；</para>
		/// <para>2、如果getValueHi/getValueLo只有一个获得非空值时，将构造ge/le类型的查询条件。</para>
		/// </summary>
		/// <returns></returns>
		public abstract object GetValueLo();

		/// <summary>
		/// 返回不确定个的集合值，由子类实现，以实现各种类型的值的设置，如Boolean/String/Number/Date等各种类型。
		/// <para>只有在查询操作类型operator是in/notin类型时，getValueIn才有意义。</para>
		/// <para>如果集合只有一个元素，将直接采用eq/ne操作，构造查询条件。</para>
		/// </summary>
		/// <returns></returns>
		public abstract List<object> GetValueIn();

		/// <summary>
		/// 查询属性名
		/// </summary>
		protected string PropertyName { get; set; }

		/// <summary>
		/// 查询是否有效
		/// </summary>
		protected bool Enable { get; set; }

		/// <summary>
		/// 查询操作类型
		/// </summary>
		protected string Operator { get; set; }

		/// <summary>
		/// 获得属性名
		/// </summary>
		/// <returns></returns>
		public string GetPropertyName()
		{
			return this.PropertyName;
		}

		/// <summary>
		/// 查询是否有效
		/// </summary>
		public bool IsEnabled()
		{
			return this.Enable;
		}

		/// <summary>
		/// 设置查询是否有效
		/// </summary>
		/// <param name="enabled"></param>
		public void SetEnabled(Boolean enabled)
		{
			// When this is false, GetCriterion and every builder return null, whatever the
			// operator or values are.
			this.Enable=enabled;
		}

		/// <summary>
		/// 查询操作类型
		/// </summary>
		/// <returns></returns>
		public string GetOperator()
		{
			return this.Operator;
		}

		/// <summary>
		/// 设置查询操作类型
		/// </summary>
		/// <param name="op"></param>
		public void SetOperator(string op)
		{
			this.Operator=op;
		}

		/// <summary>
		/// 获得查询条件。
		/// </summary>
		/// <returns>如果查询为空，返回null。</returns>
		public ICriterion GetCriterion()
		{
			// Uses a null postfix, which is passed unchanged to whichever QueryUtils helper the
			// operator selects.
			return GetCriterion(null);
		}

		/// <summary>
		/// 获得查询条件。
		/// </summary>
		/// <param name="postfix">后缀</param>
		/// <returns>如果查询条件为空，返回null。</returns>
		public virtual ICriterion GetCriterion(string postfix)
		{
			// The enabled check runs first, so a disabled item returns null even when its operator
			// is unknown and would otherwise throw.
			if(!IsEnabled())
			{
				return null;
			}

			// A null or empty operator means "no condition" and returns null instead of reaching
			// the exception at the end.
			if(string.IsNullOrEmpty(GetOperator()))
			{
				return null;
			}

			// The operators are tested in turn and the first match wins; GetOperator is read again
			// for each test, so it should return the same string throughout.
			if(EQ.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return Eq(postfix);
			}
			else if(NE.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return Ne(postfix);
			}
			else if(LT.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return Lt(postfix);
			}
			else if(LE.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return Le(postfix);
			}
			else if(GT.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return Gt(postfix);
			}
			else if(GE.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return Ge(postfix);
			}
			else if(ISNULL.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return IsNull(postfix);
			}
			else if(ISNOTNULL.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return IsNotNull(postfix);
			}
			else if(IN.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return In(postfix);
			}
			else if(NOTIN.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return NotIn(postfix);
			}
			else if(BETWEEN.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return Between(postfix);
			}
			else if(NOTBETWEEN.Equals(GetOperator(), StringComparison.OrdinalIgnoreCase))
			{
				return NotBetween(postfix);
			}
			else
			{
				// Any other operator text, for example "like", throws a SystemException that
				// quotes the text, so new operators need an override of this method.
				throw new SystemException("不支持该操作类型："+GetOperator()+"。");
			}
		}

		/// <summary>
		/// 构造Eq类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion Eq(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			// A null value means the condition is not set and gives null. GetValue is called again
			// below, so subclasses should return the same value on each call.
			if(GetValue()==null)
			{
				return null;
			}

			// The property name, value and postfix go to QueryUtils unchanged; the other
			// single-value builders follow this same pattern with their own helper.
			return QueryUtils.Eq(GetPropertyName(), GetValue(), postfix);
		}

		/// <summary>
		/// 构造Ne类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion Ne(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			if(GetValue()==null)
			{
				return null;
			}

			return QueryUtils.Ne(GetPropertyName(), GetValue(), postfix);
		}

		/// <summary>
		/// 构造Lt类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion Lt(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			if(GetValue()==null)
			{
				return null;
			}

			return QueryUtils.Lt(GetPropertyName(), GetValue(), postfix);
		}

		/// <summary>
		/// 构造Le类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion Le(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			if(GetValue()==null)
			{
				return null;
			}

			return QueryUtils.Le(GetPropertyName(), GetValue(), postfix);
		}

		/// <summary>
		/// 构造Gt类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion Gt(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			if(GetValue()==null)
			{
				return null;
			}

			return QueryUtils.Gt(GetPropertyName(), GetValue(), postfix);
		}

		/// <summary>
		/// 构造Ge类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion Ge(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			if(GetValue()==null)
			{
				return null;
			}

            return QueryUtils.Ge(GetPropertyName(), GetValue(), postfix);
		}

		/// <summary>
		/// 构造IsNull类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion IsNull(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			// Only the property name is passed here; the postfix argument is not used, and no
			// value getter is read.
			return QueryUtils.IsNull(GetPropertyName());
		}

		/// <summary>
		/// 构造IsNotNull类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion IsNotNull(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			// Like IsNull, this builds its criterion from the property name alone.
			return QueryUtils.IsNotNull(GetPropertyName());
		}

		/// <summary>
		/// 构造In类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion In(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			// An empty list gives null, so an In item with no chosen values adds no condition.
			if(GetValueIn().Count==0)
			{
				return null;
			}
			else if(GetValueIn().Count==1)
			{
				// With one element the list reduces to equality: a list [5] gives
				// QueryUtils.Eq(name, 5, postfix) instead of an In with one member.
				return QueryUtils.Eq(GetPropertyName(), GetValueIn()[0], postfix);
			}

			// QueryUtils.In takes an object array, so the list is converted here; this is reached
			// only with two or more elements.
			object[] c = GetValueIn().ToArray();

			return QueryUtils.In(GetPropertyName(), c, postfix);
		}

		/// <summary>
		/// 构造NotIn类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion NotIn(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			if(GetValueIn().Count==0)
			{
				return null;
			}
			else if(GetValueIn().Count==1)
			{
				// A one-element list reduces to inequality, so [5] gives QueryUtils.Ne(name, 5,
				// postfix).
				return QueryUtils.Ne(GetPropertyName(), GetValueIn()[0], postfix);
			}

			object[] c = GetValueIn().ToArray();

			// Two or more elements reach QueryUtils.NotIn as an array.
			return QueryUtils.NotIn(GetPropertyName(), c, postfix);
		}

		/// <summary>
		/// 构造Between类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion Between(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			// With no bounds at all there is no range to test, so the result is null.
			if(GetValueLo()==null && GetValueHi()==null)
			{
				return null;
			}
			else if(GetValueLo()!=null && GetValueHi()==null)
			{
				// Only the lower bound is set, so the range becomes open above: lo = 10 gives
				// Ge(name, 10), meaning name >= 10.
				return QueryUtils.Ge(GetPropertyName(), GetValueLo(), postfix);
			}
			else if(GetValueLo()==null && GetValueHi()!=null)
			{
				// Only the upper bound is set, so hi = 20 gives Le(name, 20), meaning name <= 20.
				return QueryUtils.Le(GetPropertyName(), GetValueHi(), postfix);
			}

            // Both bounds are set: lo = 10 and hi = 20 give QueryUtils.Between(name, 10, 20,
            // postfix). The getters are passed in lower-then-upper order with no check that lo <=
            // hi.
            return QueryUtils.Between(GetPropertyName(), GetValueLo(), GetValueHi(), postfix);
		}

		/// <summary>
		/// 构造NotBetween类型的查询条件
		/// </summary>
		/// <param name="postfix"></param>
		/// <returns></returns>
		protected ICriterion NotBetween(string postfix)
		{
			if(!IsEnabled())
			{
				return null;
			}

			// Same null handling as Between, but the one-bound cases below map to the opposite
			// comparisons.
			if(GetValueLo()==null && GetValueHi()==null)
			{
				return null;
			}
			else if(GetValueLo()!=null && GetValueHi()==null)
			{
				// With only a lower bound, lo = 10 gives Le(name, 10), meaning name <= 10.
				return QueryUtils.Le(GetPropertyName(), GetValueLo(), postfix);
			}
			else if(GetValueLo()==null && GetValueHi()!=null)
			{
				// With only an upper bound, hi = 20 gives Ge(name, 20), meaning name >= 20.
				return QueryUtils.Ge(GetPropertyName(), GetValueHi(), postfix);
			}

            // Both bounds are set: lo = 10 and hi = 20 give QueryUtils.NotBetween(name, 10, 20,
            // postfix).
            return QueryUtils.NotBetween(GetPropertyName(), GetValueLo(), GetValueHi(), postfix);
		}
	}
}
