/*
 * Holds the language entries discovered on disk and picks the active one from the general options,
 * falling back when the configured file is absent. Entries are only appended, in the order the
 * caller adds them, and the same list is exposed to callers through Entries.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace App
{
	public class EntryCollection
	{
		private List<LanguageEntry> m_languageSets;
		public EntryCollection()
		{
		 	m_languageSets = new List<LanguageEntry>();			 								
		}
		 		
		/// <summary>
		/// Any failure is rethrown as a new exception whose message carries the original's full
		/// text.
		/// </summary>
		public void Add(LanguageEntry languageSet)
		{		 
			try
			{
				m_languageSets.Add(languageSet);				
			}
			catch(Exception ex)
			{
				throw new Exception("LanguageSetCollection.Add():" + ex);
			}
		}
	
		/// <summary>
		/// Fallback order: exact match on FileName, then a match on the text from
		/// AppStartup.GetGeneralOptionsText(), then the first entry; the two fallbacks also write
		/// the chosen FileName back into the options. An empty collection throws.
		/// </summary>
		public LanguageEntry GetGeneralEntry()
		{					
			try
			{
				foreach(LanguageEntry lc in m_languageSets)
				{			    
	            	// FileName includes the extension, so the stored option must hold it too.
	            	if(lc.FileName == AppStartup.CurrentOptions.GeneralOptions.Language)              
	              	{                	  	    
	                	return lc;
	              	}	               
	          	}			
	          	
	          	Logger.Dispatch(new LogEntry(TraceBuffer.FindValue("LanguageSetCollection.Default(): language not found"), LogEntry.EventType.Warning));
	          				
	          	if(m_languageSets.Count > 0)
	          	{ 	
	          		foreach(LanguageEntry entry in m_languageSets)
	          		{
	          			if(((AppStartup)Application.Current).GetGeneralOptionsText() == entry.FileName)
	          			{
	          				AppStartup.CurrentOptions.GeneralOptions.Language = entry.FileName;
	          				return entry;
	          			}
	          		}
	          		AppStartup.CurrentOptions.GeneralOptions.Language = m_languageSets[0].FileName;                       
					return m_languageSets[0];	
	          	}	          
	      		throw new Exception(Language.getLabel(999));
		  }
		  catch(Exception ex)
		  {
		  	throw new Exception("LanguageSetCollection.Default():" + ex);
		  }
	}	
		public List<LanguageEntry> Entries
		{
			get
			{
				return m_languageSets;
			}
		}
	}
}
