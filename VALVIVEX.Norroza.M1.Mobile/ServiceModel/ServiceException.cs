namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
	using System;

	/// <summary>
	/// Base of the exceptions raised while talking to the service.
	/// </summary>
	public class ServiceException : Exception
	{
		/// <summary>
		/// Without a message, Message falls back to the default text of Exception.
		/// </summary>
		public ServiceException()
		{
		}

		public ServiceException(String message)
			: base(message)
		{
		}

		public ServiceException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
