/*
 * Flush modes, numbered from None at 0 up to Finish at 4.
 */
namespace Ionic.Zlib
{
	public enum FlushType
	{
		None = 0,
		Partial,
		Sync,
		Full,
		Finish
	}
}
