/*
 * Holds one translated text together with its language and the identifier string used to look it
 * up.
 */
using UnityEngine;



//-----------------------------------------------------------------
namespace Localization
{
	internal class CLocalizedString
	{
		public CStringManager.Lng m_Language;		
		public string m_String;
		public string m_TextIDstr = string.Empty;

		public CLocalizedString (CStringManager.Lng Language, string TextIDstr, string LocalizedText)
		{
			m_Language = Language;
			m_TextIDstr = TextIDstr;			
			m_String = LocalizedText;			
		}
	};
}
