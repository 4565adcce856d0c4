using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace QuariVik.Utils
{
	public static class ResManager
	{
		/// <summary>
		/// Search for a ressource named [res_nm]
		/// </summary>
		/// <param name="res_nm"></param>
		/// <returns></returns>
		public static FrameworkElement getXamlElementFromResources(string resNm)
		{
			FrameworkElement result = null;

			if (String.IsNullOrEmpty(resNm))
			{
				return null;
			}

			if (!resNm.ToLower().EndsWith(".xaml"))
			{
				resNm += ".xaml";
			}

			// retrieve the executing assembly
			Assembly curAssembly = Assembly.GetExecutingAssembly();
			Stream xamlStream;

			// retrieve a list of all embedded resources
			string[] resources = curAssembly.GetManifestResourceNames();
			for (int i = 0; i < resources.Length; i++)
			{
				// Because this is a suffix match, "a.xaml" also matches "Icons.data.xaml". The
				// first name returned by GetManifestResourceNames wins.
				if (resources[i].ToLower().EndsWith(resNm.ToLower()))
				{
					// found one
					// get it's stream
					using (xamlStream = curAssembly.GetManifestResourceStream(resources[i]))
					{
						// load the XAML in a FrameworkElement
						return (FrameworkElement)XamlReader.Load(xamlStream);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Search for a ressource named [res]
		/// </summary>
		/// <param name="res"></param>
		/// <returns></returns>
		public static Stream getResourceStream(string res)
		{
			var curAssembly = Assembly.GetExecutingAssembly();
			// The name must be the full manifest name, including its namespace prefix. Returns
			// null if no resource has that name.
			return curAssembly.GetManifestResourceStream(res);
		}

		/// <summary>
		/// Search for a icon_resource with the name [icon_nm]
		/// </summary>
		/// <param name="icon_nm"></param>
		/// <returns></returns>
		public static Stream getIconStreamFromResources(string iconm)
		{
			Assembly curAssembly = Assembly.GetExecutingAssembly();
			// For example, "save" becomes "QuariVik.res.Icons.save.xaml". Manifest lookup is
			// case-sensitive and returns null if the resource is absent.
			return curAssembly.GetManifestResourceStream("QuariVik.res.Icons." + iconm + ".xaml");
		}

		/// <summary>
		/// Reads the whole containig icon-xaml file/stream into an framework element
		/// </summary>
		/// <param name="iconStream"></param>
		/// <returns></returns>
		public static FrameworkElement getIconFromStream(Stream iconStream)
		{
			// A null stream yields null, so this can take getIconStreamFromResources' result
			// directly.
			if (iconStream != null)
			{
				return (FrameworkElement)XamlReader.Load(iconStream);
			}
			return null;
		}
	}
}
