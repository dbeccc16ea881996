namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
	using System;

	/// <summary>
	/// The participant (practice) could not be authenticated with the service.
	/// </summary>
	public class AuthenticationException : ServiceException
	{
		/// <summary>
		/// Both constructors only forward to ServiceException. The type adds no state and exists so
		/// this failure can be caught separately.
		/// </summary>
		public AuthenticationException(String message)
			: base(message)
		{
		}

		public AuthenticationException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
