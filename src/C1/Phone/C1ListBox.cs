using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace C1.Phone
{
    /// <summary>
    /// Represents an lightweight ListBox control that 
    /// let items be virtualized and reused aggressively.
    /// </summary>
    [TemplatePart(Name = ScrollViewerElementName, Type = typeof(ScrollViewer))]
    public partial class C1ListBox : C1ItemsControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The visual state name for scrolling state.
        /// </summary>
        private const string ScrollingVisualStateName = "Scrolling";
        /// <summary>
        /// The visual state name for not scrolling state.
        /// </summary>
        private const string NotScrollingVisualStateName = "NotScrolling";
        /// <summary>
        /// The visual state group name for scrolling state.
        /// </summary>
        private const string ScrollingVisualStateGroupName = "ScrollStates";
        /// <summary>
        /// The name of the ScrollViewer template part.
        /// </summary>
        internal const string ScrollViewerElementName = "ScrollViewer";

        /// <summary>
        /// Identifies the MoveAnimation dependency property.
        /// </summary>
        internal static readonly DependencyProperty MoveAnimationProperty =
            DependencyProperty.Register("MoveAnimation",
            typeof(double),
            typeof(C1ListBox),
            new PropertyMetadata(1d,
                (d, e) =>
                {
                    (d as C1ListBox).MoveAnimationStep((double)e.NewValue);
                }));

        /// <summary>
        /// Identifies the HorizontalOffset dependency property.
        /// </summary>
        internal static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register("HorizontalOffset",
            typeof(double),
            typeof(C1ListBox),
            new PropertyMetadata(0d,
                (d, e) =>
                {
                    (d as C1ListBox).OnHorizontalOffsetChanged();
                }));

        /// <summary>
        /// Identifies the VerticalOffset dependency property.
        /// </summary>
        internal static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.Register("VerticalOffset",
            typeof(double),
            typeof(C1ListBox),
            new PropertyMetadata(0d,
                (d, e) =>
                {
                    (d as C1ListBox).OnVerticalOffsetChanged();
                }));

        /// <summary>
        /// Identifies ItemWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register("ItemWidth",
                typeof(double),
                typeof(C1ListBox),
                new PropertyMetadata(double.NaN, OnItemWidthPropertyChanged));

        /// <summary>
        /// Identifies ItemHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight",
                typeof(double),
                typeof(C1ListBox),
                new PropertyMetadata(double.NaN, OnItemHeightPropertyChanged));

        /// <summary>
        /// Identifies PreviewItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty PreviewItemTemplateProperty =
            DependencyProperty.Register("PreviewItemTemplate",
                typeof(DataTemplate),
                typeof(C1ListBox),
                null);

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation",
                typeof(Orientation),
                typeof(C1ListBox),
                new PropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));

        /// <summary>
        /// Identifies the RefreshWhileScrolling dependency property.
        /// </summary>
        public static readonly DependencyProperty RefreshWhileScrollingProperty =
             DependencyProperty.Register("RefreshWhileScrolling", 
                typeof(bool), 
                typeof(C1ListBox),
                 new PropertyMetadata(true)); 

        /// <summary>
        /// Identifies the ViewportGap dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportGapProperty =
             DependencyProperty.Register("ViewportGap",
                typeof(double),
                typeof(C1ListBox),
                 new PropertyMetadata(.5));

        /// <summary>
        /// Identifies the ViewportPreviewGap dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportPreviewGapProperty =
             DependencyProperty.Register("ViewportPreviewGap",
                typeof(double),
                typeof(C1ListBox),
                 new PropertyMetadata(5d));

        /// <summary>
        /// Identifies the Zoom dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
             DependencyProperty.Register("Zoom",
                typeof(C1ZoomUnit),
                typeof(C1ListBox),
                 new PropertyMetadata(new C1ZoomUnit(1d), OnZoomPropertyChanged));

        /// <summary>
        /// Identifies the MinZoom dependency property.
        /// </summary>
        public static readonly DependencyProperty MinZoomProperty =
             DependencyProperty.Register("MinZoom",
                typeof(double),
                typeof(C1ListBox),
                 new PropertyMetadata(.3, OnMinZoomPropertyChanged));

        /// <summary>
        /// Identifies the MaxZoom dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxZoomProperty =
             DependencyProperty.Register("MaxZoom",
                 typeof(double),
                typeof(C1ListBox),
                 new PropertyMetadata(3d, OnMaxZoomPropertyChanged));

        /// <summary>
        /// Identifies the ZoomMode dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty =
             DependencyProperty.Register("ZoomMode",
                typeof(ZoomMode),
                typeof(C1ListBox),
                 new PropertyMetadata(C1.Phone.ZoomMode.Enabled));     

        /// <summary>
        /// Identifies the VerticalScrollBarVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
             DependencyProperty.Register("VerticalScrollBarVisibility",
                typeof(ScrollBarVisibility),
                typeof(C1ListBox),
                 new PropertyMetadata(ScrollBarVisibility.Auto));

        /// <summary>
        /// Identifies the HorizontalScrollBarVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
             DependencyProperty.Register("HorizontalScrollBarVisibility",
                typeof(ScrollBarVisibility),
                typeof(C1ListBox),
                 new PropertyMetadata(ScrollBarVisibility.Auto));

        private BitmapCache _resizeableCache = new BitmapCache();
        private BitmapCache _fixedCache = new BitmapCache();
        private Storyboard _moveStoryboard = new Storyboard();
        private DoubleAnimation _moveAnimation = new DoubleAnimation();
        /// <summary>
        /// Zoom captured when a move animation starts; MoveAnimationStep interpolates from this
        /// value to _finalZoom.
        /// </summary>
        private double _initialZoom = 1;
        /// <summary>
        /// Target zoom of the running move animation, already clamped to
        /// ActualMinZoom..ActualMaxZoom by BeginMoveStoryboard.
        /// </summary>
        private double _finalZoom = 1;
        private bool _isScrolling;
        private C1ListBoxPanel _panel;
        internal bool _isLoaded;
        internal ScrollViewer _elementScrollViewer;

        /// <summary>
        /// Runs from the constructor, before a template exists, so it must not touch the
        /// ScrollViewer or Panel. It wires the move storyboard to animate this control's
        /// MoveAnimation property and subscribes to pinch gestures.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // The animation drives a coefficient from 0 to 1 over 300 ms; MoveAnimationStep maps
            // that coefficient onto zoom and position, so From and To must stay 0 and 1.
            _moveAnimation.EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseIn };
            _moveAnimation.Duration = TimeSpan.FromMilliseconds(300);
            _moveAnimation.From = 0;
            _moveAnimation.To = 1;

            // The storyboard animates the internal MoveAnimation dependency property on this
            // control; its change callback calls MoveAnimationStep for every frame.
            Storyboard.SetTarget(_moveAnimation, this);
            Storyboard.SetTargetProperty(_moveAnimation, new PropertyPath("MoveAnimation"));
            // Completion refreshes the bitmap cache scale, clears IsZooming and runs the caller's
            // completed action.
            _moveStoryboard.Completed += OnMoveAnimationCompleted;
            _moveStoryboard.Children.Add(_moveAnimation);

            var gestureService = C1GestureService.GetGestureListener(this);
            gestureService.PinchStarted += OnPinchStarted;
            gestureService.PinchDelta += OnPinchDelta;
            gestureService.PinchCompleted += OnPinchCompleted;
        }

        /// <summary>
        /// Initializes the ScrollViewer part.
        /// </summary>
        protected virtual void InitializeScrollViewerPart()
        {
            // The designer has no real template tree to walk, so the ScrollViewer hooks are
            // skipped there.
            if (PlatformIndependent.IsInDesignMode(this)) { return; }

            // http://blogs.msdn.com/b/silverlight_sdk/archive/2008/09/18/getting-to-the-template-parent-of-a-control.aspx
            FrameworkElement layoutRoot = null;
            // Any failure while applying the ScrollViewer template or reading its first child is
            // swallowed; without a layout root the scrolling states and offset bindings are simply
            // not hooked up.
            try
            {
                ScrollViewer.ApplyTemplate();
                layoutRoot = VisualTreeHelper.GetChild(_elementScrollViewer, 0) as FrameworkElement;
            }
            catch { }
            if (layoutRoot == null)
            {
                return;
            }
            // The ScrollStates group lives on the ScrollViewer's template root, not on the
            // ScrollViewer itself, which is why the first visual child is fetched above.
            var scrollingVisualStateGroup = layoutRoot.GetVisualStateGroup(ScrollingVisualStateGroupName);
            if (scrollingVisualStateGroup != null)
            {
                scrollingVisualStateGroup.CurrentStateChanging += OnScrollingStateChanging;
            }

            // VerticalOffset and HorizontalOffset one-way binding
            SetBinding(HorizontalOffsetProperty, new Binding { Path = new PropertyPath("HorizontalOffset"), Source = _elementScrollViewer });
            // Mirroring the ScrollViewer offsets into this control's own dependency properties
            // lets their change callbacks update the viewport and raise the offset events.
            SetBinding(VerticalOffsetProperty, new Binding { Path = new PropertyPath("VerticalOffset"), Source = _elementScrollViewer });
            
            // The scroll bar visibility flows from this control to the ScrollViewer, so setting it
            // on the list box controls the inner ScrollViewer.
            ScrollViewer.SetBinding(ScrollViewer.HorizontalScrollBarVisibilityProperty, this, x => x.HorizontalScrollBarVisibility);
            ScrollViewer.SetBinding(ScrollViewer.VerticalScrollBarVisibilityProperty, this, x => x.VerticalScrollBarVisibility);
            
            // A size change alters how many items fit, so the panel's cached fill and one-item
            // zooms have to be recomputed.
            _elementScrollViewer.SizeChanged += OnScrollViewerSizeChanged;
        }

        /// <summary>
        /// Initializes the Panel part.
        /// </summary>
        protected virtual void InitializePanel()
        {
            // Called once from the Panel getter when the items host is first found; the Zoom
            // binding is what carries this control's Zoom into the panel.
            UpdateViewport();
            Panel.SetBinding(C1ListBoxPanel.ZoomProperty, new Binding().From(this, x=>x.Zoom));
            UpdatePanelOrientation();
        }

        /// <summary>
        /// Returns the C1ListBoxPanel for the item control.
        /// </summary>
        protected internal C1ListBoxPanel Panel
        {
            // Resolved lazily because the items host exists only after the template is applied;
            // until then this returns null and every caller checks for that. The first successful
            // lookup also initializes the panel.
            get
            {
                if (_panel == null)
                {
                    _panel = this.GetItemsHost() as C1ListBoxPanel;
                    if (_panel != null)
                    {
                        InitializePanel();
                    }
                }                
                return _panel;
            }
        }
        #region events

        /// <summary>
        /// Occurs when the vertical offset property changes.
        /// </summary>
        public event EventHandler VerticalOffsetChanged;

        /// <summary>
        /// Occurs when the horizontal offset property changes.
        /// </summary>
        public event EventHandler HorizontalOffsetChanged;

        /// <summary>
        /// Occurs when the zoom property changes.
        /// </summary>
        public event EventHandler ZoomChanged;

        /// <summary>
        /// Occurs when the item container loaded.
        /// </summary>
        public event EventHandler ItemContainerLoaded;
        /// <summary>
        /// Occurs when the item container unloading.
        /// </summary>
        public event EventHandler ItemContainerUnloading;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when any ItemTap event occurs.
        /// </summary>
        public event EventHandler<GestureEventArgs> ItemTap;

        /// <summary>
        /// Occurs when any ItemHold event occurs.
        /// </summary>
        public event EventHandler<GestureEventArgs> ItemHold;

        #endregion

        /// <summary>
        /// Gets a value indicating whether the ListBox is scrolling.
        /// </summary>
        public bool IsScrolling { get { return _isScrolling; } }

        /// <summary>
        /// Gets the associated ScrollViewer.
        /// </summary>
        protected internal ScrollViewer ScrollViewer
        {
            get
            {
                return _elementScrollViewer;
            }
        }

        /// <summary>
        /// Gets the zoom value of the ListBox content.
        /// </summary>
        public double ActualZoom
        {
            get
            {
                // Falls back to 1 when there is no panel yet, so zoom math before layout treats
                // the content as unscaled.
                return Panel != null ? Panel.ActualZoom : 1d;
            }
        }

        /// <summary>
        /// Gets the min zoom value of the ListBox content.
        /// </summary>
        public double ActualMinZoom
        {
            get
            {
                // NaN, infinite or negative MinZoom is treated as 0, meaning no lower limit.
                return !double.IsNaN(MinZoom) && !double.IsInfinity(MinZoom) && MinZoom >= 0 ? MinZoom : 0;
            }
        }

        /// <summary>
        /// Gets the max zoom value of the ListBox content.
        /// </summary>
        public double ActualMaxZoom
        {
            get
            {
                // NaN, infinite or negative MaxZoom is treated as positive infinity, meaning no
                // upper limit. With the defaults the clamp range is 0.3 to 3.
                return !double.IsNaN(MaxZoom) && !double.IsInfinity(MaxZoom) && MaxZoom >= 0 ? MaxZoom : Double.PositiveInfinity;
            }
        }

        /// <summary>
        /// Gets whether the ListBox is dragging or performing a zoom during a pinch gesture.
        /// </summary>
        public bool IsZooming 
        { 
            get { return _isZooming; } 
            // Raises PropertyChanged every time, even when the value is unchanged.
            private set
            {
                _isZooming = value;
                RaisePropertyChanged("IsZooming");
            }
        }

        /// <summary>
        /// The resizable cache's RenderAtScale is reset after each pinch or move animation, so
        /// cached item bitmaps are rendered at the current zoom.
        /// </summary>
        internal BitmapCache ResizableCache { get { return _resizeableCache; } }
        internal BitmapCache FixedCache { get { return _fixedCache; } }

        #region dependency properties

        /// <summary>
        /// Gets or sets the current ItemWidth for the items in the ListBox.
        /// </summary>
        public double ItemWidth
        {
            get
            {
                return (double)GetValue(ItemWidthProperty);
            }
            set
            {
                SetValue(ItemWidthProperty, value);
            }
        }

        private static void OnItemWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listbox = d as C1ListBox;
            var oldValue = (double)e.OldValue;
            listbox.OnItemWidthChanged(oldValue);
        }       

        /// <summary>
        /// Gets or sets the current ItemHeight for the items in the ListBox.
        /// </summary>
        public double ItemHeight
        {
            get
            {
                return (double)GetValue(ItemHeightProperty);
            }
            set
            {
                SetValue(ItemHeightProperty, value);
            }
        }

        private static void OnItemHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listbox = d as C1ListBox;
            var oldValue = (double)e.OldValue;
            listbox.OnItemHeightChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the data template used to display preview in the ListBox.
        /// </summary>
        public DataTemplate PreviewItemTemplate
        {
            get
            {
                return (DataTemplate)GetValue(PreviewItemTemplateProperty);
            }
            set
            {
                SetValue(PreviewItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets an orientation of a ListBox.
        /// </summary>
        public System.Windows.Controls.Orientation Orientation
        {
            get
            {
                return (System.Windows.Controls.Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listbox = d as C1ListBox;
            var oldValue = (System.Windows.Controls.Orientation)e.OldValue;
            listbox.OnOrientationChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets whether the ListBox refreshes while scrolling.
        /// </summary>
        public bool RefreshWhileScrolling
        {
            get
            {
                return (bool)GetValue(RefreshWhileScrollingProperty);
            }
            set
            {
                SetValue(RefreshWhileScrollingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a gap in pixels on each side of viewport to add an item preview.
        /// </summary>
        public double ViewportGap
        {
            get
            {
                return (double)GetValue(ViewportGapProperty);
            }
            set
            {
                SetValue(ViewportGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a gap in pixels on each side of viewport to add an item preview.
        /// </summary>
        public double ViewportPreviewGap
        {
            get
            {
                return (double)GetValue(ViewportPreviewGapProperty);
            }
            set
            {
                SetValue(ViewportPreviewGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the zoom to define a number of visible items when Orientation is Horizontal to fill the ListBox size, or
        /// to define an item width when Orientation is Vertical.
        /// If Relative is set to "Auto", you define a number of visible items. For example, if you have 8 items in horizontal orientation and 
        /// define 2 in Zoom property, 4 items will fit in a screen width. Vice versa, if you set 16 in Zoom property, only 1/2 of 1st item will fit in a screen width. 
        /// </summary>
        public C1ZoomUnit Zoom
        {
            get
            {
                return (C1ZoomUnit)GetValue(ZoomProperty);
            }
            set
            {
                SetValue(ZoomProperty, value);
            }
        }

        private static void OnZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listbox = d as C1ListBox;
            var oldValue = (C1ZoomUnit)e.OldValue;
            listbox.OnZoomChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the minimum zoom.
        /// </summary>
        public double MinZoom
        {
            get
            {
                return (double)GetValue(MinZoomProperty);
            }
            set
            {
                SetValue(MinZoomProperty, value);
            }
        }

        private static void OnMinZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listbox = d as C1ListBox;
            var oldValue = (double)e.OldValue;
            listbox.OnMinZoomChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the maximum zoom.
        /// </summary>
        public double MaxZoom
        {
            get
            {
                return (double)GetValue(MaxZoomProperty);
            }
            set
            {
                SetValue(MaxZoomProperty, value);
            }
        }

        private static void OnMaxZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listbox = d as C1ListBox;
            var oldValue = (double)e.OldValue;
            listbox.OnMaxZoomChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets whether the zoom is enabled.
        /// </summary>
        public ZoomMode ZoomMode
        {
            get
            {
                return (ZoomMode)GetValue(ZoomModeProperty);
            }
            set
            {
                SetValue(ZoomModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the vertical scroll bar visibility.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get
            {
                return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
            }
            set
            {
                SetValue(VerticalScrollBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the horizontal scroll bar visibility.
        /// </summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get
            {
                return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
            }
            set
            {
                SetValue(HorizontalScrollBarVisibilityProperty, value);
            }
        }

        #endregion dependency properties

        #region C1ListBox Specific

        #region Methods

        /// <summary>
        /// The panel is refreshed so the new limit takes effect on layout; the current Zoom value
        /// is not clamped here.
        /// </summary>
        private void OnMinZoomChanged(double oldValue)
        {
            if (Panel != null)
            {
                Panel.Refresh();
            }
        }

        private void OnMaxZoomChanged(double oldValue)
        {
            if (Panel != null)
            {
                Panel.Refresh();
            }
        }

        private void OnZoomChanged(C1ZoomUnit oldValue)
        {
            if (ZoomChanged != null)
            {
                ZoomChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns the index relating to a screen point of the ListBox's control.
        /// </summary>
        /// <param name="screenPoint">The screen point of the ListBox's control.</param>
        /// <returns>
        /// The index matching the the position relative to the control.
        /// </returns>
        public int GetIndexAt(Point screenPoint)
        {
            if (Panel == null) { return -1; }
            return Panel.GetIndexAt(GetAbsolutePoint(screenPoint));
        }

        /// <summary>
        /// Adds the scroll offsets to a viewport point and converts the result to panel layout
        /// units. For example, a point at 10,20 with offsets 100,0 becomes content point 110,20
        /// before the conversion.
        /// </summary>
        private Point GetAbsolutePoint(Point screenPoint)
        {
            return Panel.ConvertToLayoutCoordinates(new Point(ScrollViewer.HorizontalOffset + screenPoint.X, ScrollViewer.VerticalOffset + screenPoint.Y));
        }

        /// <summary>
        /// Scrolls to the specified vertical position with the associated ScrollViewer.
        /// </summary>
        /// <param name="offset">The vertical position to scroll to.</param>
        public void ScrollToVerticalOffset(double offset)
        {
            if (ScrollViewer != null)
            {
                ScrollViewer.ScrollToVerticalOffset(offset);
            }
        }

        /// <summary>
        /// Scrolls to the specified horizontal position with the associated ScrollViewer.
        /// </summary>
        /// <param name="offset">The horizontal position to scroll to.</param>
        public void ScrollToHorizontalOffset(double offset)
        {
            if (_elementScrollViewer != null)
            {
                _elementScrollViewer.ScrollToHorizontalOffset(offset);
            }
        }

        #endregion Methods

        #region Handlers

        /// <summary>
        /// Only forces the Panel getter, which initializes the panel the first time it is found.
        /// </summary>
        private void UpdatePanelOrientation()
        {
            var panel = Panel;
        }

        private void OnOrientationChanged(System.Windows.Controls.Orientation oldValue)
        {
            UpdatePanelOrientation();
            if (Panel != null)
            {
                Panel.Refresh();
            }
        }

        private void OnItemWidthChanged(double oldValue)
        {
            UpdateViewport();
        }

        private void OnItemHeightChanged(double oldValue)
        {
            UpdateViewport();
        }

        /// <summary>
        /// Copied from ItemsControl
        /// Determines if the specific item is (or is eligible to be) its own container
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1ListBoxItem;
        }

        /// <summary>
        /// Defines what to return in case of method 'GetContainerForItemOverride' has been called.
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1ListBoxItem();
        }

        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// Called in the 'OnApplyTemplate' method, allows to modify or assign additional data or event handlers to the element.
        /// </summary>
        /// <param name="element">Element used to display the specified item.</param>
        /// <param name="item">Specified item.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var listboxItem = element as C1ListBoxItem;
            // An item that is already a C1ListBoxItem is its own container and keeps its own style
            // and content.
            if (element != item)
            {
                // style, template...
                listboxItem.Style = ItemStyle;

                // Determining if a data template selector should be used
                var templateSelector = ItemTemplateSelector;
                // A selector that returns null falls back to ItemTemplate.
                var itemTemplate = (templateSelector != null) ? templateSelector.SelectTemplate(item, element) : null;
                if (itemTemplate == null)
                {
                    // No template selector used, default to using an item template. 
                    itemTemplate = ItemTemplate;
                }

                // the listboxitem content to be the item's content
                listboxItem.ContentTemplate = itemTemplate;
                listboxItem.Content = item;

                // if the Item is not a FrameworkElement (template will not work in this case), inject the item as its preview
                if (!(item is FrameworkElement))
                {
                    listboxItem.PreviewContent = item;
                }
                // inject the preview item template
                listboxItem.PreviewContentTemplate = PreviewItemTemplate ?? itemTemplate;                
            }

            if (ItemContainerLoaded != null)
            {
                ItemContainerLoaded(listboxItem, new EventArgs());
            }
        }

        /// <summary>
        /// Unprepares the specified element.
        /// <remarks>
        /// called in the C1ItemsControl's PrepareContainerForItemOverride, OnItemsChanged (Reset, Remove), OnItemsSourceChanged methods.
        /// </remarks>
        /// </summary>
        /// <param name="item">specified element to be cleared.</param>
        /// <param name="element">specified item container.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // Containers are reused. Clearing content and templates and resetting to Preview state
            // keeps a recycled container from showing the previous item. Subscribers are notified
            // before the container is cleared.
            var listboxItem = element as C1ListBoxItem;
            if (ItemContainerUnloading != null)
            {
                ItemContainerUnloading(listboxItem, new EventArgs());
            }

            listboxItem.PreviewContent = null;
            listboxItem.PreviewContentTemplate = null;
            listboxItem.ContentTemplate = null;
            listboxItem.Content = null;
            listboxItem.State = C1ListBoxItemState.Preview;
        }

        private void OnScrollingStateChanging(object sender, VisualStateChangedEventArgs e)
        {
            // The viewport is re-measured when scrolling starts and when it stops, so the panel
            // can switch between previews and full items.
            if (e.NewState.Name == ScrollingVisualStateName)
            {
                _isScrolling = true;
                UpdateViewport();
            }
            if (e.NewState.Name == NotScrollingVisualStateName)
            {
                _isScrolling = false;
                UpdateViewport();
            }
            // Raised for any state change in the group, including states other than the two named
            // ones.
            RaisePropertyChanged("IsScrolling");
        }

        private void OnVerticalOffsetChanged()
        {
            // In horizontal orientation the content scrolls vertically, so only the vertical
            // offset moves the viewport along the item flow. The horizontal handler mirrors this
            // for vertical orientation.
            if (Orientation == Orientation.Horizontal)
            {
                UpdateViewport();
            }
            if (VerticalOffsetChanged != null)
            {
                VerticalOffsetChanged(this, new EventArgs());
            }
        }

        private void OnHorizontalOffsetChanged()
        {
            if (Orientation == Orientation.Vertical)
            {
                UpdateViewport();
            }
            if (HorizontalOffsetChanged != null)
            {
                HorizontalOffsetChanged(this, new EventArgs());
            }
        }

        private void OnScrollViewerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Panel != null)
            {
                Panel.InvalidateOneItemZoom();
                Panel.InvalidateFillZoom();
            }

            UpdateViewport();
        }

        /// <summary>
        /// Re-measuring the panel is how every viewport change, whether scroll, size, zoom or item
        /// size, reaches item realization.
        /// </summary>
        internal void UpdateViewport()
        {
            if (Panel != null)
            {
                Panel.InvalidateMeasure();
            }
        }

        #endregion Handlers

        #region Input Handlers

        /// <summary>
        /// Called when a tap gesture occurs on the control.
        /// </summary>
        protected override void OnTap(GestureEventArgs e)
        {
            if (Panel != null)
            {
                // Hit tests at the root-relative tap position and takes the first C1ListBoxItem
                // found there. Taps that land on no item raise nothing.
                var item = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), null).FirstOrDefault(uie => uie is C1ListBoxItem) as C1ListBoxItem;

                if (item != null)
                {
                    OnItemTap(item, e);
                }

            }
        }

        /// <summary>
        /// Called when a hold gesture occurs on the control.
        /// </summary>
        protected override void OnHold(GestureEventArgs e)
        {
            if (Panel != null)
            {
                var item = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), null).FirstOrDefault(uie => uie is C1ListBoxItem) as C1ListBoxItem;

                if (item != null)
                {
                    OnItemHold(item, e);
                }

            }
        }

        /// <summary>
        /// Called when an ItemTap event occurs.
        /// </summary>
        /// <param name="sender">The item or itemscontrol which is being tapped.</param>
        /// <param name="e">Event properties.</param>
        protected virtual void OnItemTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (ItemTap != null)
            {
                // The sender is the item container, not this list box.
                ItemTap(sender, e); // this is target of bubbled event!
            }
        }

        /// <summary>
        /// Called when an ItemHold event occurs.
        /// </summary>
        /// <param name="sender">The item or itemscontrol which is being held.</param>
        /// <param name="e">Event properties.</param>
        protected virtual void OnItemHold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (ItemHold != null)
            {
                ItemHold(sender, e); // this is target of bubbled event!
            }
        }

        /// <summary>
        /// Called when a double tap gesture occurs on the control.
        /// </summary>
        protected override void OnDoubleTap(GestureEventArgs e)
        {
            // A double tap toggles the zoom. If the content is not already at fill zoom, rounded
            // to 3 decimals, it animates to fill. Otherwise it doubles the zoom, since zoom / 0.5
            // equals zoom * 2. For example, a fill zoom of 0.8 goes to 1.6. The tapped point stays
            // anchored on screen.
            if (ZoomMode == ZoomMode.Enabled)
            {
                var zoom = ActualZoom;
                var anchoredScreenPosition = e.GetPosition(this);

                var fillZoom = Panel.FillZoom;
                var finalZoom = Math.Round(zoom, 3) != Math.Round(fillZoom, 3) ? fillZoom : zoom / 0.5;
                
                BeginMoveStoryboard(anchoredScreenPosition, null, finalZoom);
            }
        }

        private bool _isZooming;
        private double _startZoom;
        private double _startHorizontalOffset;
        private double _startVerticalOffset;
        private double _startManipulationX;
        private double _startManipulationY;
        private Point _initialScreenPosition;
        private Point _initialPosition;
        private Point _finalPosition;
        private Action _moveCompleted;

        /// <summary>
        /// Called when a PinchStarted event occurs.
        /// </summary>
        /// <param name="sender">The item or itemscontrol which is being pinched.</param>
        /// <param name="e">Event properties.</param>
        private void OnPinchStarted(object sender, C1PinchStartedGestureEventArgs e)
        {
            if (ZoomMode == ZoomMode.Enabled)
            {
                IsZooming = true;
                _startZoom = ActualZoom;
                // Stores the pinch centre in content layout units at the starting zoom. For
                // example, a centre at y 100 with offset 300 at zoom 2 gives 200. OnPinchDelta
                // multiplies that value by the new zoom to keep the same content under the
                // fingers.
                var pinchCenter = e.GetPosition(ScrollViewer, 0.5);
                _startManipulationX = pinchCenter.X;
                _startManipulationY = pinchCenter.Y;
                _startVerticalOffset = (_startManipulationY + ScrollViewer.VerticalOffset) / ActualZoom;
                var extentWidth = ScrollViewer.ExtentWidth;
                var viewportWidth = ScrollViewer.ViewportWidth;
                // When the content is narrower than the viewport it is centred, so the start is
                // the negative half of the difference instead of the scroll offset.
                var horizontalScrollablePartStart = extentWidth >= viewportWidth ? ScrollViewer.HorizontalOffset : (extentWidth - viewportWidth) / 2;
                _startHorizontalOffset = (_startManipulationX + horizontalScrollablePartStart) / ActualZoom;
            }
        }

        /// <summary>
        /// Called when a PinchDelta event occurs.
        /// </summary>
        /// <param name="sender">The item or itemscontrol which is being pinched.</param>
        /// <param name="e">Event properties.</param>
        private void OnPinchDelta(object sender, C1PinchGestureEventArgs e)
        {
            if (IsZooming)
            {
                var pinchCenter = e.GetPosition(ScrollViewer, 0.5);
                // Scales the zoom from the pinch start by the finger distance ratio and clamps it.
                // UpdateLayout must run before the offsets are computed, so that ActualZoom and
                // the panel size reflect the new zoom.
                Zoom = new C1ZoomUnit(Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, _startZoom * e.DistanceRatio)));
                UpdateLayout();
                // Simulating the scroll and translate behaviors
                // x = _startPos * zoom(delta) - absolutePinchCenterPos + relativePinchCenterPos
                var scrollOffsetY = Math.Max(0, Math.Min(Panel.ActualHeight, _startVerticalOffset * ActualZoom - _startManipulationY + (_startManipulationY - pinchCenter.Y)));
                // The offsets are clamped between 0 and the panel's actual size. Subtracting the
                // current centre keeps the content point under the moving fingers.
                var scrollOffsetX = Math.Max(0, Math.Min(Panel.ActualWidth, _startHorizontalOffset * ActualZoom - _startManipulationX + (_startManipulationX - pinchCenter.X)));
                ScrollViewer.ScrollToVerticalOffset(scrollOffsetY);
                ScrollViewer.ScrollToHorizontalOffset(scrollOffsetX);
            }
        }

        private void OnPinchCompleted(object sender, C1PinchGestureEventArgs e)
        {
            if (IsZooming)
            {
                // Reexecute the cache and remove the animation transform
                _resizeableCache.RenderAtScale = CalculateMaxScaleForBitmapCache();
                IsZooming = false;
                UpdateViewport();
            }
        }

        private void BeginMoveStoryboard(Point? anchoredScreenPosition = null, Point? finalPosition = null, double? finalZoom = null, Action completed = null)
        {
            // If a move is already running, it is stopped and restarted from its current zoom and
            // position. The earlier anchor screen point is kept, so a chained double tap stays
            // anchored where the first one was.
            if (_moveStoryboard.GetCurrentState() != ClockState.Active)
            {
                // With no anchor the screen origin is used, so the top-left of the viewport is
                // what stays put.
                _initialScreenPosition = anchoredScreenPosition ?? new Point();
                _initialPosition = GetAbsolutePoint(_initialScreenPosition);
                _initialZoom = Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, ActualZoom));
            }
            else
            {
                _moveStoryboard.Stop();
                _initialPosition = GetAbsolutePoint(_initialScreenPosition); // here we use old _initialScreenPosition value
                _initialZoom = Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, ActualZoom));
            }

            // IsZooming stays true until OnMoveAnimationCompleted clears it.
            IsZooming = true;
            _moveCompleted = completed;
            // With no final position, the anchored content point stays fixed while only the zoom
            // changes.
            _finalPosition = finalPosition ?? _initialPosition;
            _finalZoom = Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, finalZoom ?? ActualZoom));
            _moveStoryboard.Begin();
        }

        private void OnMoveAnimationCompleted(object sender, EventArgs e)
        {
            _resizeableCache.RenderAtScale = CalculateMaxScaleForBitmapCache();
            IsZooming = false;
            UpdateViewport();

            if (_moveCompleted != null)
            {
                _moveCompleted();
                // The completed action is cleared after it runs, so it runs at most once; a
                // restarted animation replaces it.
                _moveCompleted = null;
            }
        }

        private void MoveAnimationStep(double coef)
        {
            // Linear blend of zoom and position by the eased coefficient. For example, zoom 1 to 2
            // at coefficient 0.5 gives 1.5.
            var zoom = _initialZoom + (_finalZoom - _initialZoom) * coef;
            Zoom = new C1ZoomUnit(zoom);
            UpdateLayout();
            var xPos = _initialPosition.X + (_finalPosition.X - _initialPosition.X) * coef; // here we use absolute coordinates
            var yPos = _initialPosition.Y + (_finalPosition.Y - _initialPosition.Y) * coef; // here we use absolute coordinates
            // x = position*newZoom - absolutePinchCenterPos(_initialScreenPosition)
            var horizontalOffset = Math.Max(0, Math.Min(Panel.ActualWidth, xPos * zoom - _initialScreenPosition.X));
            var verticalOffset = Math.Max(0, Math.Min(Panel.ActualHeight, yPos * zoom - _initialScreenPosition.Y));
            ScrollViewer.ScrollToHorizontalOffset(horizontalOffset);
            ScrollViewer.ScrollToVerticalOffset(verticalOffset);
        }

        /// <summary>
        /// Animates scrolling the specified area of the C1ListBox into view.
        /// </summary>
        /// <param name="area">The area to bring into view.</param>
        /// <param name="completed">The action that will executed when the area is brought into view and animation is completed.</param>
        public void BringIntoView(Rect area, Action completed)
        {
            if (ScrollViewer != null)
            {
                var zoom = ActualZoom;
                // The target zoom is never larger than the current zoom or the fill zoom, so
                // bringing an area into view can only zoom out, within the limits.
                var fillActualZoom = Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, Math.Min(zoom, Panel.FillZoom)));
                Point finalPosition;
                if (Orientation == Orientation.Horizontal)
                {
                    // Calculate the center of the viewport (in screen coordinates) for aligning center of area with center of viewport.
                    var verticalPadding = Math.Max(0, (ScrollViewer.ActualHeight - area.Height) / 2);
                    // Only the cross axis is centred on the area. The offset along the other axis
                    // is kept, converted to layout units.
                    var horizontalOffset = Panel.ConvertToLayoutCoordinates(ScrollViewer.HorizontalOffset);
                    var verticalOffset = Panel.ConvertToLayoutCoordinates(area.Top - verticalPadding);
                    finalPosition = new Point(horizontalOffset, verticalOffset);

                }
                else
                {
                    // Calculate the center of the viewport (in screen coordinates) for aligning center of area with center of viewport.
                    var horizontalPadding = Math.Max(0, (ScrollViewer.ActualWidth - area.Width) / 2);
                    var horizontalOffset = Panel.ConvertToLayoutCoordinates(area.Left - horizontalPadding);
                    var verticalOffset = Panel.ConvertToLayoutCoordinates(ScrollViewer.VerticalOffset);
                    finalPosition = new Point(horizontalOffset, verticalOffset);
                }
                BeginMoveStoryboard(finalPosition: finalPosition, finalZoom: fillActualZoom, completed: completed);
            }
        }

        /// <summary>
        /// Animates scrolling the first item of the C1ListBox into view and scrolls to specified subOffset.
        /// </summary>
        /// <param name="index">The index of item to bring into view.</param>
        /// <param name="subOffset">The rect of sub bounds to bring into view, Rect.Empty means only item itself.</param>
        /// <param name="completed">The action that will executed when the area is brought into view and animation is completed.</param>
        public void BringIndexIntoView(int index, Rect subOffset, Action completed)
        {
            // The Panel is used without a null check, so this method requires an applied template.
            var area = Panel.GetItemPosition(index);
            if (!subOffset.IsEmpty) // offset rect of child
            {
                // subOffset is given in layout units and is converted to panel coordinates before
                // it is added to the item's position.
                subOffset = Panel.ConvertFromLayoutCoordinates(subOffset);
                area = new Rect(area.X + subOffset.X, area.Y + subOffset.Y, subOffset.Width, subOffset.Height);                
            }
            BringIntoView(area, completed);
        }

        /// <summary>
        /// Animates the zoom for converse(with respect to anchor point) zooming.
        /// </summary>
        /// <param name="targetZoom">Zoom to perform animation for.</param>
        /// <param name="screenPoint">Anchor point for relative zooming. e.g. center point for using on behaviors.</param>
        public void ZoomAnimation(double targetZoom, Point screenPoint, Action completed)
        {
            BeginMoveStoryboard(anchoredScreenPosition: screenPoint, finalZoom: targetZoom, completed: completed);
        }

        private double CalculateMaxScaleForBitmapCache()
        {
            // Caps the cache scale so the largest item's bitmap fits a 2048 pixel texture. For
            // example, a 512 pixel wide item allows a scale of at most 4 even when zoomed further.
            var maxTextureSize = 2048; // max texture length, see http://msdn.microsoft.com/en-us/library/ff431905(v=vs.92).aspx
            var itemMaxSize = Panel.GetMaximumItemSize();
            var scaleByMaxSize = Math.Min(maxTextureSize / itemMaxSize.Width, maxTextureSize / itemMaxSize.Height);
            return Math.Min(ActualZoom, scaleByMaxSize);
        }

        #endregion Input Handlers

        #endregion C1ListBox Specific

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
