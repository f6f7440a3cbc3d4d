/*
 * Holds the outcome of an operation as an error code, a success flag and a message. The internal
 * constructor sets all three, and code outside the class can only read them.
 */
namespace commerce.Infrastructure
{
	public class ReturnMessage
	{
		private int _iErrorCode;
		private bool _bSuccess;
		private string _sMessage;

		public int ErrorCode
		{
			get { return _iErrorCode; }
			private set { _iErrorCode = value; }
		}

		public bool Success
		{
			get { return _bSuccess; }
			private set { _bSuccess = value; }
		}

		public string Message
		{
			get { return _sMessage; }
			private set { _sMessage = value; }
		}

		internal ReturnMessage(int iErrorCode, bool bSuccess, string sMessage)
		{
			ErrorCode = iErrorCode;
			Success = bSuccess;
			Message = sMessage;
		}
	}
}
