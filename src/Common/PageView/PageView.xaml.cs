/*
 * Reusable page layout control that exposes its title, header, body, footer, scroll switches and a
 * sequence of name plates as bindable dependency properties. Setting NamePlates fills
 * triangleItemsControl with one placeholder item per gap between visible plates. The separator
 * count is worked out only at the moment the sequence is assigned.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Common.PageView
{
    /// <summary>
    /// Interaction logic for PageView.xaml
    /// </summary>
    public partial class PageView : UserControl
    {
        public static readonly DependencyProperty TitleProperty =
           DependencyProperty.Register(nameof(Title), typeof(string), typeof(PageView), new(string.Empty));

        /// <summary>
        /// Defaults to Visible.
        /// </summary>
        public static readonly DependencyProperty VisibilityHintProperty =
          DependencyProperty.Register(nameof(VisibilityHint), typeof(Visibility), typeof(PageView), new(Visibility.Visible));

        public static readonly DependencyProperty TitleInfoProperty =
           DependencyProperty.Register(nameof(TitleInfo), typeof(string), typeof(PageView), new(string.Empty));

        /// <summary>
        /// Registers OnNamePlatesChanged, so each assignment of a new sequence recomputes the
        /// separator items.
        /// </summary>
        public static readonly DependencyProperty NamePlatesProperty =
           DependencyProperty.Register(nameof(NamePlates), typeof(IEnumerable<NamePlate>), typeof(PageView), new(null, OnNamePlatesChanged));

        /// <summary>
        /// Header, Body and Footer are typed as object and default to null, so any content can be
        /// placed in them.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
           DependencyProperty.Register(nameof(Header), typeof(object), typeof(PageView), new(null));

        public static readonly DependencyProperty BodyProperty =
           DependencyProperty.Register(nameof(Body), typeof(object), typeof(PageView), new(null));

        public static readonly DependencyProperty FooterProperty =
           DependencyProperty.Register(nameof(Footer), typeof(object), typeof(PageView), new(null));

        /// <summary>
        /// Both scroll switches default to true.
        /// </summary>
        public static readonly DependencyProperty IsVerticalScrollEnabledProperty =
           DependencyProperty.Register(nameof(IsVerticalScrollEnabled), typeof(bool), typeof(PageView), new(true));

        public static readonly DependencyProperty IsHorizontalScrollEnabledProperty =
           DependencyProperty.Register(nameof(IsHorizontalScrollEnabled), typeof(bool), typeof(PageView), new(true));
#pragma warning disable CS8603
        public string Title
        {
            set { SetValue(TitleProperty, value); }
            get { return (string)GetValue(TitleProperty); }
        }

        public Visibility VisibilityHint
        {
            set { SetValue(VisibilityHintProperty, value); }
            get { return (Visibility)GetValue(VisibilityHintProperty); }
        }

        public string TitleInfo
        {
            set { SetValue(TitleInfoProperty, value); }
            get { return (string)GetValue(TitleInfoProperty); }
        }

        public IEnumerable<NamePlate> NamePlates
        {
            set { SetValue(NamePlatesProperty, value); }
            get { return (IEnumerable<NamePlate>)GetValue(NamePlatesProperty); }
        }

        /// <summary>
        /// Runs only when the NamePlates property itself is replaced, not when a plate inside it
        /// changes.
        /// </summary>
        private static void OnNamePlatesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Leaves the separators unchanged when the sequence is set to null.
            if (obj is not PageView pageView || pageView?.NamePlates == null) { return; }

            // Only plates that are not collapsed count. Example: four plates with one collapsed
            // give a count of three.
            var count = pageView.NamePlates.Count(x => !x.IsCollapsed);

            // With fewer than two visible plates there is nothing to separate, and no separator is
            // shown.
            if (count < 2) { pageView.triangleItemsControl.ItemsSource = null; return; }

            // The items are only placeholders and carry no data; a count of three produces two
            // items, one between each pair of visible plates.
            pageView.triangleItemsControl.ItemsSource = new List<object>(Enumerable.Repeat(new object(), count - 1));
        }

        public object Header
        {
            set { SetValue(HeaderProperty, value); }
            get { return GetValue(HeaderProperty); }
        }

        public object Body
        {
            set { SetValue(BodyProperty, value); }
            get { return GetValue(BodyProperty); }
        }

        public object Footer
        {
            set { SetValue(FooterProperty, value); }
            get { return GetValue(FooterProperty); }
        }

        public bool IsVerticalScrollEnabled
        {
            set { SetValue(IsVerticalScrollEnabledProperty, value); }
            get { return (bool)GetValue(IsVerticalScrollEnabledProperty); }
        }

        public bool IsHorizontalScrollEnabled
        {
            set { SetValue(IsHorizontalScrollEnabledProperty, value); }
            get { return (bool)GetValue(IsHorizontalScrollEnabledProperty); }
        }
#pragma warning restore CS8603

        public PageView()
        {
            InitializeComponent();
        }
    }
}
