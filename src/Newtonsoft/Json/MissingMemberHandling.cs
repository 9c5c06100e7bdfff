/*
 * Whether unknown JSON members are ignored or cause an error.
 */
namespace Newtonsoft.Json
{
	public enum MissingMemberHandling
	{
		Ignore,
		Error
	}
}
