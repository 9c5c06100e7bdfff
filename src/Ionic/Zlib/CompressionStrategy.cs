/*
 * Deflate strategy choices: default, filtered, or Huffman coding only.
 */
namespace Ionic.Zlib
{
	public enum CompressionStrategy
	{
		Default = 0,
		Filtered = 1,
		HuffmanOnly = 2,
	}
}
