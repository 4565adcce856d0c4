/*
 * A demo window that fills a list with sample treatment rows and connects a pager to the list's
 * page panel once that panel is loaded. One button switches the translations between english and
 * german, and another shows a yes/no message box and prints its answer.
 */
using System;
using System.Windows;
using EvbeZa.MessageBox;
using EvbeZa.Paging;
using TranslationsLib;

namespace HostApp
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The rows are anonymous objects, so the list's bindings reach them only by the
            // property names Tooth, Treatment and Date.
            Treatments.ItemsSource = new[]
            {
                new { Tooth = 16, Treatment = "Crown", Date = new DateTime(2024, 3, 4) },
                new { Tooth = 21, Treatment = "Veneer", Date = new DateTime(2024, 1, 15) },
                new { Tooth = 36, Treatment = "Inlay", Date = new DateTime(2023, 11, 2) },
                new { Tooth = 45, Treatment = "Bridge", Date = new DateTime(2024, 5, 20) },
                new { Tooth = 11, Treatment = "Filling", Date = new DateTime(2023, 9, 8) },
            };
        }

        /// <summary>
        /// The panel is made by the list's ItemsPanelTemplate: the list pages and sorts through it, and the
        /// controller shows and turns its pages.
        /// </summary>
        private void PagePanel_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast throws if a panel of any other type raises this Loaded handler.
            Treatments.PageControl = (VirtualizingUniformPageGrid)sender;
            // The pager's bindings then resolve against the same panel instance the list pages
            // through.
            Pager.DataContext = sender;
        }

        private void SwitchLanguage_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the language: "english" becomes "german", and any other current value,
            // german included, becomes "english".
            Dictionary_Updater.UpdateTransProvider(Dictionary_Updater.CurrentLanguage == "english" ? "german" : "english");
        }

        private void ShowMessageBox_Click(object sender, RoutedEventArgs e)
        {
            ZZMessageBoxResult result = ZZMessageBox.Show("Question", "", ZZMessageBoxButton.YesNo);
            // The reduced result is shown as text, so the answer appears as the enum or value
            // name.
            Answer.Text = result.GetSimpleResult().ToString();
        }
    }
}
