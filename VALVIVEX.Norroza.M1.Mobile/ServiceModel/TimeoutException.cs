namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
	using System;

	/// <summary>
	/// The service did not answer in time.
	/// </summary>
	public class TimeoutException : ServiceException
	{
		/// <summary>
		/// The default message lets callers throw it without text, as VspDataServiceProxy does on
		/// timeout.
		/// </summary>
		public TimeoutException()
			: base("The service did not answer in time.")
		{
		}

		public TimeoutException(String message)
			: base(message)
		{
		}

		public TimeoutException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
