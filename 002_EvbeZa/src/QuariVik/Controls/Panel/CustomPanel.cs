/*
 * Declares an empty WPF panel subclass with no layout overrides or state.
 */
namespace QuariVik.Controls.Panel
{
    class CustomPanel : System.Windows.Controls.Panel
    {
        public CustomPanel()
        {

        }
    }
}
