/*
 * Defines a ServiceException subtype whose message and inner-exception constructors pass their
 * arguments straight to the base class.
 */
namespace EServiceProxy
{
	using System;

	using VALVIVEX.Norroza.M1.Mobile.ServiceModel;

	public class TooManyLoopsException : ServiceException
	{
		public TooManyLoopsException()
		{
		}

		public TooManyLoopsException(String message)
			: base(message)
		{
		}

		public TooManyLoopsException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
