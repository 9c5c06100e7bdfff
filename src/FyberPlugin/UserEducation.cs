/*
 * User education levels with explicit values from 0 to 8.
 */
namespace FyberPlugin
{
public enum UserEducation
{
	other = 0,
	none = 1,
	high_school = 2,
	in_college = 3,
	some_college = 4,
	associates = 5,
	bachelors = 6,
	masters = 7,
	doctorate = 8
}
}
