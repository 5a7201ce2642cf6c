/*
 * Scans a WoW interface directory tree for calls to a configuration-registration function, splits
 * each call into its arguments, and writes them to a features XML file and then to an HTML page
 * rendered from that XML. Main first sets the static index fields from the command line.
 * GetFunctionCallAndParametersFromDirectory then walks the tree, passing each file through
 * StripComments and GetFunctionCallAndParameters. A StringDefinition table, loaded from the Cosmos
 * string and localization files, turns symbolic arguments into readable text. A call whose second
 * argument is SEPARATOR opens a new section, and any other call with at least two arguments
 * becomes a feature.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
namespace CosmosDocumentifier 
{
	public class LuaHandler
	{		
		public static string FUNCTION_NAME = "Cosmos_RegisterConfiguration";
		/// <summary>
		/// Zero-based argument positions read by GetFunctionCallAsXML. Main may overwrite them
		/// before any file is parsed, so they act as process-wide settings.
		/// </summary>
		public static int FUNCTION_NAME_PARAMETER_INDEX = 2;
		public static int FUNCTION_DESCRIPTION_PARAMETER_INDEX = 3;
		public static int FUNCTION_ID_PARAMETER_INDEX = 0;
		/// <summary>
		/// Number of characters after the function name that are examined for the opening
		/// parenthesis; with 1, only the character directly after the name is checked.
		/// </summary>
		public static int FUNCTION_NAME_PARANTHESIS_MAX_DISTANCE = 1;
		public LuaHandler()
		{
		}
		
		/// <summary>
		/// Resolves an argument to its localized text. It first tries the argument itself as a key,
		/// then, for TEXT(KEY), tries the KEY inside the parentheses. If nothing matches, the
		/// argument is returned unchanged so literals pass through. Example: TEXT(COSMOS_X) with
		/// COSMOS_X defined as "Hi" yields "Hi", quotes included.
		/// </summary>
		private static string GetDefinitionOrRawString(StringDefinition stringDefinition, string key)
		{
			if(stringDefinition.Definitions.ContainsKey(key)) return stringDefinition.Definitions[key].ToString();
			else 
			{
				if(key.StartsWith("TEXT("))
				{
					// parOpen points just past the first '(' and parClose is the last ')', so
					// nested parentheses stay inside the extracted key.
					int parOpen = key.IndexOf("(")+1;
					int parClose = key.LastIndexOf(")");
					if(parClose > -1) 
					{
						string keyInPar = key.Substring(parOpen, parClose - parOpen);
						if(stringDefinition.Definitions.ContainsKey(keyInPar)) return stringDefinition.Definitions[keyInPar].ToString();
					}
				}
				if(key.StartsWith("\""))
				{
					string keyInQuotes = key.Substring(key.IndexOf("\""), key.LastIndexOf("\""));
					if(stringDefinition.Definitions.ContainsKey(keyInQuotes)) return stringDefinition.Definitions[keyInQuotes].ToString();
				}				
			}
			return key;
		}
		
		/// <summary>
		/// Removes at most one leading and one trailing double quote, so "Hi" becomes Hi and a lone
		/// " becomes empty.
		/// </summary>
		private static string StripQuotes(string str)
		{
			if(str.StartsWith("\"")) str = str.Substring(1);
			if(str.EndsWith("\"")) str = str.Substring(0, str.Length-1);
			return str;
		}
		
		/// <summary>
		/// Fills format's {0} with the name, {1} with the description and {2} with the id, each
		/// resolved, unquoted and XML-escaped. Returns null for the "End of Options" marker so
		/// callers drop it.
		/// </summary>
		private static string GetFunctionCallAsXML(string format, StringDefinition stringDefinition, FunctionContainer fc)
		{
			try
			{
				string name			= "N/A";
				string description	= "N/A";
				string id			= "N/A";
				
				// The fields are read in the order id, name, description, and the first
				// out-of-range index aborts the rest. Example: with default indexes 0, 2 and 3, a
				// call with three arguments keeps its id and name but leaves description as "N/A".
				try
				{
					id          = StripQuotes(GetDefinitionOrRawString(stringDefinition, fc.FunctionArgs[FUNCTION_ID_PARAMETER_INDEX].ToString()));
					name        = StripQuotes(GetDefinitionOrRawString(stringDefinition, fc.FunctionArgs[FUNCTION_NAME_PARAMETER_INDEX].ToString()));
					description = StripQuotes(GetDefinitionOrRawString(stringDefinition, fc.FunctionArgs[FUNCTION_DESCRIPTION_PARAMETER_INDEX].ToString()));
				}
				catch(Exception)
				{
					
				}
				
				
				if(name == "End of Options") return null;
				
				// SecurityElement.Escape turns <, >, &, quotes and apostrophes into entities, so
				// the text is valid both as element content and inside the double-quoted Section
				// attributes.
				return String.Format(format, System.Security.SecurityElement.Escape(name), System.Security.SecurityElement.Escape(description), System.Security.SecurityElement.Escape(id));
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Eeka!");
				System.Console.WriteLine(fc.ToString());
				throw e;
			}
		}
		

		[STAThread]
		static void Main(string[] args)
		{
			if(args.Length == 0)
			{
				System.Console.WriteLine(" usage : CosmosDocumentifier <path to the WoW directory> [Cosmos_RegisterConfiguration function name] [Name parameter index] [Description parameter index] [id parameter index]");				
				System.Console.WriteLine();
				System.Console.WriteLine("Name parameter index - the number of the name parameter (0 based)");
				System.Console.WriteLine("Description parameter index - the number of the description parameter (0 based)");
				System.Console.WriteLine();
				System.Console.WriteLine("Example usage : ");
				System.Console.WriteLine();
				System.Console.WriteLine("Code is stored in MegaOption(id, name, blahblah, description, blah blah)");
				System.Console.WriteLine("CosmosDocumentifier Interface MegaOption 1 3 0");
				
				return;
			}
			
			string interfaceDirectory = @"..\..\Interface";
			if(args.Length > 0) 
			{
				interfaceDirectory = args[0];
				if(interfaceDirectory.EndsWith(@"\"))
					interfaceDirectory = interfaceDirectory.Substring(0, interfaceDirectory.Length-1);
			}
			
			string functionName = LuaHandler.FUNCTION_NAME;
			
			if(args.Length > 1) functionName = args[1];
			
			// Optional overrides: a value that is not an integer, or that overflows int, is
			// ignored and the default index stays in effect. The id index comes last, as the fifth
			// argument.
			if(args.Length > 2)
			{
				try
				{
					LuaHandler.FUNCTION_NAME_PARAMETER_INDEX = int.Parse(args[2]);
				}
				catch(FormatException)
				{
				}
				catch(OverflowException)
				{
				}
			}
			if(args.Length > 3)
			{
				try
				{
					LuaHandler.FUNCTION_DESCRIPTION_PARAMETER_INDEX = int.Parse(args[3]);
				}
				catch(FormatException)
				{
				}
				catch(OverflowException)
				{
				}
			}
			if(args.Length > 4)
			{
				try
				{
					LuaHandler.FUNCTION_ID_PARAMETER_INDEX = int.Parse(args[4]);
				}
				catch(FormatException)
				{
				}
				catch(OverflowException)
				{
				}
			}


			// Every matching call under the directory is collected before any string table is
			// loaded or any output is written.
			ArrayList functionCallAndParameters = LuaHandler.GetFunctionCallAndParametersFromDirectory(interfaceDirectory, functionName);

			try
			{
				// String tables load in this order: Cosmos/CosmosStrings.lua, then
				// AddOns/Cosmos/CosmosStrings.lua, then every localization.lua and
				// localisation.lua in the tree, in any letter case. A later file overwrites keys
				// from an earlier one. A missing file adds nothing, because LoadDefinition returns
				// an empty table.
				StringDefinition stringDefinition = StringDefinition.LoadDefinition(Path.Combine(interfaceDirectory, "Cosmos", "CosmosStrings.lua"));
				stringDefinition.AddDefinition(Path.Combine(interfaceDirectory, "AddOns", "Cosmos", "CosmosStrings.lua"));
				
				stringDefinition.AddDefinitions(interfaceDirectory, "localization.lua");
				stringDefinition.AddDefinitions(interfaceDirectory, "localisation.lua");
				
				
				// The XML goes to the current working directory and is read back from there by
				// HTMLify.GetXML below, so both steps must use the same name.
				StreamWriter textWriter = File.CreateText("CosmosFeaturesDocumentation.xml");
				textWriter.WriteLine("<CosmosFeatures>");

				// True while a <Section> and its <Features> element are open and must be closed
				// before the next section or before the end of the document.
				bool sectionOpen = false;

				foreach(object o in functionCallAndParameters)
				{		
					FunctionContainer fc = o as FunctionContainer;
					if(fc != null)
					{
						string xmlLine = null;
						
						string section = null;
						
						// Calls with one or no argument have no section marker to test and produce
						// no output.
						if(fc.FunctionArgs.Count > 1)
						{
							section = fc.FunctionArgs[1].ToString();
						
							if(section == "\"SEPARATOR\"" || section == "SEPARATOR")
							{
								// Section attributes take the id from {2}, the name from {0} and
								// the description from {1}. An "End of Options" separator returns
								// null and changes nothing.
								xmlLine = GetFunctionCallAsXML("\t<Section id=\"{2}\" name=\"{0}\" description=\"{1}\">", stringDefinition, fc);
								if(xmlLine != null)
								{
									if(sectionOpen)
									{
										textWriter.WriteLine("\t\t</Features>");
										textWriter.WriteLine("\t</Section>");
									}
									textWriter.WriteLine(xmlLine);
									textWriter.WriteLine("\t\t<Features>");
									// Cleared so that the shared WriteLine below does not print
									// the section tag a second time.
									xmlLine = null;
									sectionOpen = true;
								}
							}
							else
							{
								// Starting from "" means an "End of Options" feature, whose
								// fragment is null, becomes an empty string and writes a blank
								// line.
								xmlLine = "";
								xmlLine += GetFunctionCallAsXML("\t\t\t<Feature>\r\n\t\t\t\t<id>{2}</id>\r\n\t\t\t\t<name>{0}</name>\r\n\t\t\t\t<description>{1}</description>\r\n\t\t\t</Feature>", stringDefinition, fc);
							}
						}
						if(xmlLine != null) textWriter.WriteLine(xmlLine);
						
					}
					
				}
				

				// Closes the last section. Features written before the first separator sit
				// directly under <CosmosFeatures>.
				if(sectionOpen)
				{
					textWriter.WriteLine("\t\t</Features>");
					textWriter.WriteLine("\t</Section>");
				}

				textWriter.WriteLine("</CosmosFeatures>");
				textWriter.Flush();
				textWriter.Close();		
				
				
				XmlDocument xmlDoc = HTMLify.GetXML("CosmosFeaturesDocumentation.xml");
				
				textWriter = File.CreateText("CosmosFeaturesDocumentation.html");
				textWriter.WriteLine(HTMLify.GenerateHTML(xmlDoc));
				textWriter.Flush();
				textWriter.Close();		
			}
			catch(Exception e)
			{
				Console.Out.WriteLine(e.ToString());
			}
		}
		
		
		/// <summary>
		/// Depth first: collects calls from every file in directory, then from each subdirectory,
		/// so output order follows the traversal order.
		/// </summary>
		public static ArrayList GetFunctionCallAndParametersFromDirectory(string directory, string function)
		{
			ArrayList functionCallAndParametersFromDirs = new ArrayList();
			
			string[] files = Directory.GetFiles(directory);
			foreach(string file in files)
			{
				foreach(FunctionContainer fc in GetFunctionCallAndParametersFromFile(file, function))
					functionCallAndParametersFromDirs.Add(fc);
			}
			string[] dirs = Directory.GetDirectories(directory);
			
			foreach(string dir in dirs)
			{
				foreach(FunctionContainer fc in GetFunctionCallAndParametersFromDirectory(dir, function))
					functionCallAndParametersFromDirs.Add(fc);
			}


			return functionCallAndParametersFromDirs;
		}
		

		
		/// <summary>
		/// Returns an empty list for the two excluded names, for extensions other than lua and xml,
		/// or when reading fails with an IOException. A path with no dot is still parsed.
		/// </summary>
		public static ArrayList GetFunctionCallAndParametersFromFile(string file, string function)
		{
			ArrayList functionCallAndParameters;
			// The test matches anywhere in the path, not just the file name.
			if(file.IndexOf("CosmosTest.lua") > -1) return new ArrayList();
			else if(file.IndexOf("Autotrade.lua") > -1) return new ArrayList();
			
			int extIdx = file.LastIndexOf(".");
			if(extIdx > -1)
			{
				switch(file.Substring(extIdx+1))
				{
					case "lua":
					case "xml":
						break;
					default:
						return new ArrayList();
				}
			}
			
			
			StreamReader fileHandler = null;
			try
			{				
				fileHandler = File.OpenText(file);
				string luaFile = StripComments(fileHandler.ReadToEnd());
				fileHandler.Close();
				functionCallAndParameters = GetFunctionCallAndParameters(luaFile, function);
				
			}
			catch(IOException ioe)
			{
				Console.Error.WriteLine(ioe.ToString());
				functionCallAndParameters = new ArrayList();
			}
			
			return functionCallAndParameters;
		}
		
		
		/// <summary>
		/// Copies the source character by character, dropping -- comments up to and including their
		/// newline, and everything from any [[ up to the next ]]. The [[ test runs before the
		/// line-comment test, so a --[[ that started a line comment becomes a block comment
		/// spanning lines.
		/// </summary>
		private static string StripComments(string luaCode)
		{
			StringWriter textWriter = new StringWriter();
			
			bool inInlineComment = false;
			bool inMultiLineComment = false; // --[[ ]]
			
			int i = 0;
			while(i < luaCode.Length)
			{
				if(inMultiLineComment == true)
				{
					if(luaCode[i] == ']' && luaCode.Length > i+1 && luaCode[i+1] == ']') inMultiLineComment = false;
					i++;
					continue;
				}
				
				if(luaCode[i] == '[' && luaCode.Length > i+1 && luaCode[i+1] == '[')
				{
					inMultiLineComment = true;
					i++;
					continue;
				}				
				
				if(inInlineComment == true)
				{
					if(luaCode[i] == '\n') inInlineComment = false;
					i++;
					continue;
				}
				
				if(luaCode[i] == '-' && luaCode.Length > i+1 && luaCode[i+1] == '-')
				{
					inInlineComment = true;
					i++;
					continue;
				}
				
				textWriter.Write(luaCode[i]);
				i++;
			}
			
			return textWriter.ToString().Trim();
		}
		
		/// <summary>
		/// Splits the text inside each call's parentheses into arguments, returning one
		/// FunctionContainer per call. Arguments are split at commas at depth 1 outside
		/// double-quoted strings, so F("a,b", g(1,2), X) yields "a,b", g(1,2) and X, while F()
		/// yields one empty argument.
		/// </summary>
		public static ArrayList GetFunctionCallAndParameters(string luaFile, string function)
		{
			ArrayList functionCallAndParameters = null;
			
			int lastPos = 0;
			int pos = 0;
			int par = 0;
			
			bool noParantheses = false;
			
			ArrayList functionCalls = new ArrayList();
			
			while(pos > -1)
			{
				pos = luaFile.IndexOf(function, pos);
				
				
				if(pos != -1)
				{
					// If "function" starts exactly nine characters before the match, the text
					// reads "function <name>": a declaration, not a call, so it is skipped.
					if(luaFile.LastIndexOf("function", pos, pos+1) == pos-9) 
					{
						pos += function.Length;
						continue;
					}
					// Moving past the name stops the next IndexOf from matching this occurrence
					// again.
					pos += function.Length;
					noParantheses = false;
					for(int i = 0; i < LuaHandler.FUNCTION_NAME_PARANTHESIS_MAX_DISTANCE && pos+i < luaFile.Length; i++)
					{
						if(luaFile[pos+i] == '(')
						{
							par = 1;
							pos = pos+i;
							pos++;
							break;
						}
						else
						{
							if(!Char.IsWhiteSpace(luaFile[pos+i])) 
							{
								noParantheses = true;
								break;
							}
						}
					}
					
					if(noParantheses)
					{
						continue;
					}

					functionCallAndParameters = new ArrayList();
					
					lastPos = pos;
					
					// A double quote not preceded by a backslash toggles string mode, and inside a
					// string, parentheses and commas are ignored.
					bool inString = false;
					
					while(pos < luaFile.Length && par > 0)
					{
						if(luaFile[pos] == '"' && pos > 0 && luaFile[pos-1] != '\\') 
						{
							if(inString == true) inString = false;
							else inString = true;
						}
						if(inString)
						{
							pos++;
							continue;
						}
						
						if(luaFile[pos] == '(') par++;
						else if(luaFile[pos] == ')') 
						{
							par--;
							if(par == 0)
							{
								// The call's own closing parenthesis ends the last argument, and
								// with par at 0 it also ends the loop.
								functionCallAndParameters.Add(luaFile.Substring(lastPos, pos-lastPos).Trim());
								lastPos = pos+1;
							}
						}
						else if(luaFile[pos] == ',' && par == 1)
						{
							functionCallAndParameters.Add(luaFile.Substring(lastPos, pos-lastPos).Trim());
							lastPos = pos+1;
						}
						pos++;
					}
					functionCalls.Add(new FunctionContainer(function, functionCallAndParameters));
				}
			}
			
			return functionCalls;
		}
	}
}
