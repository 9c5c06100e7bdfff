using UnityEngine;

namespace I2.Loc
{
	/// <summary>
	/// None is 0, which makes it the value of any unset field.
	/// </summary>
	public enum eSpreadsheetUpdateMode
	{ 
		None,
		Replace,	// Replace any existing terms, delete the ones that are no longer found in the GoogleDocs
		Merge,		// Update existing terms, add the new ones, dont touch the other ones
		AddNewTerms	// Add Only New Languages and Terms (doent update existing ones)
	}

}
