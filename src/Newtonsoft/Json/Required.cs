/*
 * Requirement level for a member: default, allow null, or always required.
 */
namespace Newtonsoft.Json
{
	public enum Required
	{
		Default = 0,
		AllowNull = 1,
		Always = 2
	}
}
