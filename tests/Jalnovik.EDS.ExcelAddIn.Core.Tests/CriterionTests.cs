/*
 * Checks how QueryCriteria renders conditions and orders in two forms and collects their values.
 * By default keywords are lowercase with named @ parameters; ToQueryString(false, false) gives
 * uppercase keywords with ? placeholders. Values come both as an ordered list and as a
 * name-to-value map. The other tests check how each QueryItem turns its operator name and values
 * into a condition, or into null when it has nothing to add.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Jalnovik.EDS.ExcelAddIn.Core.Criterion;
using Jalnovik.EDS.ExcelAddIn.Core.Criterion.QueryItem;
using Xunit;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    public class CriterionTests
    {
        [Fact]
        public void QueryCriteriaRendersConditionsOrdersAndParameters()
        {
            var criteria = new QueryCriteria();
            // Add and AddOrder return the criteria itself, which lets the calls be chained.
            criteria.Add(QueryUtils.Eq("t.name", "bob"))
                .Add(QueryUtils.Like("title", "abc"))
                .Add(QueryUtils.In("id", new object[] { 1, 2 }))
                .Add(QueryUtils.Between("price", 10, 20))
                .Add(QueryUtils.IsNull("deleted"))
                .Add(QueryUtils.Or(QueryUtils.Eq("a", 1), QueryUtils.Gt("b", 2)))
                .AddOrder(Order.desc("age"));
            // The alias map is set after the conditions and orders are added, yet still applies to
            // them: title becomes t.title and age becomes t.age, while names without an alias,
            // such as id, stay as given.
            criteria.SetPropertyAliasMap(new Dictionary<string, string> { { "title", "t.title" }, { "age", "t.age" } });

            // Parameter names come from the rendered name with '.' turned into '_': t.title gives
            // @t_title. In numbers its values from 1 (@id1,@id2), between gives @price1 and
            // @price2, and only the Or group gets parentheses.
            Assert.Equal("t.name = @t_name and t.title like @t_title and id in (@id1,@id2) and price between @price1 and @price2"
                + " and deleted is null and (a = @a or b > @b) order by t.age desc", criteria.ToQueryString());
            // In this form the expected text keeps the lowercase "and" inside BETWEEN while every
            // joining AND is uppercase.
            Assert.Equal("t.name = ? AND t.title LIKE ? AND id IN (?,?) AND price BETWEEN ? and ?"
                + " AND deleted IS NULL AND (a = ? OR b > ?) ORDER BY t.age DESC", criteria.ToQueryString(false, false));
            // Map keys drop the @ except for In values, which keep it (@id1). Like's default mode
            // wraps the value as %abc%, and IsNull adds no entry.
            Assert.Equal(new Dictionary<string, object>
            {
                { "t_name", "bob" }, { "t_title", "%abc%" }, { "@id1", 1 }, { "@id2", 2 },
                { "price1", 10 }, { "price2", 20 }, { "a", 1 }, { "b", 2 }
            }, criteria.GetNamedParametersMap());
            // Values follow condition order, so the Or group's 1 and 2 come last.
            Assert.Equal(new object[] { "bob", "%abc%", 1, 2, 10, 20, 1, 2 }, criteria.GetParameters());
        }

        [Fact]
        public void QueryCriteriaRules()
        {
            // 参数名相同时取第一个值, 后缀可以保留两个
            var shared = new QueryCriteria(QueryUtils.Eq("age", 1), QueryUtils.Gt("age", 5));
            Assert.Equal(new Dictionary<string, object> { { "age", 1 } }, shared.GetNamedParametersMap());
            // The postfix goes on the parameter name only; the column stays age.
            var postfixed = new QueryCriteria(QueryUtils.Eq("age", 1), QueryUtils.Gt("age", 5, "_2"));
            Assert.Equal("age = @age and age > @age_2", postfixed.ToQueryString());
            Assert.Equal(new Dictionary<string, object> { { "age", 1 }, { "age_2", 5 } }, postfixed.GetNamedParametersMap());

            // AND 不加括号
            Assert.Equal("a = @a and b = @b", new QueryCriteria(QueryUtils.And(QueryUtils.Eq("a", 1), QueryUtils.Eq("b", 2))).ToQueryString());

            // 空条件, 只有排序
            Assert.Equal("", new QueryCriteria().ToQueryString());
            // With no conditions the text starts straight with "order by", and the orders are
            // joined by ", " in the order they were added.
            var orders = new QueryCriteria().AddOrder(Order.asc("age")).AddOrder(Order.desc("name"));
            Assert.Equal("order by age asc, name desc", orders.ToQueryString());
            orders.SetPropertyAliasMap(new Dictionary<string, string> { { "age", "t.age" } });
            Assert.Equal("ORDER BY t.age ASC, name DESC", orders.ToQueryString(false, false));
            // A single Order renders without the "order by" keyword.
            Assert.Equal("name desc", Order.desc("name").ToQueryString());

            // LIKE 的值按匹配方式加 %
            var likes = new QueryCriteria(QueryUtils.Like("a", "x", LikeMode.START), QueryUtils.NotLike("b", "y", LikeMode.END),
                QueryUtils.Like("c", "z", LikeMode.EXACT));
            // START appends %, END prepends it, and EXACT leaves the value as given.
            Assert.Equal(new object[] { "x%", "%y", "z" }, likes.GetParameters());
            Assert.Equal(new Dictionary<string, object> { { "a", "x%" }, { "b", "%y" }, { "c", "z" } }, likes.GetNamedParametersMap());

            // 小写的关键字不随当前区域(土耳其语的 I)变化
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Restored in the finally below, so a failed assertion does not leave tr-TR set
                // for later tests on this thread.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
                Assert.Equal("a is null and b is not null and c like @c and d in (@d1,@d2)", new QueryCriteria(QueryUtils.IsNull("a"),
                    QueryUtils.IsNotNull("b"), QueryUtils.Like("c", "x"), QueryUtils.In("d", new object[] { 1, 2 })).ToQueryString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void QueryItemsTurnIntoConditionsByOperatorName()
        {
            var date = new DateTime(2021, 3, 5);
            // The operator names below are matched without regard to case: "EQ", "Lt", "ISNULL"
            // and "NotIn" are all accepted.
            var a = new IntegerQueryItem("a", "EQ"); a.setValue(1);
            var b = new LongQueryItem("b", "ne"); b.setValue(2L);
            var c = new FloatQueryItem("c", "Lt"); c.setValue(3f);
            var d = new DoubleQueryItem("d", "le"); d.setValue(4d);
            var e = new DateQueryItem("e", "GT"); e.setValue(date);
            var f = new IntegerQueryItem("f", "ge"); f.setValue(6);
            var g = new BooleanQueryItem("g", "ISNULL");
            var h = new StringQueryItem("h", "isnotnull");
            var i = new IntegerQueryItem("i", "in"); i.setValueIn(new List<int> { 1, 2 });
            var j = new LongQueryItem("j", "NotIn"); j.setValueIn(new List<long> { 3, 4 });
            var k = new DoubleQueryItem("k", "between"); k.setValueLo(1); k.setValueHi(2);
            var l = new DateQueryItem("l", "notBetween"); l.setValueLo(date); l.setValueHi(date.AddDays(1));
            var m = new StringQueryItem("m", "LIKE"); m.setValue("x");
            var n = new StringQueryItem("n", "notlike"); n.setValue("y");
            var criteria = new QueryCriteria();
            foreach (QueryItem item in new QueryItem[] { a, b, c, d, e, f, g, h, i, j, k, l, m, n })
            {
                // AddIfNotNull would skip an item that gives null; here all fourteen give
                // conditions, as the fourteen parts of the expected text show.
                criteria.AddIfNotNull(item.GetCriterion());
            }

            Assert.Equal("a = @a and b <> @b and c < @c and d <= @d and e > @e and f >= @f and g is null and h is not null"
                + " and i in (@i1,@i2) and j not in (@j1,@j2) and k between @k1 and @k2 and l not between @l1 and @l2"
                + " and m like @m and n not like @n", criteria.ToQueryString());
            // Each value keeps its item's type (2L, 3f, 4d), so k's setValueLo(1) comes back as
            // 1d. The null checks add no values, and the like values are wrapped as %x% and %y%.
            Assert.Equal(new object[] { 1, 2L, 3f, 4d, date, 6, 1, 2, 3L, 4L, 1d, 2d, date, date.AddDays(1), "%x%", "%y%" },
                criteria.GetParameters());
        }

        [Fact]
        public void QueryItemBranches()
        {
            // 无效项或空操作不产生条件
            var disabled = new StringQueryItem("s", false, "eq"); disabled.setValue("x");
            // With false as the second constructor argument, the item gives null even though a
            // value is set.
            Assert.Null(disabled.GetCriterion());
            var noOperator = new StringQueryItem("s"); noOperator.setValue("x");
            Assert.Null(noOperator.GetCriterion());

            // 只有一个值的 In/notIn 变为 eq/ne, 空列表不产生条件
            var one = new StringQueryItem("s", "In"); one.setValueIn(new List<string> { "x" });
            var notOne = new IntegerQueryItem("n", "notIn"); notOne.setValueIn(new List<int> { 7 });
            var criteria = new QueryCriteria(one.GetCriterion(), notOne.GetCriterion());
            // A one-value In renders as plain = with an unnumbered @s, and a one-value notIn
            // renders as <>.
            Assert.Equal("s = @s and n <> @n", criteria.ToQueryString());
            Assert.Equal(new object[] { "x", 7 }, criteria.GetParameters());
            Assert.Null(new StringQueryItem("s", "in").GetCriterion());

            // 单边的 between/notBetween
            var lo = new StringQueryItem("s", "between"); lo.setValueLo("a");
            var hi = new StringQueryItem("s", "between"); hi.setValueHi("b");
            var notLo = new StringQueryItem("s", "notBetween"); notLo.setValueLo("a");
            var notHi = new StringQueryItem("s", "notBetween"); notHi.setValueHi("b");
            // between with only a low bound becomes >=, and with only a high bound <=. notBetween
            // flips both: a low bound alone gives <= and a high bound alone gives >=.
            Assert.Equal("s >= @s", lo.GetCriterion().ToQueryString());
            Assert.Equal("s <= @s", hi.GetCriterion().ToQueryString());
            Assert.Equal("s <= @s", notLo.GetCriterion().ToQueryString());
            Assert.Equal("s >= @s", notHi.GetCriterion().ToQueryString());
            // With neither bound set, GetCriterion returns null.
            Assert.Null(new StringQueryItem("s", "between").GetCriterion());
            var longLo = new LongQueryItem("l", "between"); longLo.setValueLo(5L);
            Assert.Equal("l >= @l", longLo.GetCriterion().ToQueryString());
            Assert.Equal(new object[] { 5L }, longLo.GetCriterion().GetParameters());

            // 不支持的操作
            Assert.Throws<SystemException>(() => new StringQueryItem("s", "around").GetCriterion());
        }
    }
}
