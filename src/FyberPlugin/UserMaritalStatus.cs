/*
 * User marital status values, numbered from 0 in declaration order.
 */
namespace FyberPlugin
{
public enum UserMaritalStatus
{
	single = 0, relationship, married, divorced, engaged
}
}
