/*
 * Sizes list columns by weight. A column with a ProportionalWidth gets a share of the list width
 * left over after the fixed columns. A weighted column whose share would fall below its MinWidth
 * is pinned at MinWidth, and its weight is taken out of the split. The header row presenter drives
 * this: on load it finds its ListView and registers itself on each responsive column. On load,
 * resize or a weight change it runs two passes: first every weighted column computes its share and
 * pin flag, then each column sets its Width from the reduced space and weight. Headers come from a
 * translated keyword and are rebuilt when translations change.
 */
using ZZApplicationSpecific;
using QuariVik;
using ZZHelper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace EvbeZa.ItemPresenters
{
    public class ResponsiveGridViewColumn : SortingGridViewColumn, ITranslatable
    {
        public ResponsiveGridViewColumn() : base()
        {
            // The translation subscription is dropped only when the dispatcher finishes shutting
            // down, so the column stays registered with the notifier until then.
            Dispatcher.ShutdownFinished += Dispatcher_ShutdownFinished;
            (this as ITranslatable).SubscribeTranslationChangedNotifier();
        }

        private void Dispatcher_ShutdownFinished(object sender, EventArgs e)
        {
            (this as ITranslatable).UnsubscribeTranslationChangedNotifier();
        }

        public static readonly DependencyProperty ColumnOrderKeywordProperty =
            DependencyProperty.Register("ColumnOrderKeyword", typeof(string), typeof(ResponsiveGridViewColumn),
            new PropertyMetadata(null));

        public string ColumnOrderKeyword
        {
            get { return (string)GetValue(ColumnOrderKeywordProperty); }
            set { SetValue(ColumnOrderKeywordProperty, value); }
        }

        public static readonly DependencyProperty ProportionalWidthProperty =
        DependencyProperty.Register("ProportionalWidth", typeof(double?), typeof(ResponsiveGridViewColumn),
        new FrameworkPropertyMetadata((double?)null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsRender,
                OnProportionalWidthChanged,
                CoerceProportionalWidthProperty));

        public double? ProportionalWidth
        {
            get { return (double?)GetValue(ProportionalWidthProperty); }
            set { SetValue(ProportionalWidthProperty, value); }
        }   
 
        public static readonly DependencyProperty MinWidthProperty =
        DependencyProperty.Register("MinWidth", typeof(double), typeof(ResponsiveGridViewColumn),
        new FrameworkPropertyMetadata(0.0, 
                                      FrameworkPropertyMetadataOptions.AffectsMeasure |
                                      FrameworkPropertyMetadataOptions.AffectsArrange |
                                      FrameworkPropertyMetadataOptions.AffectsRender,
                                      OnMinWidthChanged,
                                      CoerceMinWidthProperty));

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        private static object CoerceMinWidthProperty(DependencyObject d, object baseValue)
        {
            // A negative minimum is clamped: -5 becomes 0.
            if ((double)baseValue < 0)
            {
                return 0.0;
            }
            return baseValue;
        }

        private static void OnMinWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (ResponsiveGridViewColumn)d;
            // Coercion runs again. If the displayed width is now narrower than the new minimum,
            // Width is raised to it. A smaller minimum never shrinks Width here.
            instance.CoerceValue(e.Property);
            if (instance.ActualWidth < instance.MinWidth)
                instance.SetValue(GridViewColumn.WidthProperty, instance.MinWidth);
        }

        public static readonly DependencyProperty KeywordHeaderProperty =
            DependencyProperty.Register("KeywordHeader", typeof(string), typeof(ResponsiveGridViewColumn),
            new PropertyMetadata("", OnKeywordHeaderChanged));

        public string KeywordHeader
        {
            get { return (string)GetValue(KeywordHeaderProperty); }
            set { SetValue(KeywordHeaderProperty, value); }
        }

        private static void OnKeywordHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as GridViewColumn;
            // A null keyword gives an empty header. RefreshTranslations relies on this to force
            // the translation to run again.
            if (e.NewValue != null)
            instance.Header =  ApplicationMethods.MethodsProvider.TranslateText(e.NewValue as string);
            else instance.Header = "";
        }

        private static object CoerceProportionalWidthProperty(DependencyObject d, object baseValue)
        {
            var value = (double?)baseValue;
            // A negative weight is flipped: -2 becomes 2. Null passes through unchanged, because a
            // lifted comparison with null is false.
            if (value < 0) return -1 * value;
            return baseValue;
        }

        private static void OnProportionalWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var instance = (ResponsiveGridViewColumn)o;
            instance.CoerceValue(ProportionalWidthProperty);
            // A column that loses its weight becomes fixed, so its pin flag from an earlier pass
            // is cleared.
            if (instance.ProportionalWidth == null)
                instance.UsesMinWidthInsteadOfProportional = false;
            // Widths are shared across the whole row, so a weight change makes the header row
            // presenter recompute every column. A header that is plain text, such as a translated
            // keyword, is no element to search up from, so the presenter that loaded the column is
            // taken. When no presenter is found, nothing is recomputed until its next load or size
            // change.
            var parent = UIHelper.FindVisualParent<ResponsiveGridViewHeaderRowPresenter>(instance.Header as DependencyObject) ?? instance._headerRowPresenter;
            if (parent != null)
                parent.responsiveUpdate();
        }

        /// <summary>
        /// Set only by calculateNewWidth during the presenter's first pass. setWidth reads it, so
        /// it must be current before setWidth runs.
        /// </summary>
        public bool UsesMinWidthInsteadOfProportional { get; protected set; }

        private double _calculatedWidth;

        internal ResponsiveGridViewHeaderRowPresenter _headerRowPresenter;

        /// <summary>
        /// Example: with space 300 and weights 1 and 2, the shares are 100 and 200. If the first
        /// column's MinWidth is 150, it is flagged because 100 &lt; 150.
        /// </summary>
        internal void calculateNewWidth(double space, double totalWeight)
        {
            if (ProportionalWidth == null) return;
            _calculatedWidth = space * ProportionalWidth.Value / totalWeight;
            UsesMinWidthInsteadOfProportional = _calculatedWidth < MinWidth;

        }

        /// <summary>
        /// An unweighted column is raised to MinWidth when narrower; otherwise its Width is
        /// re-evaluated. A weighted column takes MinWidth if flagged, else its share of the
        /// remaining space. Continuing the example: remaining space is 300 - 150 = 150 and
        /// remaining weight is 2, so the second column gets 150 * 2 / 2 = 150.
        /// </summary>
        internal void setWidth(double space, double totalWeight)
        {

            if (MinWidth > ActualWidth)
            {
                if(ProportionalWidth == null) this.SetValue(WidthProperty, MinWidth);
            } else
                if (ProportionalWidth == null) this.InvalidateProperty(WidthProperty);
            if (ProportionalWidth == null) return;

            _calculatedWidth = space * ProportionalWidth.Value / totalWeight;
            Width = UsesMinWidthInsteadOfProportional ? MinWidth : _calculatedWidth;
        }

        /// <summary>
        /// KeywordHeader is the single entry offered for translation.
        /// </summary>
        TranslationInfo[] ITranslatable.GetTranslationInfo()
        {
            return new TranslationInfo[]
                { new TranslationInfo("KeywordHeader", "The header of a GridViewColumn in a List", this.KeywordHeader, null) };
        }
        void ITranslatable.SubscribeTranslationChangedNotifier()
        {
            TranslationChangedNotifier.SubscribeChangedNotifier(this);
        }
        void ITranslatable.UnsubscribeTranslationChangedNotifier()
        {
            TranslationChangedNotifier.UnsubscribeChangedNotifier(this);
        }
        void ITranslatable.RefreshTranslations(string keyword)
        {
            // A null keyword means refresh every column. Setting the same value again would raise
            // no change callback, so the header is set to null first and then restored, which
            // re-runs OnKeywordHeaderChanged.
            if (KeywordHeader == keyword || keyword == null)
            {
                if(!String.IsNullOrEmpty(KeywordHeader))
                {
                    string currentKeyword = KeywordHeader;
                    KeywordHeader = null;
                    KeywordHeader = currentKeyword;
                }
            }
        }
    }

    public class ResponsiveGridViewHeaderRowPresenter : GridViewHeaderRowPresenter
    {
        private ListView _lv;
        public ResponsiveGridViewHeaderRowPresenter() : base()
        {
            Loaded += ResponsiveGridViewHeaderRowPresenter_Loaded;
            SizeChanged += ResponsiveGridViewHeaderRowPresenter_SizeChanged;
        }

        private void ResponsiveGridViewHeaderRowPresenter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            resizeColumns();
        }

        private void resizeColumns()
        {
            // Until Loaded has found a ListView, resizing does nothing.
            if (Columns == null || _lv == null)
                return;
            double space = _lv.ActualWidth - 7; // Scrollbalken
            double totalWeight = 0;

            //Summe aller fixen Spalten subtrahieren
            for (int i = 0; i < Columns.Count; i++)
            {
                double width = 0;
                if (Columns[i] is ResponsiveGridViewColumn)
                {
                    ResponsiveGridViewColumn currentColumn = Columns[i] as ResponsiveGridViewColumn;
                    // A column that is not responsive, or one without a weight, uses its current
                    // ActualWidth and reduces the space. Only weighted columns add to totalWeight.
                    if (currentColumn.ProportionalWidth == null)
                        width = currentColumn.ActualWidth;
                    else
                        totalWeight += currentColumn.ProportionalWidth.Value;
                }
                else width = Columns[i].ActualWidth;
                space -= width;
            }
            // Aktuelle Spalten setzen
            double remainingSpace = space;
            double remainingWeight = totalWeight;
            //Bei dynamischen Spalten, die Mindestbreite einhalten
            foreach (GridViewColumn gvc in Columns)
            {
                if (gvc is ResponsiveGridViewColumn)
                {
                    ResponsiveGridViewColumn rgvc = (ResponsiveGridViewColumn)gvc;
                    if (rgvc.ProportionalWidth != null)
                    {
                        // Every flag is decided against the same full space and total weight. The
                        // flags are not re-evaluated after pinned columns are taken out.
                        rgvc.calculateNewWidth(space, totalWeight);
                        if (rgvc.UsesMinWidthInsteadOfProportional)
                        {
                            remainingSpace -= rgvc.MinWidth;
                            remainingWeight -= rgvc.ProportionalWidth.Value;
                        }
                    }                    
                }
            }
            foreach (GridViewColumn gvc in Columns)
            {
                if (gvc is ResponsiveGridViewColumn)
                {
                    ResponsiveGridViewColumn rgvc = (ResponsiveGridViewColumn)gvc;
                    // If every weighted column is pinned, remainingWeight is 0. The double
                    // division in setWidth then yields infinity or NaN rather than an exception,
                    // but pinned columns use MinWidth instead of that result.
                    rgvc.setWidth(remainingSpace, remainingWeight);
                }
            }
        }
        private void ResponsiveGridViewHeaderRowPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            // _lv stays null when no ListView ancestor exists, and resizeColumns then returns
            // early.
            _lv = UIHelper.FindVisualParent<ListView>(this);
            if (Columns != null)
                foreach (GridViewColumn gvc in Columns)
                    if (gvc is ResponsiveGridViewColumn rgvc) rgvc._headerRowPresenter = this;
            resizeColumns();
        }
        internal void responsiveUpdate()
        {
            this.resizeColumns();
        }
    }
}
