/*
 * Exception type for system-level failures, with the same three constructors passing through to
 * System.Exception.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Exception
{
    public class EpdSystemException : System.Exception
    {
        public EpdSystemException()
        {
        }

        public EpdSystemException(string message) : base(message)
        {
        }

        public EpdSystemException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
