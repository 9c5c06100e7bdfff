namespace I2.Loc
{
	/// <summary>
	/// This is a struct, so assignment copies its fields, but the copies share the same arrays.
	/// </summary>
	public struct TranslationRequest
	{
		public string Term;
		public string Text;
		public string LanguageCode;			// Where we want to get the translation
		public string[] TargetLanguagesCode;	// Where we want to put the translation
		public string[] Results;		// Translations
	}
}
