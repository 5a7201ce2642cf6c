/*
 * Builds a table of string definitions from Lua localization files by reading key = value
 * assignments line by line. LoadDefinition strips comments, skips blocks guarded by GetLocale()
 * checks for other locales, and keeps enUS, usUS and unguarded assignments. AddDefinition and
 * AddDefinitions merge further files into the table, with later values replacing earlier ones.
 */
using System;
using System.Collections;
using System.IO;

namespace CosmosDocumentifier
{	
	public class StringDefinition
	{
		public static string SOUGHT_LANGUAGE="enUS";
		public static string SOUGHT_LANGUAGE_ALT="usUS";
		
		private Hashtable mDefinitions;
		
		public Hashtable Definitions
		{
			get
			{
				return mDefinitions;
			}
		}
		
		
		public StringDefinition()
		{
			mDefinitions = new Hashtable(5000);
		}

		
		public void AddDefinition(string file)
		{
			StringDefinition newSD = StringDefinition.LoadDefinition(file);
			
			foreach(object key in newSD.mDefinitions.Keys)
			{
				mDefinitions[key] = newSD.mDefinitions[key];
			}			
		}
		
		public void AddDefinitions(string directory, string pattern)
		{
			string[] files = Directory.GetFiles(directory, pattern, new EnumerationOptions() { MatchCasing = MatchCasing.CaseInsensitive });
			
			foreach(string file in files)
			{
				AddDefinition(file);
			}
			
			
			string[] dirs = Directory.GetDirectories(directory);
			foreach(string dir in dirs)
			{
				AddDefinitions(dir, pattern);
			}
		}
		
		
		/// <summary>
		/// Any failure to open or read the file yields an empty table, so absent files merge
		/// without error.
		/// </summary>
		public static StringDefinition LoadDefinition(string file) 
		{
			StreamReader sr = null;
			try
			{
				sr = File.OpenText(file);
				StringDefinition sd = LoadDefinition(sr);
				sr.Close();
				return sd;
			}
			catch(Exception)
			{
				return new StringDefinition();
			}
		}
		
		public static StringDefinition LoadDefinition(StreamReader streamReader)
		{
			StringDefinition sd = new StringDefinition();
			try
			{
			
			string line = null;
			string val = null;
			
			int tmp = 0;
			
			
			bool inCommentBlock = false;
			
			// Starts as true with depth 0, which the first ordinary line clears, so text before
			// any locale check is kept.
			bool skippingOtherLocale = true;
			int otherLocaleDepth = 0;
			
			while(true)
			{
				line = streamReader.ReadLine();
				
				if(line == null) 
				{
					break;
				}
				
				
				if(inCommentBlock == true)
				{
					tmp = line.IndexOf("]]");
					if(tmp > -1)
					{
						line = line.Substring(tmp+2);
						inCommentBlock = false;
					}
					else continue;
				}
				tmp = line.IndexOf("[[");
				if(tmp > -1) 
				{
					line = line.Substring(0, tmp);
					inCommentBlock = true;
				}
				
				tmp = line.IndexOf("--");
				if(tmp > -1) line = line.Substring(0, tmp);
				
				
				if(line.IndexOf("GetLocale()") > -1)
				{
					if(line.IndexOf(SOUGHT_LANGUAGE) > -1 ||
						line.IndexOf(SOUGHT_LANGUAGE_ALT) > -1)
					{
						skippingOtherLocale = false;
						otherLocaleDepth = 0;
					}
					else
					{
						skippingOtherLocale = true;
						// Depth counts open other-locale blocks; an elseif for another locale
						// inside an open block adds nothing. Example: if GetLocale()=="deDE" sets
						// depth to 1, and lines are skipped until one ending in end brings it back
						// to 0.
						if(line.IndexOf("elseif") <= -1 || otherLocaleDepth == 0) otherLocaleDepth++;
						continue;
					}
					
					
				}
				
				if(skippingOtherLocale == true)
				{
					if(line.Trim().EndsWith("end")) 
					{
						otherLocaleDepth--;
						continue;
					}
					
					// did we find an "elseif"
					tmp = line.IndexOf("elseif");
					if(tmp <= -1) 
					{
						// did we find an inline "else"
						tmp = line.IndexOf("else");
						// An inline else closes the other-locale branch, and any text after it is
						// parsed as a normal line.
						if(tmp > -1)
						{
							try
							{
								line = line.Substring(tmp+4);
							}
							catch(Exception)
							{
								line = string.Empty;
							}
							otherLocaleDepth--;
						}
					}
					
					if(otherLocaleDepth > 0) 
					{
						continue;
					}
					skippingOtherLocale = false;
					otherLocaleDepth = 0;					
				}
				
				// The line is split at its first '='. The key is the trimmed text before it; the
				// value is the text after it, with one trailing ';' removed and quotes kept for
				// LuaHandler's StripQuotes. Example: COSMOS_X = "Hi"; stores COSMOS_X => "Hi".
				tmp = line.IndexOf("=");
				
				if(tmp > -1)
				{
					val = line.Substring(tmp+1).Trim();
					if(val.EndsWith(";")) val = val.Substring(0, val.Length-1).Trim();
					
					line = line.Substring(0, tmp).Trim();
					if(line.EndsWith("=")) line = line.Substring(0, line.Length-1).Trim();
					
					if(skippingOtherLocale == false) sd.mDefinitions[line] = val;
				}
			}
			}
			catch(Exception e)
			{
				Console.WriteLine(e.ToString());
				// After printing the error, this waits for a console line and then returns the
				// partly filled table.
				Console.ReadLine();
			}
			return sd;
		}
		
		public override string ToString()
		{
			string retString = "";
			
			foreach(object key in mDefinitions.Keys)
			{
				retString += key.ToString() + " => " + mDefinitions[key].ToString() + "\n";
			}
			
			
			return retString;
		}
	}
}
