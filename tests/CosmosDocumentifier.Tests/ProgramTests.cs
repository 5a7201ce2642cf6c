/*
 * Tests the built program end to end: each test starts it with `dotnet` as a separate process, in
 * a fresh temporary folder, against the sample Interface folder placed next to the test binaries.
 * `Run` captures what the process prints and reads the XML and HTML files it leaves in its working
 * directory, then deletes the folder. The XML is then parsed with `XmlDocument` and checked by
 * XPath, while the HTML is checked by substring.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace CosmosDocumentifier.Tests
{
	// The four jobs, each run through LuaHandler.Main as the built program in a working folder of its own.
	public class ProgramTests
	{
		/// <summary>
		/// The sample addon tree is copied beside the test assembly, so this path does not depend
		/// on the current directory; it is passed as the first program argument.
		/// </summary>
		private static string SampleInterface = Path.Combine(AppContext.BaseDirectory, "Interface");

		// Returns what the program printed, and the XML and HTML files it wrote (null when not written).
		private static string Run(out string xml, out string html, params string[] args)
		{
			// Each call gets its own folder, so output files from one test can never be read by
			// another.
			string folder = Directory.CreateTempSubdirectory("cosmosdoc").FullName;
			try
			{
				ProcessStartInfo start = new ProcessStartInfo("dotnet");
				start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "CosmosDocumentifier.dll"));
				foreach(string arg in args) start.ArgumentList.Add(arg);
				start.WorkingDirectory = folder;
				start.RedirectStandardOutput = true;
				Process process = Process.Start(start);
				// Standard output is read to the end before waiting, so a full pipe cannot stall
				// the child while the test waits for it to exit.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				string xmlFile = Path.Combine(folder, "CosmosFeaturesDocumentation.xml");
				string htmlFile = Path.Combine(folder, "CosmosFeaturesDocumentation.html");
				// Both files are read here, before the `finally` deletes the folder; a missing
				// file becomes null, which the no-argument test relies on.
				xml = File.Exists(xmlFile) ? File.ReadAllText(xmlFile) : null;
				html = File.Exists(htmlFile) ? File.ReadAllText(htmlFile) : null;
				return output;
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		private static XmlDocument Load(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc;
		}

		[Fact]
		public void NoArgumentsPrintsUsageAndWritesNothing()
		{
			string xml, html;
			string output = Run(out xml, out html);
			Assert.Contains("usage : CosmosDocumentifier <path to the WoW directory>", output);
			Assert.Contains("CosmosDocumentifier Interface MegaOption 1 3 0", output);
			Assert.Null(xml);
			Assert.Null(html);
		}

		[Fact]
		public void WritesSectionsAndFeaturesResolvedThroughTheStringTables()
		{
			string xml, html;
			Run(out xml, out html, SampleInterface);
			XmlElement root = Load(xml).DocumentElement;

			XmlNodeList sections = root.SelectNodes("Section");
			Assert.Equal(1, sections.Count);
			Assert.Equal("COS_SAMPLE_SEPARATOR", sections[0].Attributes["id"].Value);
			Assert.Equal("Main Options", sections[0].Attributes["name"].Value);
			// A verbatim string, so the expected value holds a literal backslash-n as written in
			// the string table, not a line break.
			Assert.Equal(@"Options of the sample addon.\nSet them in the Cosmos window.", sections[0].Attributes["description"].Value);

			// Sections are counted only as direct children of the root, but features are found at
			// any depth, below their section.
			XmlNodeList features = root.SelectNodes("//Feature");
			Assert.Equal(3, features.Count);
			Assert.Equal("COS_SAMPLE_ENABLE", features[0]["id"].InnerText);
			Assert.Equal("Enable sample", features[0]["name"].InnerText);
			Assert.Equal("Turns the sample addon on.", features[0]["description"].InnerText);
			Assert.Equal("Frame size", features[1]["name"].InnerText);
			// The angle brackets and ampersand come back from `InnerText` unescaped, so the XML
			// writer must have escaped them.
			Assert.Equal("Sets the <size> & shape of the sample frame.", features[1]["description"].InnerText);
			Assert.Equal("Greeting", features[2]["name"].InnerText);
			Assert.Equal("Says hello, then goodbye", features[2]["description"].InnerText);
			Assert.DoesNotContain("End of Options", xml);
		}

		[Fact]
		public void TurnsTheXmlIntoHtml()
		{
			string xml, html;
			Run(out xml, out html, SampleInterface);
			Assert.Contains("<TITLE>Cosmos Feature Documentation</TITLE>", html);
			Assert.Contains("<LI><A href=\"#COS_SAMPLE_SEPARATOR\">Main Options</A></LI>", html);
			Assert.Contains("<A name=\"COS_SAMPLE_SEPARATOR\"><H2>Main Options</H2></A>", html);
			// This string is not verbatim, so here `\n` is a real line break: the backslash-n
			// stored in the XML description becomes a newline in the HTML.
			Assert.Contains("<P>Options of the sample addon.\nSet them in the Cosmos window.</P>", html);
			// In the HTML the same description appears with `&lt;`, `&gt;` and `&amp;`, and each
			// feature is an anchor followed by a list.
			Assert.Contains("<A name=\"COS_SAMPLE_SIZE\">Frame size</A>\n<UL>\n<LI>Sets the &lt;size&gt; &amp; shape of the sample frame.</LI>", html);
		}

		[Fact]
		public void DocumentsAnotherFunctionWithTheGivenIndices()
		{
			string xml, html;
			// The trailing arguments are the function name to scan for and three argument indices;
			// they replace the defaults and yield a single top-level feature.
			Run(out xml, out html, SampleInterface, "MegaOption", "1", "3", "0");
			XmlNodeList features = Load(xml).DocumentElement.SelectNodes("Feature");
			Assert.Equal(1, features.Count);
			Assert.Equal("SAMPLE_MEGA", features[0]["id"].InnerText);
			Assert.Equal("Enable sample", features[0]["name"].InnerText);
			Assert.Equal("Turns the sample addon on.", features[0]["description"].InnerText);

			// a name index that is not a number keeps the default, argument 2
			Run(out xml, out html, SampleInterface, "MegaOption", "one", "3", "0");
			Assert.Equal("1", Load(xml).DocumentElement["Feature"]["name"].InnerText);
		}
	}
}
