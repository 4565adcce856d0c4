/*
 * Provides the shared translation lookup and icon loading used by the controls. Translate and
 * IconFiles are filled by ApplicationData. MethodsProvider is a public, assignable instance with
 * virtual members that callers go through, so assigning a derived instance changes translation,
 * icon, help and dental notation behavior for all of them. GetIconFromKeyword searches embedded
 * assembly resources first, then falls back to the scanned icon files, and returns either a XAML
 * element or a bitmap Image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using ZZData;

namespace ZZApplicationSpecific
{
    public class ApplicationMethods
    {
        public static List<FileInfo> IconFiles = null;
        private static readonly string[] supported_imagefiles = new string[] { ".png", ".xaml", ".jpeg", ".jpg" };

        public static ApplicationMethods MethodsProvider = new ApplicationMethods();

        public static Dictionary<string, string> Translate = null;


        /// <summary>
        /// Returns the keyword itself when it is null, empty or unknown, or when no translations
        /// are loaded; TranslateText applies the same rule through the instance.
        /// </summary>
        public static string TranslateOrDefault(string keyword)
        {
            if (!string.IsNullOrEmpty(keyword) && Translate != null && Translate.Keys.Contains(keyword))
            {
                return Translate[keyword];
            }
            return keyword;
        }

        public virtual string TranslateText(string text)
        {
            if (!string.IsNullOrEmpty(text) && Translate != null && Translate.Keys.Contains(text))
            {
                return Translate[text];
            }
            return text;
        }



        /// <summary>
        /// Any exception while decoding leaves null, which GetIconFromKeyword treats as not found.
        /// </summary>
        private static Image createImage(Stream stream)
        {

            Image image = null;
            try
            {
                image = new Image();

                image.HorizontalAlignment = HorizontalAlignment.Center;
                image.VerticalAlignment = VerticalAlignment.Center;
                image.SnapsToDevicePixels = true;
                image.UseLayoutRounding = true;

                var bitmap = new BitmapImage();

                bitmap.BeginInit();
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                image.Source = bitmap;
                
            }
            catch { image = null; }
            return image;
            
        }

        public virtual FrameworkElement GetIconFromKeyword(string keyword)
        {

            if (string.IsNullOrEmpty(keyword)) { return null; }

            if (IconFiles == null) { return null; }

            FrameworkElement ret = null;

            if (keyword == null) { return null; }

            // Matches on the file name without its extension, ignoring case. Example: keyword save
            // matches Save.png and save.XAML.
            List<FileInfo> selectedFiles = IconFiles.Where(x => Path.GetFileNameWithoutExtension(x.Name.ToLower()) == keyword.ToLower()).ToList();

            FileInfo selectedFile = null;

            string[] supported_imgfiles = ApplicationMethods.supported_imagefiles;



            bool resourceIsXaml = false;
            Stream resourcestream = null;


            // Assemblies are tried in registration order and, within each one, extensions in the
            // order .png, .xaml, .jpeg, .jpg. The first resource found ends the search.
            if (ApplicationData.getAssemblyIcons() != null)
            {
                foreach (var assembliconinfo in ApplicationData.getAssemblyIcons())
                {
                    foreach (string ext in supported_imgfiles)
                    {
                        string relnm = keyword + ext;

                        string resourcenm;
                        if (assembliconinfo.ResourceExists(relnm, out resourcenm))
                        {
                            resourcestream = assembliconinfo.Assem.GetManifestResourceStream(resourcenm);
                            resourceIsXaml = resourcestream != null && ext.Equals(".xaml", StringComparison.CurrentCultureIgnoreCase);
                            break;
                        }
                    }
                    if (resourcestream != null) { break; }
                }
            }

            // If a bitmap resource fails to decode, ret stays null and the folder search below is
            // used instead.
            if (resourcestream != null)
            {
                //found an icon as resource
                if (resourceIsXaml)
                {
                    //defined as xaml

                    ret = (FrameworkElement)System.Windows.Markup.XamlReader.Load(resourcestream);

                }
                else
                {
                    //defined as photo

                    Image img = createImage(resourcestream);
                    if (img != null) { return img; }

                }


               




            }

            if (ret == null)
            {

                // An existing .xaml file stops the loop; otherwise each later matching extension
                // replaces the earlier one. Example: with save.png and save.jpg, save.jpg is
                // chosen; with save.png and save.xaml, save.xaml is chosen.
                foreach (var extension in supported_imgfiles)
                {
                    var fileWithExtension = selectedFiles.Where(y => y.Extension.ToLower() == extension.ToLower()).FirstOrDefault();

                    if (fileWithExtension != null)
                    {
                        selectedFile = fileWithExtension;

                        if (File.Exists(selectedFile.FullName) && extension == ".xaml")
                        {
                            break;
                        }
                    }

                }

                if (selectedFile == null) { return null; }

                if (selectedFile != null)
                {
                    // IconFiles is a snapshot from the last rescan, so the file may have been
                    // removed since then. In that case the lookup is retried once with .Icon
                    // appended to the keyword.
                    if (!File.Exists(selectedFile.FullName))
                    {
                        //maybe Icon is not in the keyword but needed for it
                        if (!keyword.EndsWith(".Icon"))
                        {
                            return GetIconFromKeyword(keyword + ".Icon");
                        }
                        return null;
                    }
                    else
                    {


                        if (selectedFile.Extension.ToLower().Equals(".xaml"))
                        {
                            FileStream fileStream = File.OpenRead(selectedFile.FullName);
                            ret = (FrameworkElement)System.Windows.Markup.XamlReader.Load(fileStream);
                            fileStream.Close();
                        }
                    }
                }
            }

            if (ret != null)
            {
                ret.HorizontalAlignment = HorizontalAlignment.Center;
                ret.VerticalAlignment = VerticalAlignment.Center;
                if (ret != null) { return ret; }
            }
            if (ret == null && selectedFile != null)
            {
                // Reading all bytes into memory first means the bitmap does not keep the file
                // open.
                return createImage(new MemoryStream(File.ReadAllBytes(selectedFile.FullName)));
            }
            return null;
        }

        

        public virtual string OpenHelp(string topic)
        {
            return topic;
        }

        /// <summary>
        /// Default used when no derived provider overrides it.
        /// </summary>
        public virtual DentalNotation GetDentalNotationForToothSelectionControl()
        {
            //here is the default
            return DentalNotation.FDI;
        }

        /// <summary>
        /// When the result is false, the out value holds the last name examined, or null for an
        /// assembly with no resources.
        /// </summary>
        private static bool ResourceExists(Assembly assembly, string resourceDir, string resourceName, out string resource)
        {
            resource = null;
            foreach (string manifestResourceName in assembly.GetManifestResourceNames())
            {
                resource = manifestResourceName;
                if (manifestResourceName.StartsWith(resourceDir) && manifestResourceName.EndsWith(resourceName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs lazily as an iterator: the ResourceManager is created on the first MoveNext and
        /// released when enumeration ends or the enumerator is disposed. It reads the assembly's .g
        /// resource set for the current culture.
        /// </summary>
        private static IEnumerable<object> GetResourcePaths(Assembly assembly)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            string resourceBaseName = assembly.GetName().Name + ".g";
            ResourceManager resourceManager = new ResourceManager(resourceBaseName, assembly);
            try
            {
                ResourceSet resourceSet = resourceManager.GetResourceSet(culture, true, true);
                foreach (DictionaryEntry entry in resourceSet)
                {
                    yield return entry.Key;
                }
            }
            finally
            {
                resourceManager.ReleaseAllResources();
            }
        }
    }
}
