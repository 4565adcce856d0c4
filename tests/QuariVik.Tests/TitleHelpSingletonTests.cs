/*
 * Tests a round trip of TitleHelp through TitleHelpSingleton. A help with one shortcut is saved as
 * an XML file named after its key under the common app-data folder. Loading an unknown key gives
 * an empty help with that key, and loading the saved key restores every field.
 */
using System;
using System.IO;
using QuariVik.InternalViews;
using QuariVik.InternalViews.Data;
using Xunit;

namespace QuariVik.Tests
{
    public class TitleHelpSingletonTests
    {
        [Fact]
        public void SavedTitleHelp_LoadsBackForItsKey()
        {
            string appData = TestEnvironment.AppData;
            var help = new TitleHelp { Key = "A1B2", HelpURL = "help.pdf" };
            var description = new Description();
            description.UpdateText(new Text { Language = LanguageType.ENGLISH, PlainText = "Zoom in", HashReference = "H" });
            help.AddShortCut(new ShortCut
            {
                Name = "Zoom",
                GifURL = "zoom.gif",
                InputSequence = new InputSequence { Modifier = ModifierType.CTRL, Key = "Z", Type = ShortCutType.HOLD },
                Description = description
            });
            var singleton = TitleHelpSingleton.GetInstance();
            singleton.SetTitleHelp(help);
            // saveData writes the help that was last set.
            singleton.saveData();
            Assert.StartsWith(appData, Config.CommonAPI_AppDataDir);
            Assert.True(File.Exists(Path.Combine(Config.CommonAPI_AppDataDir, "TitleHelp", "A1B2.xml")));

            // An unknown key does not throw; it gives an empty help whose key is the requested
            // one.
            singleton.loadData("other");
            Assert.Equal("other", singleton.GetTitleHelp().Key);
            Assert.Empty(singleton.GetTitleHelp().ShortCuts);

            singleton.loadData("A1B2");
            TitleHelp loaded = singleton.GetTitleHelp();
            Assert.Equal("help.pdf", loaded.HelpURL);
            // LastEdited is stamped when the help is saved, so it falls within the last minute.
            Assert.True(loaded.LastEdited > DateTime.Now.AddMinutes(-1));
            ShortCut shortCut = Assert.Single(loaded.ShortCuts);
            // InputSequence.ToString joins the modifier and the key with "+".
            Assert.Equal("CTRL+Z", shortCut.InputSequence.ToString());
            Assert.Equal(ShortCutType.HOLD, shortCut.InputSequence.Type);
            Assert.Equal("zoom.gif", shortCut.GifURL);
            // Only an English text was set, and Description.ToString returns its plain text.
            Assert.Equal("Zoom in", shortCut.Description.ToString());
        }
    }
}
