/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace QuariVik.Controls.FalseColorBar
{
    /// <summary>
    /// Interaktionslogik für FalseColorBar.xaml
    /// </summary>
    public partial class FalseColorBar : UserControl
    {
        public FalseColorBar()
        {
            InitializeComponent();
        }

    }
}
