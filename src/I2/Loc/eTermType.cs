/*
 * Kinds of localized term, from plain text to generic objects.
 */
namespace I2.Loc
{
	public enum eTermType
	{
		Text,
		Font,
		Texture,
		AudioClip,
		GameObject,
		Sprite,
		Material,
		Object
	}
}
