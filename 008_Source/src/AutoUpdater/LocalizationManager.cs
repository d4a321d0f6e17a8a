/*
 * Loads every XML language file from a Lang folder beside the executable and applies the file
 * selected by the general options. Initialize reads the folder and then calls ApplyLanguage.
 * ApplyLanguage repoints the main window's XML data provider at that file and copies its event
 * texts into TraceBuffer. GetText and GetTextById query the active file afterwards, so they rely
 * on Initialize having run. Public methods that touch the current entry lock the instance; Monitor
 * locks are re-entrant, so the nested locking calls on one thread do not block each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Xml;

namespace App
{
	public class LocalizationManager
	{
	 	/// <summary>
	 	/// Attribute that names each label; event labels carry C_LANG_TEXT_EVENT inside this value.
	 	/// </summary>
	 	private const string C_LANG_ID             = "ID";
		private const string C_LANG_TEXT           = "Text";
		private const string C_LANG_TEXT_EVENT     = "lang_text_event_";
		private const string C_LANG_LANGUAGE       = "Language";
			
		/// <summary>
		/// Filled by ReadLanguageFiles and read by ApplyLanguage and GetKeyByLanguage.
		/// </summary>
		private EntryCollection m_languageSetCollection; 
		/// <summary>
		/// Null until ApplyLanguage runs; GetText loads this entry's file.
		/// </summary>
		private LanguageEntry m_currentEntry;
		private string m_strLanguageFolderPath = string.Empty;
		
		//constructor
		public LocalizationManager()
		{
			try
			{
				m_languageSetCollection = new EntryCollection();
				
				// Ends with a separator, giving e.g. "<base>\Lang\".
				m_strLanguageFolderPath = Path.Combine(
					AppDomain.CurrentDomain.BaseDirectory, "Lang" + Path.DirectorySeparatorChar);
			}
			catch(Exception ex)
			{
				throw new Exception("Multilanguage.ctor():" + ex);
			}
		}		
		
		//load languages
		private void ReadLanguageFiles()
		{
			try
			{
				DirectoryInfo dir = new DirectoryInfo(m_strLanguageFolderPath);
			 	// Entries are appended without clearing the collection, so each extra call adds
			 	// every file again. The Key is the file name without extension, e.g. "de" for
			 	// "de.xml".
			 	foreach(FileInfo xmlFile in  dir.GetFiles("*.xml"))
			 	{						 							 
			 		string langFilePath = xmlFile.ToString();
			 		string xmlLanguageSetName = Path.GetFileNameWithoutExtension(langFilePath);						
					string xPath = Path.Combine(m_strLanguageFolderPath, langFilePath);		
					string strLanguageName = GetLanguageName(xPath);	
					LanguageEntry ls= new LanguageEntry(xmlLanguageSetName, strLanguageName, xPath);
					m_languageSetCollection.Add(ls);					   					   					  
			 	}					
			 }
			 catch(Exception ex)
			 {
			 	throw new Exception("Multilanguage.ReadLanguageFiles():" + ex);
			 }				 		
		}	
		
		//parse xml and get specific information
		private string GetLanguageName(string filePath)
		{		
			try
			{			
				string strReturn = string.Empty;
				
				//load the xml document in memory		
				XmlDocument doc = new XmlDocument();
				// With no resolver, external DTDs and entities referenced by the file are not
				// fetched.
				doc.XmlResolver = null;
				doc.Load(filePath);
	
				XmlElement rootNode = doc.DocumentElement;
				if (rootNode == null)
				{
					throw new NullReferenceException( Language.getLabel(999));					
				}
					
				XmlAttribute languageNode = rootNode.Attributes[C_LANG_LANGUAGE];
				if (languageNode == null)
				{
					throw new NullReferenceException( Language.getLabel(999) + " " +C_LANG_LANGUAGE);
				}
					
				strReturn = languageNode.Value ;	
									
				if(strReturn == string.Empty)
				{
					throw new NullReferenceException( Language.getLabel(999)+ " " +C_LANG_LANGUAGE);
				}
				return strReturn;	
			}
			catch(Exception ex)
			{
				throw new Exception("Multilanguage.GetLanguageName():" + ex);
			}
						
		}		
				
		//event actualize resource dictionaries
		private void ResetLanguageEvent()
		{						
			lock (this)
			{
				try
				{
					string r = m_currentEntry.FullPath;			
					XmlDataProvider provider = null;
					
					if (Application.Current.MainWindow != null)
					{				
						MainWindow2 window = Application.Current.MainWindow as MainWindow2;
						provider = (XmlDataProvider)window.FindResource("xmlStrings");					
						provider.Source = new Uri(r, UriKind.RelativeOrAbsolute);				
					}
					SetNewLanguage(r);
				}
				catch(Exception ex)
				{
					throw new Exception("Multilanguage.ResetLanguageEvent():" + ex);
				}
			}
		}
			
		//event change language
		private void SetNewLanguage(string filePath)
		{			
			try
			{		
				string strID        = string.Empty;				
				XmlNode languageLabels = null;
				//load the xml document in memory
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(filePath);
				
				strID = C_LANG_LANGUAGE;
				languageLabels = doc.SelectSingleNode(strID);
				if (languageLabels == null)
				{
					throw new NullReferenceException(Language.getLabel(999));					
				}
				//labels
				foreach (XmlNode label in languageLabels)
				{
					if(label.Attributes[C_LANG_ID].Value.Contains(C_LANG_TEXT_EVENT))
					{						
						//register the label text
						TraceBuffer.SetEntry(label.Attributes[C_LANG_ID].Value.Replace(C_LANG_TEXT_EVENT, ""), label.InnerText);
					}
				}			
			}
			catch(Exception ex)
			{
				throw new Exception("Multilanguage.SetNewLanguage():" + ex);
			}
						
		}
		
		//get file list
		public void Initialize()
		{
			lock (this)
			{
			 	try
			 	{
			 		ReadLanguageFiles();		
			 		ApplyLanguage();
			 	}
			 	catch(Exception ex)
			 	{
			 		throw new Exception("Multilanguage.LanguageInitiate():" + ex);
			 	}	
			}
		}
		
		//initialize labels info
		public void ApplyLanguage()
		{				 						
			lock (this)
			{
				try
				{				
					m_currentEntry = m_languageSetCollection.GetGeneralEntry();
					
					ResetLanguageEvent();					
				}
				catch(Exception ex)
				{
					throw new Exception("Multilanguage.LanguageInitiate(): " + ex);
				}					
			}
		}
		
		public List<LanguageEntry> GetEntries()
		 {
		     try
		     {
		     	return m_languageSetCollection.Entries;
		     }
		     catch(Exception ex)
		     {
		     	throw new Exception("Multilanguage.getLanguageSet():" + ex);
		     }
		 }
		 
		 //get language key
		 public string GetKeyByLanguage(string language)
		 {
		 	try
		 	{
		 		foreach(LanguageEntry ls in m_languageSetCollection.Entries)
		 		{
		 			if(ls.Language == language)
		 			{
		 				return ls.Key;
		 			}
		 		}
		 		throw new ArgumentNullException();
		 	}
		 	catch(Exception ex)
		 	{
		 		throw new Exception("Multilanguage.getLanguagePath():" + ex);
		 	}
		 }
		 
		 //get a text of the active language
		 public string GetText(string xPath)
		 {
		 	lock (this)
		 	{
		 		try
		 		{
		 			string strReturn = string.Empty;
		 			XmlDocument doc = new XmlDocument();
		 			doc.XmlResolver = null;
		 			doc.Load(m_currentEntry.FullPath);
		 			
		 			XmlNode textNode = doc.SelectSingleNode(xPath);
		 			if (textNode == null)
		 			{
		 				throw new Exception("Multilanguage.GetText(): " + xPath + " not found");
		 			}
		 			strReturn = textNode.InnerText;
		 			return strReturn;
		 		}
		 		catch(Exception ex)
		 		{
		 			Logger.Dispatch(new LogEntry(TraceBuffer.FindValue("Multilanguage.GetText():") + TraceBuffer.Localize(ex.ToString()), LogEntry.EventType.Error));
		 			return string.Empty;
		 		}
		 	}
		 }
		
		 //get a text by its id
		 public string GetTextById(string id)
		 {
		 	string xPath = string.Concat("//*[@" + C_LANG_ID + "='" + C_LANG_TEXT_EVENT, id, "']");
		 	return GetText(xPath);
		 }
	}
}
