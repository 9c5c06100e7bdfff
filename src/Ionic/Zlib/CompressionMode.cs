/*
 * Direction of a zlib stream: compress (0) or decompress (1).
 */
namespace Ionic.Zlib
{
	public enum CompressionMode
	{
		Compress = 0,
		Decompress = 1
	}
}
