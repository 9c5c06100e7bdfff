/*
 * How deserialization treats existing objects: auto, reuse, or replace.
 */
namespace Newtonsoft.Json
{
	public enum ObjectCreationHandling
	{
		Auto,
		Reuse,
		Replace
	}
}
