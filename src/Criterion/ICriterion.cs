/*
 * A criterion is a query condition that can render itself as query text, with positional or named
 * parameters. Property names can be remapped to aliases. LikeMode says where a pattern may match.
 */
using System;
using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.Core.Criterion.QueryItem;

namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    public interface ICriterion
    {
        void SetPropertyAliasMap(Dictionary<string, String> propertyAliases);

        string ToQueryString();
        string ToQueryString(bool namedParam);

        string ToQueryString(bool namedParam, bool lowercase);

        object[] GetParameters();

        Dictionary<string, object> GetNamedParametersMap();

    }

    /// <summary>
    /// To search for 'hel%' OR 'he_l_o' use START or EXACT, END or ANYWHERE
    /// </summary>
    public enum LikeMode
    {
        EXACT,
        START,
        END,
        /// <summary>
        /// ANYWHERE lets the value match at any position in the text. StringQueryItem uses it for
        /// both like and notLike.
        /// </summary>
        ANYWHERE
    }
}
