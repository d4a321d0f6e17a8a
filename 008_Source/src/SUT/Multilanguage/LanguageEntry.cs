using System.IO;

namespace App
{
/// <summary>
/// Record of one language file: its key, the display name read from the file, and its full path.
/// All three values are set only by the constructor. FileName is derived from the path and keeps
/// the extension.
/// </summary>
public class LanguageEntry
{
	string m_strLanguagePath = string.Empty;
	string m_strLanguage = string.Empty;
	string m_strXMLName = string.Empty;
	
	public LanguageEntry(string key, string language, string fullPath)
	{
		m_strXMLName = key;
		m_strLanguage = language;
		m_strLanguagePath = fullPath;
	}
	
	public string Key
	{
		get
		{
			return m_strXMLName;
		}
	}
	public string Language
	{
		get
		{
			return m_strLanguage;
		}
	}
	public string FullPath
	{
		get
		{
			return m_strLanguagePath;
		}
	}
	public string FileName
	{
		get
		{
			return Path.GetFileName(m_strLanguagePath);
		}
	}
}
}
