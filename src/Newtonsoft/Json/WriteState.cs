/*
 * States a JSON writer reports, from Error and Closed through Start.
 */
namespace Newtonsoft.Json
{
	public enum WriteState
	{
		Error,
		Closed,
		Object,
		Array,
		Constructor,
		Property,
		Start
	}
}
