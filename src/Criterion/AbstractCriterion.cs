using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Jalnovik.EDS.ExcelAddIn.Core.Criterion
{
    public abstract class AbstractCriterion : ICriterion
    {

        private string _propertyName;

        public AbstractCriterion()
        {

        }

        public string propertyName
        {
            set {
                this._propertyName = value;
            }
            get {
                return this._propertyName;
            }
        }

        public AbstractCriterion(string propertyName)
        {
            if (!string.IsNullOrEmpty(propertyName))
            {
                propertyName = propertyName.Trim();
            }
            this._propertyName = propertyName;
        }

        private Dictionary<string, string> _propertyAliasMap;

        public string GetPropertyAlias()
        {
            string alias = null;
            if (_propertyAliasMap != null)
            {
                _propertyAliasMap.TryGetValue(_propertyName, out alias);
            }
            if (alias == null)
            {
                return _propertyName;
            }
            else {
                return alias.Trim();
            }
        }

        void ICriterion.SetPropertyAliasMap(Dictionary<string, string> propertyAliases)
        {
            _propertyAliasMap = propertyAliases;
        }



        /// <summary>
        /// 获取匿名方式的参数
        /// </summary>
        /// <returns></returns>
        public virtual object[] GetParameters()
        {
            return null;
        }

        /// <summary>
        /// 获取sql参数组
        /// </summary>
        /// <returns></returns>
        internal virtual SqlParameter[] GetSqlParameters()
        {
            return null;
        }


        /// <summary>
        /// 获取命名参数方式的查询语句
        /// </summary>
        /// <returns>查询字符串</returns>
        public abstract string ToQueryString();

        /// <summary>
        /// 获取查询字符串
        /// </summary>
        /// <param name="namedParam"> 
        ///  是否需要把参数设置为名字参数
        ///  param=true 查询条件类似: price BETWEEN @price1  and  @price2  参数字典为 [{"@prcie1",100},{"@price2",300}]
        ///  param=false 查询条件类似: price BETWEEN  ?  and  ?
        /// </param>
        /// <returns>查询字符串</returns>
        public abstract string ToQueryString(bool namedParam);

        /// <summary>
        /// 获取查询字符串
        /// </summary>
        /// <param name="namedParam"> 
        ///  是否需要把参数设置为名字参数
        ///  param=true 查询条件类似: price BETWEEN @price1  and  @price2  参数字典为 [{"@prcie1",100},{"@price2",300}]
        ///  param=false 查询条件类似: price BETWEEN  ?  and  ?
        /// </param>
        /// <param name="lowercase"> 
        /// 是否小写语法关键字(between and or),否则大写
        /// </param>
        /// <returns>查询字符串</returns>
        public abstract string ToQueryString(bool namedParam, bool lowercase);

        /// <summary>
        /// 获取命名方式的参数
        /// </summary>
        /// <returns></returns>
        public virtual Dictionary<string, object> GetNamedParametersMap()
        {
            return new Dictionary<string, object>();
        }
    }
}
