namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
	using System;
	using System.Net;

	/// <summary>
	/// The endpoint of the service could not be reached.
	/// </summary>
	public class ConnectionException : ServiceException
	{
		/// <summary>
		/// The inner exception is typed as WebException, so only failures of web requests can be
		/// wrapped in this exception.
		/// </summary>
		public ConnectionException(String message, WebException innerException)
			: base(message, innerException)
		{
		}
	}
}
