/*
 * Plain data types for an error object: a nullable status, an exception type name, and a list of
 * errors, each with a code, message, type, property name and parameters. Their ToString overrides
 * flatten all of this into one text for logs or messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Jalnovik.EDS.ExcelAddIn.Core
{
    /// <summary>
    /// 与Restful交互时，返回的错误对象
    /// </summary>
    public class RestException
    {
        /// <summary>
        /// System状态码
        /// </summary>
        public int? SystemStatus { get; set; }

        /// <summary>
        /// 异常类型
        /// </summary>
        public string Exception { get; set; }

        /// <summary>
        /// 错误列表
        /// </summary>
        public IList<RestError> ErrorList { get; set; }

        /// <summary>
        /// Each error is written through RestError.ToString, with the errors joined by commas. When
        /// ErrorList is null, that part is left empty, and a null SystemStatus prints as nothing.
        /// </summary>
        public override string ToString()
        {
            return string.Format("引发了类型为:{0}的异常!{1}SystemStatus:{2}{1}ErrorList:{3}", Exception,
                Environment.NewLine, SystemStatus, ErrorList != null ? string.Join(",", ErrorList) + Environment.NewLine : "");
        }
    }

    public class RestError
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public string ErrorCode { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// 错误类型
        /// </summary>
        public int? ErrorType { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public IList<string> Parameters { get; set; }

        public string PropertyName { get; set; }

        /// <summary>
        /// Parameters are joined by commas, and a null list gives an empty value. For example:
        /// "ErrorCode=E1;ErrorMessage=bad;ErrorType=2;PropertyName=Name;Parameters=a,b".
        /// </summary>
        public override string ToString()
        {
            return string.Format("ErrorCode={0};ErrorMessage={1};ErrorType={2};PropertyName={3};Parameters={4}",
                ErrorCode, ErrorMessage, ErrorType, PropertyName, Parameters != null ? string.Join(",", Parameters) : "");
        }
    }
}
