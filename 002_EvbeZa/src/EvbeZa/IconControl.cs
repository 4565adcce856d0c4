using System.Windows;
using System.Windows.Controls;
using ZZApplicationSpecific;

namespace EvbeZa
{
    /// <summary>
    /// Shows the icon registered for KeywordIcon. The application's icon registry
    /// (ApplicationMethods.GetIconFromKeyword) is asked first; when it has no such icon, the
    /// library's own embedded icon of that name is shown. A null or empty keyword clears the icon.
    /// </summary>
    public class IconControl : ContentControl
    {
        public static readonly DependencyProperty KeywordIconProperty = DependencyProperty.Register(
            "KeywordIcon",
            typeof(string),
            typeof(IconControl),
            new PropertyMetadata(null, OnKeywordIconChanged));

        static IconControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconControl), new FrameworkPropertyMetadata(typeof(IconControl)));
        }

        public string KeywordIcon
        {
            get { return (string)GetValue(KeywordIconProperty); }
            set { SetValue(KeywordIconProperty, value); }
        }

        private static void OnKeywordIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IconControl ic = (IconControl)d;
            string keyword = e.NewValue as string;
            FrameworkElement icon = null;
            if (!string.IsNullOrEmpty(keyword))
            {
                icon = ApplicationMethods.MethodsProvider.GetIconFromKeyword(keyword)
                    ?? QuariVik.Utils.ResManager.getIconFromStream(QuariVik.Utils.ResManager.getIconStreamFromResources(keyword));
            }
            ic.Content = icon;
        }
    }
}
