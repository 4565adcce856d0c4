/*
 * Shows a header whose visible Title is the translation of KeywordTitle, which keeps the
 * untranslated key. While loaded, the control is subscribed to the translation change notifier,
 * and RefreshTranslations re-assigns KeywordTitle so its setter translates the key again. Two help
 * images raise bubbling routed events when clicked. The info image opens help directly when
 * InfoKeyword is set and raises its event only when it is not. The text constructor chains to the
 * int constructor and then sets Title directly, without translation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

using QuariVik;

namespace EvbeZa.Old
{
    /// <summary>
    /// Interaction logic for TitleControl.xaml
    /// </summary>
    [ContentProperty("KeywordTitle")]
    public partial class TitleControl : UserControl, ITranslatable
    {


        /// <summary>
        /// Backing key for KeywordTitle: reading KeywordTitle returns this key, not the translated
        /// text that Title shows.
        /// </summary>
        string _keywordTitle;
        public string KeywordTitle
        {
            get
            {
                return _keywordTitle;
            }
            set
            {
                _keywordTitle = value;
                // Each assignment translates the new key and writes the result into Title,
                // replacing any value that was set on Title directly.
                SetValue(TitleProperty, ZZApplicationSpecific.ApplicationMethods.MethodsProvider.TranslateText(value));
            }
        }
        public static readonly DependencyProperty TitleProperty =
     DependencyProperty.Register("Title", typeof(string), typeof(TitleControl), new PropertyMetadata(string.Empty));
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }



        public static readonly DependencyProperty MouseHelpProperty =
       DependencyProperty.Register("MouseHelp", typeof(bool), typeof(TitleControl), new PropertyMetadata(false));
        public bool MouseHelp
        {
            get
            {
                return (bool)GetValue(MouseHelpProperty);
            }
            set
            {
                SetValue(MouseHelpProperty, value);
            }
        }

        public static readonly DependencyProperty InfoHelpProperty =
       DependencyProperty.Register("InfoHelp", typeof(bool), typeof(TitleControl), new PropertyMetadata(false));
        public bool InfoHelp
        {
            get
            {
                return (bool)GetValue(InfoHelpProperty);
            }
            set
            {
                SetValue(InfoHelpProperty, value);
            }
        }

        public static readonly DependencyProperty InfoKeywordProperty =
      DependencyProperty.Register("InfoKeyword", typeof(string), typeof(TitleControl), new PropertyMetadata(string.Empty));
        public string InfoKeyword
        {
            get
            {
                return (string)GetValue(InfoKeywordProperty);
            }
            set
            {
                SetValue(InfoKeywordProperty, value);
            }
        }
        /// <summary>
        /// A new control is a MainHeader until markup or the two-argument constructor sets another
        /// type.
        /// </summary>
        public static readonly DependencyProperty HeaderTypeProperty =
      DependencyProperty.Register("HeaderType", typeof(HeaderTypes),
                                          typeof(TitleControl), new PropertyMetadata(HeaderTypes.MainHeader));
        public HeaderTypes HeaderType
        {
            get
            {
                return (HeaderTypes)GetValue(HeaderTypeProperty);
            }
            set
            {
                SetValue(HeaderTypeProperty, value);
            }
        }



        // RoutedEvent implementation

        // Declare the routed event  
        public static readonly RoutedEvent InfoMouseClickEvent = EventManager.RegisterRoutedEvent(
            "InfoMouseClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TitleControl));

        // Create the public facing routed event wrapper  
        public event RoutedEventHandler InfoMouseClick
        {
            add
            {
                AddHandler(InfoMouseClickEvent, value);
            }
            remove
            {
                RemoveHandler(InfoMouseClickEvent, value);
            }
        }

        /// <summary>
        /// Raised only by the info image, and only when InfoKeyword is null or empty.
        /// </summary>
        public static readonly RoutedEvent InformationClickEvent = EventManager.RegisterRoutedEvent(
     "InformationClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TitleControl));

        // Create the public facing routed event wrapper  
        public event RoutedEventHandler InformationClick
        {
            add
            {
                AddHandler(InformationClickEvent, value);
            }
            remove
            {
                RemoveHandler(InformationClickEvent, value);
            }
        }

        #region Old
        private void ImageMouseHelp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the mouse event handled stops the raw mouse-down from bubbling on; ancestors
            // see only the routed event raised below.
            e.Handled = true;
            RoutedEventArgs newEventArgs = new RoutedEventArgs(InfoMouseClickEvent);

            // Raise the event, which will bubble up through the element tree.  
            RaiseEvent(newEventArgs);
        }
        private void ImageInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;



            // With a keyword, help opens at once and InformationClick is not raised. With a null
            // or empty keyword, the event bubbles up so an ancestor can respond instead.
            if (!string.IsNullOrEmpty(InfoKeyword))
            {

                ZZApplicationSpecific.ApplicationMethods.MethodsProvider.OpenHelp(InfoKeyword);
                return;
            }


            RoutedEventArgs newEventArgs = new RoutedEventArgs(InformationClickEvent);


            // Raise the event, which will bubble up through the element tree.  
            RaiseEvent(newEventArgs);
        }
        #endregion Old

        public TitleControl(int x)
        {
            // Any exception from InitializeComponent or the handler wiring is caught and
            // discarded, so construction does not throw. If it fails before the handlers are
            // attached, Loaded and Unloaded do nothing for this control.
            try
            {
                InitializeComponent();
                this.Loaded += new RoutedEventHandler(TitleControl_Loaded);
                this.Unloaded += new RoutedEventHandler(TitleControl_Unloaded);
            }
            catch
            {
                
            }
        
        }

        void TitleControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the subscription made in Loaded, so a control taken out of the tree gets
            // no refresh calls. A control that is loaded again subscribes again.
            UnsubscribeTranslationChangedNotifier();
        }

        void TitleControl_Loaded(object sender, RoutedEventArgs e)
        {
            SubscribeTranslationChangedNotifier();
            // A null keyword forces the refresh, so the title matches the current language every
            // time the control loads.
            RefreshTranslations(null);
        }
        public TitleControl(string text, HeaderTypes type) : this(10)
        {
            HeaderType = type;


            // This text is shown as given and is not translated. KeywordTitle stays null, so
            // RefreshTranslations leaves this Title unchanged.
            Title = text;


        }


        public TranslationInfo[] GetTranslationInfo()
        {
            // Gives the translation system one entry for the title, carrying the current key,
            // which may be null.
            TranslationInfo[] infoList ={	new TranslationInfo("Title","The title of TitleControl",KeywordTitle,null)
										};
            return infoList;
        }

        public void SubscribeTranslationChangedNotifier()
        {
            TranslationChangedNotifier.SubscribeChangedNotifier(this);
        }

        public void UnsubscribeTranslationChangedNotifier()
        {
            TranslationChangedNotifier.UnsubscribeChangedNotifier(this);
        }

        public void RefreshTranslations(string keyword)
        {

            // A null keyword refreshes unconditionally; otherwise only a matching key refreshes.
            // For example, keyword "Save" with KeywordTitle "Save" translates again, while "Open"
            // changes nothing.
            if (keyword == null || KeywordTitle == keyword)
            {
                // An empty or null key has nothing to translate, so Title keeps its current value.
                if (!string.IsNullOrEmpty(KeywordTitle))
                {
                    {
                        // This self-assignment is needed because the setter reruns the translation
                        // and writes the fresh text into Title.
                        KeywordTitle = KeywordTitle;
                    }
                }
            }

        }
    }
}
