/*
 * Tests the parsing and HTML pieces directly, without running the program: loading a Lua string
 * table, splitting a call's arguments, scanning a folder tree for calls, and turning a features
 * XML document into HTML or failing to load one.
 */
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Xunit;

namespace CosmosDocumentifier.Tests
{
	public class StringDefinitionTests
	{
		[Fact]
		public void KeepsEnglishValuesOutsideCommentsAndOtherLocales()
		{
			// Covers a line comment, a block comment, and three locale blocks with the English
			// branch first, in an `elseif`, and absent.
			string lua = "A = \"a\"; -- a comment\n"
				+ "--[[ B = \"commented\";\n"
				+ "C = \"commented too\" ]]\n"
				+ "D = \"d\"\n"
				+ "if ( GetLocale() == \"deDE\" ) then\n"
				+ "\tA = \"deutsch\";\n"
				+ "elseif ( GetLocale() == \"frFR\" ) then\n"
				+ "\tA = \"francais\";\n"
				+ "end\n"
				+ "if ( GetLocale() == \"enUS\" ) then\n"
				+ "\tE = \"english\";\n"
				+ "elseif ( GetLocale() == \"deDE\" ) then\n"
				+ "\tE = \"deutsch\";\n"
				+ "end\n"
				+ "if ( GetLocale() == \"deDE\" ) then\n"
				+ "\tF = \"deutsch\";\n"
				+ "elseif ( GetLocale() == \"enUS\" ) then\n"
				+ "\tF = \"english\";\n"
				+ "end\n"
				+ "if ( GetLocale() == \"frFR\" ) then\n"
				+ "\tF = \"francais\";\n"
				+ "end\n"
				+ "G = \"g\"\n";
			StringDefinition sd = StringDefinition.LoadDefinition(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(lua))));
			// Stored values keep their surrounding quotes. `A` stays `"a"` even though later
			// German and French branches assign it again.
			Assert.Equal("\"a\"", sd.Definitions["A"]);
			Assert.False(sd.Definitions.ContainsKey("B"));
			Assert.False(sd.Definitions.ContainsKey("C"));
			Assert.Equal("\"d\"", sd.Definitions["D"]);
			// The `enUS` branch is kept whether it comes first or as an `elseif`, while a block
			// with no English branch adds nothing.
			Assert.Equal("\"english\"", sd.Definitions["E"]);
			Assert.Equal("\"english\"", sd.Definitions["F"]);
			Assert.Equal("\"g\"", sd.Definitions["G"]);
		}
	}

	public class FunctionCallTests
	{
		[Fact]
		public void SplitsArgumentsAtCommasOutsideStringsUntilTheCallCloses()
		{
			// Commas inside the nested `Get(...)` call and inside the quoted string do not split.
			// Each argument comes back trimmed and with its text unchanged.
			ArrayList calls = LuaHandler.GetFunctionCallAndParameters("Register(a, Get(b, c), \"x, (y)\", TEXT(K))", "Register");
			Assert.Single(calls);
			ArrayList args = ((FunctionContainer)calls[0]).FunctionArgs;
			Assert.Equal(new object[] { "a", "Get(b, c)", "\"x, (y)\"", "TEXT(K)" }, args.ToArray());
		}

		[Fact]
		public void SkipsDefinitionsLongerNamesCommentsAndOtherFiles()
		{
			string folder = Directory.CreateTempSubdirectory("cosmosdoc").FullName;
			try
			{
				Directory.CreateDirectory(Path.Combine(folder, "Addon"));
				// Only `Register(e)` qualifies: the `function` definition, the longer name
				// `RegisterAll`, the line comment and the block comment are all passed over.
				File.WriteAllText(Path.Combine(folder, "Addon", "Addon.lua"), "x = 1;\nfunction Register(a)\nend\nRegisterAll(b)\n-- Register(c)\n--[[\nRegister(d)\n]]\nRegister(e)\n");
				// The same call in a file named `CosmosTest.lua` and in a `.txt` file must not be
				// collected; `Bindings.lua` holds only an unclosed bracket inside a comment.
				File.WriteAllText(Path.Combine(folder, "Addon", "CosmosTest.lua"), "Register(f)\n");
				File.WriteAllText(Path.Combine(folder, "Addon", "Addon.txt"), "Register(g)\n");
				File.WriteAllText(Path.Combine(folder, "Addon", "Bindings.lua"), "-- key bindings [");
				ArrayList calls = LuaHandler.GetFunctionCallAndParametersFromDirectory(folder, "Register");
				Assert.Single(calls);
				Assert.Equal("Register(e)", calls[0].ToString());
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}

	public class HTMLifyTests
	{
		[Fact]
		public void WritesTitleAuthorInterfaceAndSectionsWithoutFeatures()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<CosmosFeatures><Section id=\"s1\" name=\"One\" author=\"Me\"><interface>1300</interface><Features /></Section><Section id=\"s2\" name=\"Two\" /></CosmosFeatures>");
			string html = HTMLify.GenerateHTML(doc, "My Title");
			Assert.Contains("<TITLE>My Title</TITLE>", html);
			// An empty `Features` element still produces an empty list, and author and interface
			// lines appear only when given.
			Assert.Contains("<H2>One</H2></A>\nAuthor : Me\nInterface : 1300\n<UL>\n</UL>\n", html);
			// A section with no `Features` element gets this paragraph instead, and with no
			// description attribute no Description line is written.
			Assert.Contains("<H2>Two</H2></A>\n<P>No features specified.</P>\n", html);
			Assert.DoesNotContain("Description :", html);
		}

		[Fact]
		public void GetXMLReturnsNullForAMalformedFile()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "<CosmosFeatures><Section></CosmosFeatures>");
			// The `Section` element is never closed, and the loader returns null for it instead of
			// throwing.
			Assert.Null(HTMLify.GetXML(file));
			File.Delete(file);
		}
	}
}
