namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
	using System;

	/// <summary>
	/// The request could not be sent to the service.
	/// </summary>
	public class RequestException : ServiceException
	{
		public RequestException(String message)
			: base(message)
		{
		}

		/// <summary>
		/// Keeps the underlying failure as inner exception so its cause stays visible.
		/// </summary>
		public RequestException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
