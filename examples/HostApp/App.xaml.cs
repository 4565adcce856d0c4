using System;
using System.IO;
using System.Windows;
using TranslationsLib;
using ZZApplicationSpecific;

namespace HostApp
{
    /// <summary>
    /// Sets the library up before the main window is made: its icons, the tooth colours and the translations.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string dir = AppDomain.CurrentDomain.BaseDirectory;

            ApplicationData.addToAssemblyIcons(typeof(EvbeZa.TitleControl).Assembly, "QuariVik.res.Icons");
            ApplicationData.ToothSelectionControlColorsDictionaryPath = Path.Combine(dir, "ToothSelectionColors.xml");

            Dictionary_Updater.CurrentLanguage = "english";
            Dictionary_Updater.Dictionary_initializes(Path.Combine(dir, "Languages"));
        }
    }
}
