/*
 * Enumerates three attachment loading levels, None, Headers and Full; its default value is None.
 */
namespace EServiceProxy
{
	public enum AttachmentLoadBehavior
	{
		None,
		Headers,
		Full
	}
}
