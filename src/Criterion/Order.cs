/*
 * Renders one ORDER BY term: a column name, optionally swapped for an alias, followed by ASC or
 * DESC. The constructor is private, so instances come only from the asc and desc factories, and
 * QueryCriteria joins the rendered terms with commas.
 */
using System.Collections.Generic;
using System.Text;
namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    public class Order : AbstractCriterion
    {
        private Order(string orderBy, bool asc)
        {
            this._asc = asc;
            this._orderBy = orderBy;
        }
        /// <summary>
        /// Fixed type-name string that no method here reads.
        /// </summary>
        public string _JavaType = "com.neuxa.springbreeze.core.criterion.Order";
        private bool _asc = true;
        private string _orderBy;
        public bool Asc
        { get { return _asc; } set { _asc = value; } }
        public string OrderBy
        { get { return _orderBy; } set { _orderBy = value; } }

        public bool IsAsc()
        {
            return _asc;
        }
        public string GetOrderBy()
        {
            return _orderBy;
        }
        public string ToQueryString(Dictionary<string, string> mapping, bool lowercase)
        {
            string ascStr = IsAsc() ? "ASC" : "DESC";
            if (lowercase)
            {
                ascStr = ascStr.ToLower();
            }
            StringBuilder queryString = new StringBuilder();
            // Falls back to the raw name when the map is null, lacks the key, or maps it to null.
            // For example, name "age" with map {age: "t.age"} and lowercase true gives "t.age
            // asc".
            if (mapping == null || !mapping.ContainsKey(this._orderBy) || mapping[this._orderBy] == null)
            {
                queryString.Append(this._orderBy);
            }
            else
            {
                queryString.Append(mapping[this._orderBy]);
            }
            queryString.Append(" ");
            queryString.Append(ascStr);
            return queryString.ToString();
        }
        public override string ToQueryString()
        {
            return ToQueryString(true, true);
        }
        public override string ToQueryString(bool namedParam)
        {
            return ToQueryString(namedParam, true);
        }
        public override string ToQueryString(bool namedParam, bool lowercase)
        {
            return ToQueryString(null, lowercase);
        }
        public static Order asc(string orderBy)
        {
            return new Order(orderBy, true);
        }
        public static Order desc(string orderBy)
        {
            return new Order(orderBy, false);
        }
    }
}
