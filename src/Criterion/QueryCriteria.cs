/*
 * Collects conditions and ORDER BY terms and turns them into one query text plus the values for
 * its placeholders. Callers add conditions with Add or AddIfNotNull and sort terms with AddOrder,
 * then call ToQueryString for the text. They then call GetNamedParametersMap, GetSqlParameters or
 * GetParameters for the values. The alias map reaches the conditions only inside ToQueryString,
 * which pushes it into each one before rendering it; the parameter methods never pass it
 * themselves. Conditions are always joined with AND at this level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    public class QueryCriteria : ICriterion
    {
        public string _JavaType = "com.neuxa.springbreeze.core.criterion.QueryCriteria";

        public QueryCriteria()
        {
        }

        /// <summary>
        /// A null array keeps the empty list. A non-null array is copied into a new list, so later
        /// changes to the array do not reach this object.
        /// </summary>
        public QueryCriteria(params ICriterion[] criterions)
        {
            if (criterions != null)
            {
                this._criterionList = criterions.ToList();
            }
        }

        public int MaxResults { get; set; }
        private List<ICriterion> _criterionList = new List<ICriterion>();
        private List<Order> _orderList = new List<Order>();
        private List<Field> selectFields = new List<Field>();
        public List<ICriterion> Criterions { get { return _criterionList; } set { _criterionList = value; } }
        public List<Order> Orders { get { return _orderList; } set { _orderList = value; } }
        public List<Field> Fields
        {
            get { return this.selectFields; }
            set { this.selectFields = value; }
        }
        /// <summary>
        /// Stays null until SetPropertyAliasMap is called. A null map is handed on as is, and Order
        /// then renders raw property names.
        /// </summary>
        private Dictionary<string, string> _propertyAliasMap;
        /// <summary>
        /// Merges each condition's map in list order, skipping null keys and keys already present,
        /// so the first value wins. For example, Eq("age", 1) and Gt("age", 5) both produce key
        /// "age", and the map keeps 1. A postfix on one of them keeps both.
        /// </summary>
        public Dictionary<string, object> GetNamedParametersMap()
        {
            Dictionary<string, object> map = new Dictionary<string, object>();
            foreach (ICriterion criterion in this._criterionList)
            {
                foreach (KeyValuePair<string, object> entry in criterion.GetNamedParametersMap())
                {
                    if (entry.Key != null && !map.ContainsKey(entry.Key))
                    {
                        map.Add(entry.Key, entry.Value);
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// Each name becomes a Field with only its name set. A null array adds nothing.
        /// </summary>
        public void AddFidlds(params string[] fieldNames)
        {
            if (fieldNames != null)
            {
                foreach (string name in fieldNames)
                {
                    Fields.Add(new Field(name));
                }
            }
        }

        /// <summary>
        /// Values in condition order, matching the "?" placeholders written by
        /// ToQueryString(false). Unlike the named map, duplicates are kept here.
        /// </summary>
        public object[] GetParameters()
        {
            List<object> parameters = new List<object>();
            foreach (ICriterion criterion in this._criterionList)
            {
                parameters.AddRange(criterion.GetParameters());
            }
            return parameters.ToArray();
        }
        /// <summary>
        /// Builds one SqlParameter per merged entry, so the first-wins rule of
        /// GetNamedParametersMap also holds here.
        /// </summary>
        internal SqlParameter[] GetSqlParameters()
        {
            Dictionary<string, object> namedParametersMap = GetNamedParametersMap();
            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            foreach (KeyValuePair<string, object> entry in namedParametersMap)
            {
                SqlParameter sqlParameter = new SqlParameter(entry.Key, entry.Value);
                sqlParameters.Add(sqlParameter);
            }
            return sqlParameters.ToArray();
        }

        public void SetPropertyAliasMap(Dictionary<string, string> propertyAliases)
        {
            this._propertyAliasMap = propertyAliases;
        }

        public bool HasCriterions()
        {
            return this._criterionList.Count > 0;
        }

        public QueryCriteria Add(ICriterion criterion)
        {
            // A null condition is accepted here but throws a NullReferenceException once
            // ToQueryString reaches it.
            this._criterionList.Add(criterion);
            return this;
        }

        public QueryCriteria AddIfNotNull(ICriterion criterion)
        {
            if (criterion != null)
            {
                this._criterionList.Add(criterion);
            }
            return this;
        }

        public QueryCriteria AddOrder(Order order)
        {
            this._orderList.Add(order);
            return this;
        }

        /// <summary>
        /// Replaces the list instead of clearing it, so a list read earlier through Orders keeps
        /// its items.
        /// </summary>
        public QueryCriteria RemoveAllOrders()
        {
            this._orderList = new List<Order>();
            return this;
        }

        public string ToQueryString()
        {
            // The default form writes named parameters and lowercase keywords.
            return ToQueryString(true, true);
        }

        public string ToQueryString(bool namedParam)
        {

            return ToQueryString(namedParam, true);
        }

        public string ToQueryString(bool namedParam, bool lowercase)
        {
            string conj = "AND";
            if (lowercase)
            {
                conj = conj.ToLower();
            }
            StringBuilder res = new StringBuilder();
            int count = 1;
            int size = this._criterionList.Count;
            foreach (ICriterion criterion in this._criterionList)
            {
                criterion.SetPropertyAliasMap(this._propertyAliasMap);
                res.Append(criterion.ToQueryString(namedParam, lowercase));
                // Post-increment compares the old count. With three conditions, 1<3 and 2<3 add "
                // and ", but 3<3 does not, so the conjunction appears only between items.
                if (count++ < size)
                {
                    res.Append(" ");
                    res.Append(conj);
                    res.Append(" ");
                }
            }
            if (this._orderList.Count > 0)
            {
                string orderBy = "ORDER BY";
                if (lowercase)
                {
                    orderBy = orderBy.ToLower();
                }
                // A space is added only when conditions came before. With no conditions the text
                // starts with "order by"; with neither conditions nor orders it is empty.
                if (res.Length > 0) res.Append(" ");
                res.Append(orderBy);
                res.Append(" ");

                count = 1;
                size = this._orderList.Count;
                foreach (Order order in this._orderList)
                {
                    res.Append(order.ToQueryString(this._propertyAliasMap, lowercase));
                    if (count++ < size)
                    {
                        res.Append(", ");
                    }
                }
            }
            return res.ToString();
        }
    }
}
