/*
 * Exception type for business-rule failures, with the three usual constructors that pass the
 * message and the inner exception on to System.Exception.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Exception
{
    public class EpdBusinessException : System.Exception
    {
        public EpdBusinessException()
        {
        }

        public EpdBusinessException(string message) : base(message)
        {
        }

        public EpdBusinessException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
