/*
 * Renders the features XML as one HTML page: a linked list of sections, then each section's
 * heading, optional author, interface and description, and a nested list of its features.
 * GetNodeValue reads each field from an attribute or from a child element with the same name, so
 * it handles both attribute-based Section elements and child-element Feature entries.
 */
namespace CosmosDocumentifier
{
	using System;
	using System.IO;
	using System.Xml;

	public class HTMLify
	{
		public static string HTMLIFY_DEFAULT_NAME = "Cosmos Feature Documentation";
		
		public HTMLify()
		{
		}
		
		
		/// <summary>
		/// Returns null when the file is not well-formed XML; other failures, such as a missing
		/// file, are not caught here.
		/// </summary>
		public static XmlDocument GetXML(string fileName)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(fileName);
				return doc;
				
			}
			catch(XmlException)
			{
				return null;
			}
		}
		
		public static string GenerateHTML(XmlDocument xmlDocument)
		{
			return GenerateHTMLFromRoot(xmlDocument.DocumentElement);
		}
		public static string GenerateHTML(XmlDocument xmlDocument, string name)
		{
			return GenerateHTMLFromRoot(xmlDocument.DocumentElement, name);
		}
		
		public static string GenerateHTMLFromRoot(XmlElement xmlRoot)
		{
			return GenerateHTMLFromRoot(xmlRoot, HTMLIFY_DEFAULT_NAME);
		}
		
		/// <summary>
		/// Tries the named attribute first. A missing attribute throws inside the try and leaves
		/// the value null, so the code falls back to the inner text of the first child element with
		/// that name. The result is HTML-encoded, and each literal \n becomes a newline.
		/// </summary>
		public static string GetNodeValue(XmlNode xmlNode, string identifier)
		{
			string name = null;
			
			if(xmlNode.Attributes != null && xmlNode.Attributes.Count > 0)
			{
				try{
					name = xmlNode.Attributes[identifier].Value;
				}
				catch(Exception)
				{
				}
			}
			if(name == null && xmlNode.ChildNodes != null)
			{
				foreach(XmlNode childXml in xmlNode.ChildNodes)
				{
					if(childXml.Name == identifier) 
					{
						name = childXml.InnerText;
						break;
					}
				}
			}			
			if(name != null)
			{
				name = System.Net.WebUtility.HtmlEncode(name);
				// The longer pattern is replaced first so that the space after \n is dropped
				// rather than left at the start of the next line; "a\n b" becomes a, newline, b.
				name = name.Replace("\\n ", "\n");
				name = name.Replace("\\n", "\n");
			}
			
			return name;			
		}
		
		public static string GetNodeId(XmlNode xmlNode)
		{
			return GetNodeValue(xmlNode, "id");
		}
		public static string GetNodeName(XmlNode xmlNode)
		{
			return GetNodeValue(xmlNode, "name");
		}
		public static string GetNodeAuthor(XmlNode xmlNode)
		{
			return GetNodeValue(xmlNode, "author");
		}
		public static string GetNodeInterface(XmlNode xmlNode)
		{
			return GetNodeValue(xmlNode, "interface");
		}
		public static string GetNodeDescription(XmlNode xmlNode)
		{
			return GetNodeValue(xmlNode, "description");
		}
		
		public static string GenerateHTMLFromRoot(XmlElement xmlRoot, string name)
		{						
			StringWriter stringWriter = new StringWriter();
			stringWriter.Write("<HTML>\n<HEAD>\n\t<TITLE>{0}</TITLE>\n</HEAD>\n<BODY>\n", name);
			// Sections are walked twice: first for the anchor list, then for the bodies those
			// anchors point to. A Feature written before any Section is a direct child of the
			// root, so it is listed here as a section and shows "No features specified.".
			if(xmlRoot.ChildNodes != null && xmlRoot.ChildNodes.Count > 0)
			{
				stringWriter.Write("<H1>Feature group list</H1>\n");
				stringWriter.Write("<UL>\n");
				foreach(XmlNode xmlSection in xmlRoot.ChildNodes)
				{
					stringWriter.Write("\t<LI><A href=\"#{0}\">{1}</A></LI>\n", GetNodeId(xmlSection), GetNodeName(xmlSection));
				}
				stringWriter.Write("</UL>\n");
				foreach(XmlNode xmlSection in xmlRoot.ChildNodes)
				{
					stringWriter.Write("<A name=\"{0}\"><H2>{1}</H2></A>\n", GetNodeId(xmlSection), GetNodeName(xmlSection));
					string description = GetNodeDescription(xmlSection);
					// Sections written by Main have no author or interface, so PrintField writes
					// nothing for them.
					PrintField(stringWriter, "Author", GetNodeAuthor(xmlSection));
					PrintField(stringWriter, "Interface", GetNodeInterface(xmlSection));
					if(description != null) stringWriter.Write("Description :<BR />\n<P>{0}</P>\n", description);
					#region Process the features in each section
					if(xmlSection.ChildNodes != null)
					{
						XmlNode featureList = null;
						foreach(XmlNode xmlItem in xmlSection.ChildNodes)
							if(xmlItem.Name == "Features")
							{
								featureList = xmlItem;
								break;
							}
						if(featureList != null)
						{
							stringWriter.Write("<UL>\n");
							foreach(XmlNode xmlChild in featureList.ChildNodes)
							{
								stringWriter.Write("\t<LI><A name=\"{0}\">{1}</A>", GetNodeId(xmlChild), GetNodeName(xmlChild));
								stringWriter.Write("\n<UL>\n");
								stringWriter.Write("<LI>{0}</LI>\n", GetNodeDescription(xmlChild));
								stringWriter.Write("</UL>\n");
								stringWriter.Write("</LI>\n");
							}
							stringWriter.Write("</UL>\n");
						}
						else
							stringWriter.Write("<P>No features specified.</P>\n");
					}
					else stringWriter.Write("<P>No features specified.</P>\n");
					#endregion
				}
			}
			stringWriter.Write("</BODY>\n</HTML>");
			return stringWriter.ToString();
		}
		
		public static void PrintField(StringWriter stringWriter, string fieldName, string fieldValue)
		{
			if(fieldValue != null) 
			{
				stringWriter.Write(fieldName);
				stringWriter.Write(" : ");
				stringWriter.Write(fieldValue);
				stringWriter.Write("\n");
			}
		}
	}
}
