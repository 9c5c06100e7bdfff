/*
 * Flags; All is 3, combining the Objects and Arrays bits.
 */
using System;

namespace Newtonsoft.Json
{
	[Flags]
	public enum PreserveReferencesHandling
	{
		None = 0,
		Objects = 1,
		Arrays = 2,
		All = 3
	}
}
