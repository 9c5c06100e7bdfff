/*
 * User ethnicity values, numbered from 0 in declaration order.
 */
namespace FyberPlugin
{
public enum UserEthnicity
{
	asian = 0, black, hispanic, indian, middle_eastern, native_american, pacific_islander, white, other
}
}
