/*
 * Drives a WPF paging bar: the current page, the page count and a row of jump-page items that a
 * template shows through named parts. Template buttons, clicks on list-box items and the mouse
 * wheel all write CurrentPage, whose coercion keeps it inside the page range. Its change callback
 * recomputes the visible row and the move flags, then raises the bubbling PageChanged event.
 * Changing PageCount or MaxPageButtons rebuilds the row items, so the item collection created in
 * the constructor must exist before either of them changes. OnApplyTemplate must run before the
 * buttons and list box are wired and given the controller as their DataContext.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using ZZHelper;

namespace EvbeZa.Paging
{
    public class PagePanelController : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Bubbling event that carries the old and new page. OnCurrentPageChanged raises it after
        /// each accepted change, so handlers see the coerced value rather than the value a caller
        /// asked for.
        /// </summary>
        public static readonly RoutedEvent PageChangedEvent = EventManager.RegisterRoutedEvent("PageChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<int>), typeof(PagePanelController));

        /// <summary>
        /// 속성이 이벤트를 발생시키는 주체
        /// </summary>
        [Category("Behavior")]
        public event RoutedPropertyChangedEventHandler<int> PageChanged
        {
            add {AddHandler(PageChangedEvent, value);}
            remove {RemoveHandler(PageChangedEvent, value);}
        }

        /// <summary>
        /// 속성이 변경될 때 라우티드 이벤트를 발생시킴.
        /// </summary>
        private void raisePageChangedEvent(int oldVal, int newVal)
        {
            // RoutedEvent must be set on the args because RaiseEvent rejects args that name no
            // routed event.
            var arg = new RoutedPropertyChangedEventArgs<int>(oldVal,newVal)
            {
                RoutedEvent = PagePanelController.PageChangedEvent
            };
            this.RaiseEvent(arg);

        }

        /// <summary>
        /// Template parts found in OnApplyTemplate. Any of them stays null when the template lacks
        /// that part, and OnButtonClick then simply never matches it.
        /// </summary>
        ButtonBase _PreviousButton, _NextButton, _LastButton, _FirstButton;

        ListBox _PageItemListBox;

        /// <summary>
        /// Backs ShowLastPageButtonAlways as a plain field, so setting it starts no refresh; the
        /// row picks the new value up only at the next page change or rebuild.
        /// </summary>
        bool _ShowLastPageButtonAlways = false;

        public PagePanelController()
        {
            // One handler catches every Click that bubbles out of the template; OnButtonClick
            // tells the parts apart by OriginalSource.
            this.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnButtonClick));
            // JumpPageButtonItemsProperty is registered without a default, so each instance gets
            // its own collection here; initPageButtons calls Clear on it and would fail on null.
            this.JumpPageButtonItems = new ObservableCollection<JumpPageButtonItem>();
        }


        /// <summary>
        /// 버튼 이벤트를 처리함
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == _PreviousButton)
            {
                // Steps need no bounds check here, because the coercion callback keeps CurrentPage
                // between 0 and PageCount - 1.
                this.CurrentPage--;
            }
            else if (e.OriginalSource == _NextButton)
            {
                this.CurrentPage++;
            }
            else if (e.OriginalSource == _LastButton)
            {
                // With PageCount 0 this asks for page -1, which coercion turns into 0.
                this.CurrentPage = this.PageCount - 1;
            }
            else if (e.OriginalSource == _FirstButton)
            {
                this.CurrentPage = 0;
            }
        }




        protected override void OnPreviewMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            base.OnMouseWheel(e);

            // A positive delta (the wheel turned away from the user) moves forward, and a zero or
            // negative delta moves back. The range checks leave the page alone at either end.
            if (e.Delta > 0.5 && this.CurrentPage + 1 < this.PageCount)
            {
                this.CurrentPage = this.CurrentPage + 1;
            }
            else if (e.Delta < 0.5 && this.CurrentPage > 0)
            {
                this.CurrentPage = this.CurrentPage - 1;
            }
        }


        /// <summary>
        /// The row of jump-page items shown by the template. refreshJumpPageButtonItems reuses
        /// these items and rewrites their properties; the collection itself is only cleared and
        /// refilled by initPageButtons.
        /// </summary>
        public ObservableCollection<JumpPageButtonItem> JumpPageButtonItems
        {
            get { return (ObservableCollection<JumpPageButtonItem>)GetValue(JumpPageButtonItemsProperty); }
            set { SetValue(JumpPageButtonItemsProperty, value); }
        }

        public static readonly DependencyProperty JumpPageButtonItemsProperty =
            DependencyProperty.Register("JumpPageButtonItems", typeof(ObservableCollection<JumpPageButtonItem>), typeof(PagePanelController));




        public bool ShowNavigationButtons
        {
            get { return (bool)GetValue(ShowNavigationButtonsProperty); }
            set { SetValue(ShowNavigationButtonsProperty, value); }
        }

        public static readonly DependencyProperty ShowNavigationButtonsProperty =
            DependencyProperty.Register("ShowNavigationButtons", typeof(bool), typeof(PagePanelController), new PropertyMetadata(true));




        /// <summary>
        /// 템플릿이 적용될 때 이벤트 설정 확장
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.Template != null)
            {
                // Each part is looked up by name in the template. A missing part, or one that is
                // not a ButtonBase, leaves its field null.
                this._PreviousButton = this.Template.FindName("PART_PreviousButton", this) as System.Windows.Controls.Primitives.ButtonBase;
                this._NextButton = this.Template.FindName("PART_NextButton", this) as System.Windows.Controls.Primitives.ButtonBase;

                this._LastButton = this.Template.FindName("PART_LastButton", this) as System.Windows.Controls.Primitives.ButtonBase;
                this._FirstButton = this.Template.FindName("PART_FirstButton", this) as System.Windows.Controls.Primitives.ButtonBase;

                // The old list box is unhooked before the new lookup. Without this, a reapplied
                // template would keep the previous list box wired, or the same list box would get
                // a second handler.
                if (this._PageItemListBox != null)
                {
                    this._PageItemListBox.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(_PageItemListBox_MouseLeftButtonUp);
                }

                this._PageItemListBox = this.Template.FindName("PART_JumpPage_ListBox", this) as ListBox;

                if (this._PageItemListBox != null)
                {
                    this._PageItemListBox.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(_PageItemListBox_MouseLeftButtonUp);
                }


                // The parts get the controller as their DataContext, so bindings inside them
                // resolve against the controller's own properties.
                setDataContextToControl(this._PreviousButton);
                setDataContextToControl(this._LastButton);

                setDataContextToControl(this._NextButton);
                setDataContextToControl(this._FirstButton);
                setDataContextToControl(this._PageItemListBox);
            }
        }

        void _PageItemListBox_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {



            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            if (originalSource != null)
            {

                // Walks up from the clicked element to its ListBoxItem. A click that finds no item
                // returns at once.
                ListBoxItem listItem = UIHelper.FindVisualParent<ListBoxItem>(originalSource);

                if (listItem == null)
                {
                    return;
                }
                else
                {
                    // The item's DataContext is the JumpPageButtonItem it shows. Its Page goes
                    // through the same coercion as any other page change.
                    JumpPageButtonItem item = listItem.DataContext as JumpPageButtonItem;

                    if (item != null)
                    {
                        this.CurrentPage = item.Page;
                    }
                }
            }
        }



        /// <summary>
        /// 생성 시 참조된 다른 UIElement들에 DataContext를 적용함
        /// </summary>
        private void setDataContextToControl(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }

            element.DataContext = this;

        }

        /// <summary>
        /// 페이지 버튼 최대 개수
        /// </summary>
        public int MaxPageButtons
        {
            get { return (int)GetValue(MaxPageButtonsProperty); }
            set { SetValue(MaxPageButtonsProperty, value); }
        }

        /// <summary>
        /// Defaults to 5, and any change rebuilds the row through OnMaxPageButtonsChanged.
        /// </summary>
        public static readonly DependencyProperty MaxPageButtonsProperty =
                    DependencyProperty.Register("MaxPageButtons", typeof(int), typeof(PagePanelController), new PropertyMetadata(5, OnMaxPageButtonsChanged));

        private static void OnMaxPageButtonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            PagePanelController controller = (PagePanelController)d;

            controller.initPageButtons();


        }

        public EJumpPageButtonDisplayMode JumpPageButtonDisplayMode
        {
            get {  return (EJumpPageButtonDisplayMode)GetValue(JumpPageButtonDisplayModeProperty); }
            set { SetValue(JumpPageButtonDisplayModeProperty, value); }
        }

        public static readonly DependencyProperty JumpPageButtonDisplayModeProperty =
            DependencyProperty.Register("JumpPageButtonDisplayMode", typeof(EJumpPageButtonDisplayMode), typeof(PagePanelController), new PropertyMetadata(EJumpPageButtonDisplayMode.HideContent,OnJumpPageButtonContentChanged));


        private static void OnJumpPageButtonContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Callers can only read it; the page and count callbacks set it to CurrentPage &lt;
        /// PageCount - 1, so with PageCount 10 it is false on page 9.
        /// </summary>
        public bool CanMoveForward
        {
            get { return (bool)GetValue(CanMoveForwardProperty); }
            private set { SetValue(CanMoveForwardProperty, value); }
        }


        /// <summary>
        /// True while CurrentPage is above 0. The same callbacks as CanMoveForward keep it up to
        /// date.
        /// </summary>
        public bool CanMoveBack
        {
            get { return (bool)GetValue(CanMoveBackProperty); }
            set { SetValue(CanMoveBackProperty, value); }
        }


        public int CurrentPage
        {
            get { return (int)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        /// <summary>
        /// Clamps the requested page to 0 through PageCount - 1, and to 0 when there are no pages.
        /// Example: with PageCount 10 a request for 12 gives 9 and a request for -3 gives 0. The
        /// property system keeps the requested base value, so a later CoerceValue can release it.
        /// </summary>
        private static object CoerceCurrentPageProperty(DependencyObject d, object baseValue)
        {
            PagePanelController controller = (PagePanelController)d;
            int value = (int)baseValue;

            if (value < 0)
            {
                return 0;
            }
            else if (value >= controller.PageCount && controller.PageCount != 0)
            {
                return controller.PageCount - 1;
            }
            else if (controller.PageCount == 0)
            {
                return 0;
            }
            else
            {
                return baseValue;
            }
        }


        /// <summary>
        /// Setting it runs OnPageCountChanged, which rebuilds the row and re-clamps CurrentPage.
        /// </summary>
        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }

        }


        public bool ShowLastPageButtonAlways
        {
            get { return _ShowLastPageButtonAlways; }
            set { _ShowLastPageButtonAlways = value; }
        }



        private static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            // Re-runs coercion of CurrentPage against the current PageCount before the row and
            // flags are computed from it.
            d.CoerceValue(e.Property);
            PagePanelController controller = (PagePanelController)d;

            int newPage = (int)e.NewValue;

            int oldPage = (int)e.OldValue;


            // The direction of travel decides which way the row's start is nudged. A jump of many
            // pages and a single step are treated alike.
            controller.refreshJumpPageButtonItems(newPage > oldPage);

            // The flags are read from the effective CurrentPage, not from e.NewValue.
            controller.CanMoveForward = controller.CurrentPage < controller.PageCount - 1;
            controller.CanMoveBack = controller.CurrentPage > 0;

            //페이지 변경 이벤트 발생
            controller.raisePageChangedEvent(oldPage, newPage);
        }


        private static void OnPageCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PagePanelController controller = (PagePanelController)d;

            // The flags are set before the page is re-clamped below. If the clamp moves the page,
            // OnCurrentPageChanged sets them again.
            controller.CanMoveForward = controller.CurrentPage < controller.PageCount - 1;
            controller.CanMoveBack = controller.CurrentPage > 0;

            controller.initPageButtons();

            // The page is clamped to the new count, or released to a page asked for before there
            // were enough pages; a change runs OnCurrentPageChanged, which refreshes the row and
            // the flags.
            controller.CoerceValue(CurrentPageProperty);
        }

        /// <summary>
        /// Rebuilds the row with fresh items, one for each slot: MaxPageButtons 5 and PageCount 3
        /// give 3 items, and PageCount 0 gives none. Because of this, the row never holds more
        /// items than pages.
        /// </summary>
        private void initPageButtons()
        {
            this.JumpPageButtonItems.Clear();

            for (int i = 0; i < Math.Min(this.MaxPageButtons, this.PageCount); i++)
            {
                this.JumpPageButtonItems.Add(new JumpPageButtonItem());
            }
            // No direction is known after a rebuild, so the start is nudged back by one.
            this.refreshJumpPageButtonItems(false);
        }

        /// <summary>
        /// 페이지 이동 버튼 항목을 갱신함
        /// </summary>
        /// <param name="higher">선택된 페이지가 우측으로 바뀌었는지 여부</param>
        private void refreshJumpPageButtonItems(bool higher)
        {
            // startPage is the first page shown in the row, placed so the current page sits
            // near the middle and nudged one step toward the direction of travel. Example: 5
            // buttons, CurrentPage 7, moving forward gives 7 - 2 + 1 = 6, so the row shows pages 6
            // to 10.
            int startPage = this.CurrentPage - (this.JumpPageButtonItems.Count / 2) + (higher ? 1 : -1);

            // Stops the row from starting before page 0. Example: current page 1, 5 buttons,
            // moving back gives 1 - 2 - 1 = -2, which becomes 0.
            startPage = startPage < 0 ? 0 : startPage;
            // Keeps the current page in a slot that shows pages: all of them, or all but the last
            // two while the gap and the final page are shown. Example: 5 buttons, PageCount 20,
            // moving back to 4 gives a start of 1, which would put page 4 on the gap, so the row
            // starts at 2 and shows 2, 3, 4, gap, 19.
            int pageSlots = ShowLastPageButtonAlways && PageCount - startPage > this.JumpPageButtonItems.Count ? this.JumpPageButtonItems.Count - 2 : this.JumpPageButtonItems.Count;
            // Pulls the start back so it is not past the current page, and forward so the current
            // page still falls inside the slots that show pages.
            startPage = Math.Max(Math.Min(startPage, this.CurrentPage), this.CurrentPage - pageSlots + 1);
            // Keeps the row from running past the last page. Example: 5 buttons, PageCount 20,
            // current page 19 gives a start of 18, moved back to 15, so pages 15 to 19 show. The
            // result stays at 0 or above because the row never has more items than pages.
            startPage = startPage + this.JumpPageButtonItems.Count > PageCount ? PageCount - this.JumpPageButtonItems.Count : startPage;


            for (int i = 0; i < this.JumpPageButtonItems.Count; i++)
            {
                // Items are reused between refreshes, so each pass first clears the gap flag left
                // by the last one.
                this.JumpPageButtonItems[i].IsThreeDotPageButton = false;

                // The last two slots become a gap and the final page only when
                // ShowLastPageButtonAlways is set and more pages remain from startPage than there
                // are slots.
                if (ShowLastPageButtonAlways && i >= JumpPageButtonItems.Count - 2 && PageCount - startPage > this.JumpPageButtonItems.Count)   //라스트 페이지가 출력되면
                {
                    if (i == JumpPageButtonItems.Count - 2)
                    {
                        JumpPageButtonItems[i].IsThreeDotPageButton = true;
                        // Page -1 marks the gap as a slot that holds no page.
                        JumpPageButtonItems[i].Page = -1;
                        JumpPageButtonItems[i].IsCurrent = false;
                    }
                    else if (i == JumpPageButtonItems.Count - 1)
                    {
                        this.JumpPageButtonItems[i].Page = this.PageCount - 1;
                        this.JumpPageButtonItems[i].IsCurrent = PageCount - 1 == CurrentPage;
                    }
                }
                else
                {

                    // Ordinary slots show consecutive pages from startPage, and IsCurrent marks
                    // the one equal to CurrentPage.
                    this.JumpPageButtonItems[i].Page = startPage + i;
                    this.JumpPageButtonItems[i].IsCurrent = this.CurrentPage == startPage + i;
                }

            }
        }

        #region "Dependency Property"

        public static readonly DependencyProperty CanMoveForwardProperty =
            DependencyProperty.Register("CanMoveForward", typeof(bool), typeof(PagePanelController), new PropertyMetadata(false));

        public static readonly DependencyProperty CanMoveBackProperty =
            DependencyProperty.Register("CanMoveBack", typeof(bool), typeof(PagePanelController), new PropertyMetadata(false));

        /// <summary>
        /// Binds two-way by default, so a bound source follows button clicks and wheel moves. Every
        /// value passes CoerceCurrentPageProperty, and each change runs OnCurrentPageChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage", typeof(int), typeof(PagePanelController), new FrameworkPropertyMetadata(
                0,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnCurrentPageChanged),
                new CoerceValueCallback(CoerceCurrentPageProperty)));

        /// <summary>
        /// Defaults to 0 pages, which holds CurrentPage at 0 and leaves the row empty.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty =
            DependencyProperty.Register("PageCount", typeof(int), typeof(PagePanelController), new PropertyMetadata(0, new PropertyChangedCallback(OnPageCountChanged)));

        #endregion

        static PagePanelController()
        {

            // Makes the control look up the default style keyed by its own type instead of
            // Control's. That style supplies the template whose named parts OnApplyTemplate
            // searches.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PagePanelController), new FrameworkPropertyMetadata(typeof(PagePanelController)));
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propnm with the calling member's name when the argument is left
        /// out.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName]string propnm = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propnm));
            }
        }
    }

    /// <summary>
    /// What the page buttons of a PagePanelController show.
    /// </summary>
    public enum EJumpPageButtonDisplayMode
    {
        /// <summary>Each button shows its one-based page number.</summary>
        ShowPageNumber,
        /// <summary>The buttons show no text, only their current or other look.</summary>
        HideContent
    }
}
