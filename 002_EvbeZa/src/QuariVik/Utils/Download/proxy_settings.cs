/*
 * Holds proxy options read from XML; the download helper uses UseProxy, Adress and the
 * credentials.
 */
namespace QuariVik.Utils.Download
{
    public class proxy_settings
    {
        public bool UseDefaultProxy { get; set; }
        public bool UseProxy { get; set; }
        public string Adress { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
