/*
 * User orientation values, numbered 0 to 3 in declaration order.
 */
namespace FyberPlugin
{
public enum UserSexualOrientation
{
	straight = 0, bisexual, gay, unknown
}
}
