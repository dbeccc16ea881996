namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
	using System;

	/// <summary>
	/// The service answered with an error.
	/// </summary>
	public class ServerException : ServiceException
	{
		public ServerException(String message)
			: base(message)
		{
		}

		/// <summary>
		/// Keeps the cause as inner exception so the original error stays visible.
		/// </summary>
		public ServerException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
