/*
 * Popup frame control that exposes title, title info, subtitle, body and footer as bindable
 * properties. When loaded, it searches the footer's visual tree for the first visible Button and
 * gives it keyboard focus, so a keyboard press acts on that button right away.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DDTool.UI.Common.PopupWindow
{
    /// <summary>
    /// Interaction logic for PopupWindow.xaml
    /// </summary>
    public partial class PopupWindow : UserControl
    {
        #region Properties

        /// <summary>
        /// The three text properties default to an empty string, and Body and Footer default to
        /// null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(PopupWindow), new(string.Empty));

        public static readonly DependencyProperty TitleInfoProperty =
            DependencyProperty.Register(nameof(TitleInfo), typeof(string), typeof(PopupWindow), new(string.Empty));

        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register(nameof(SubTitle), typeof(string), typeof(PopupWindow), new(string.Empty));

        public static readonly DependencyProperty BodyProperty =
           DependencyProperty.Register(nameof(Body), typeof(object), typeof(PopupWindow), new(null));

        public static readonly DependencyProperty FooterProperty =
           DependencyProperty.Register(nameof(Footer), typeof(object), typeof(PopupWindow), new(null));

        public string Title
        {
            set { SetValue(TitleProperty, value); }
            get { return (string)GetValue(TitleProperty); }
        }

        public string TitleInfo
        {
            set { SetValue(TitleInfoProperty, value); }
            get { return (string)GetValue(TitleInfoProperty); }
        }

        public string SubTitle
        {
            set { SetValue(SubTitleProperty, value); }
            get { return (string)GetValue(SubTitleProperty); }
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

        #endregion

        public PopupWindow()
        {
            InitializeComponent();
        }

        private void PopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Searches only the footer content, so a button placed in the body never receives
            // initial focus.
            var button = FindVisibleDescendant<Button>(footerContent.Content);
            // Without a visible button in the footer, focus is left unchanged.
            if (button != null) { _ = Keyboard.Focus(button); }
        }

        /// <summary>
        /// Depth-first search through the visual tree, in child order, returning the first match
        /// that is a visible Control; a non-DependencyObject argument returns null.
        /// </summary>
        public static T? FindVisibleDescendant<T>(object obj) where T : DependencyObject
        {
            if (obj is not DependencyObject parent) { return null; }

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // A child that is already a T is tested as it is and its own descendants are not
                // searched. Example: if a hidden Button contains a visible Button, the search
                // moves past both.
                var foundChild = (child as T) ?? FindVisibleDescendant<T>(child);

                // A match that is not a Control is never returned, whatever its visibility.
                if (foundChild is Control control && control.IsVisible)
                {
                    return foundChild;
                }
            }

            return null;
        }
    }
}
