/*
 * Tests TranslationsLib. A language XML file and the files it includes are loaded into the
 * application-wide translations, and TransProvider lookups are run with and without the fallback
 * language. A failed Xml_Serialize write must leave the previous file intact, and
 * RefreshDictionary must clean keywords and texts. Dictionary_Updater's static state is reset in
 * finally blocks.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TranslationsLib;
using Xunit;
using ApplicationData = ZZApplicationSpecific.ApplicationData;
using ApplicationMethods = ZZApplicationSpecific.ApplicationMethods;

namespace QuariVik.Tests
{
	public class TranslationTests
	{
		/// <summary>
		/// Writes a minimal TranslationContainer file from raw XML fragments.
		/// </summary>
		static string LanguageFile(string dir, string name, string translations, string includes = "")
		{
			string path = Path.Combine(dir, name);
			// Nothing is escaped, so keywords, texts and include paths passed in must already be
			// valid XML.
			File.WriteAllText(path, "<TranslationContainer><Translations>" + translations + "</Translations><IncludeFiles>" + includes + "</IncludeFiles></TranslationContainer>");
			return path;
		}

		static string Entry(string keyword, string text)
		{
			return "<Translation><Keyword>" + keyword + "</Keyword><Text>" + text + "</Text></Translation>";
		}

		[Fact]
		public void LanguageFileWithIncludesIsLoadedAndLookedUp()
		{
			string dir = TestEnvironment.NewFolder();
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			LanguageFile(Path.Combine(dir, "sub"), "common.xml", Entry("Save", "Included save") + Entry("Cancel", "Abbrechen"));
			// The include path is relative, and it is resolved against the folder of the including
			// file.
			string main = LanguageFile(dir, "german.xml", Entry("Save", "Speichern"), "<IncludeFile>sub/common.xml</IncludeFile>");

			ApplicationData.addLanguagePath(main);

			// The including file's own entry wins over the included one.
			Assert.Equal("Speichern", ApplicationMethods.TranslateOrDefault("Save"));
			// Cancel exists only in the included file, so includes are merged in.
			Assert.Equal("Abbrechen", ApplicationMethods.MethodsProvider.TranslateText("Cancel"));
			// A keyword with no translation comes back unchanged from TranslateOrDefault.
			Assert.Equal("Unknown", ApplicationMethods.TranslateOrDefault("Unknown"));
		}

		/// <summary>
		/// The strings are keyword/text pairs; an odd count makes the index i + 1 run past the end
		/// and throw.
		/// </summary>
		static TranslationContainer Container(string ns, params string[] keywordsAndTexts)
		{
			var container = new TranslationContainer { Namespace = ns };
			for (int i = 0; i < keywordsAndTexts.Length; i += 2)
			{
				container.Trans_List.Add(new Translation { Keyword = keywordsAndTexts[i], Text = keywordsAndTexts[i + 1] });
			}
			// RefreshDictionary builds the lookup dictionary from Trans_List, and the lookups
			// depend on it.
			container.RefreshDictionary();
			return container;
		}

		[Fact]
		public void TransProviderLooksUpWithAndWithoutTheFallbackLanguage()
		{
			var provider = new TransProvider("german");
			provider.Add("buttons", Container("buttons", "Save", "Speichern"));
			// arc maps a language to its namespace containers; here it holds the english fallback.
			Dictionary_Updater.arc = new Dictionary<string, Dictionary<string, TranslationContainer>>
			{
				{ "english", new Dictionary<string, TranslationContainer>
					{
						{ "buttons", Container("buttons", "Save", "Save") },
						{ "dialogs", Container("dialogs", "Close", "Close the window") },
					}
				}
			};

			try
			{
				Dictionary_Updater.UseFallBackLanguage = false;
				Assert.True(provider.TryGetTranslationValue("Save", out string saved));
				Assert.Equal("Speichern", saved);
				// GetNamespace returns the namespace where the keyword was found.
				Assert.Equal("buttons", provider.GetNamespace("Save"));
				Assert.False(provider.TryGetTranslationValue("Close", out string _));
				// With the fallback off, a keyword outside the provider's namespaces gives this
				// marker text from the indexer.
				Assert.Equal("No Namespace Included", provider["Close"]);

				Dictionary_Updater.UseFallBackLanguage = true;
				// The fallback finds keys in any namespace file of the fallback language.
				Assert.True(provider.TryGetTranslationValue("Close", out string closed));
				Assert.Equal("Close the window", closed);
				// With the fallback on, a keyword found nowhere gives a different marker text.
				Assert.Equal("No translation", provider["Missing"]);
			}
			finally
			{
				Dictionary_Updater.UseFallBackLanguage = false;
				Dictionary_Updater.arc = new Dictionary<string, Dictionary<string, TranslationContainer>>();
			}
		}

		[Fact]
		public void FailedWriteKeepsTheOldFileAndThrows()
		{
			// Xml_Serialize is reached by reflection, so exceptions it throws arrive wrapped in
			// TargetInvocationException.
			var xml = typeof(TranslationContainer).Assembly.GetType("TranslationsLib.Xml_Serialize");
			var write = xml.GetMethod("Write").MakeGenericMethod(typeof(TranslationContainer));
			var read = xml.GetMethod("Read").MakeGenericMethod(typeof(TranslationContainer));
			string dir = TestEnvironment.NewFolder();
			string path = Path.Combine(dir, "german.xml");
			write.Invoke(null, new object[] { path, Container("ns", "Save", "Speichern") });

			// A text cut inside an emoji keeps a lone surrogate, which XML cannot hold, so the second write fails.
			Assert.Throws<TargetInvocationException>(() => write.Invoke(null, new object[] { path, Container("ns", "Save", "Bad\uD83D") }));
			var kept = (TranslationContainer)read.Invoke(null, new object[] { path });
			Assert.Equal("Speichern", kept.Trans_List[0].Text);
			// Only german.xml is left in the folder, so the failed write leaves no extra file
			// behind.
			Assert.Single(Directory.GetFiles(dir));

			// After the failure the same path can be written normally.
			write.Invoke(null, new object[] { path, Container("ns", "Save", "Sichern") });
			Assert.Equal("Sichern", ((TranslationContainer)read.Invoke(null, new object[] { path })).Trans_List[0].Text);
		}

		[Fact]
		public void RefreshDictionaryCleansTheTexts()
		{
			// The keyword " Title " is stored trimmed as "Title"; changing the Text and refreshing
			// rebuilds the dictionary from the list.
			var container = Container("ns", " Title ", "\n\t Hello\\n\r\nWorld\\tTab  ");
			container.Trans_List[0].Text = "Changed";
			container.RefreshDictionary();
			Assert.Equal("Changed", container.dic["Title"]);

			var cleaned = Container("ns", "Key", "\n\t Hello\\n\r\nWorld\\tTab  ");
			// Outer whitespace is trimmed, the literal "\n" and "\t" escapes become a newline and
			// a tab, and the real CR LF line break is dropped.
			Assert.Equal("Hello\nWorld\tTab", cleaned.dic["Key"]);
		}
	}
}
