/*
 * Offers three content slots, for title, subtitle and action area, as dependency properties, so a
 * view can fill them in markup or by binding. They are typed as object, so each slot can hold text
 * or any element. The code only loads the markup in the constructor, and that markup arranges the
 * slots.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Common.Controls
{
    /// <summary>
    /// ViewHeader.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewHeader : UserControl
    {
        /// <summary>
        /// Registered with empty metadata, so each slot defaults to null and has no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty TitleContentProperty = DependencyProperty.Register(
            nameof(TitleContent),
            typeof(object),
            typeof(ViewHeader),
            new PropertyMetadata());

        public static readonly DependencyProperty SubTitleContentProperty = DependencyProperty.Register(
            nameof(SubTitleContent),
            typeof(object),
            typeof(ViewHeader),
            new PropertyMetadata());

        public static readonly DependencyProperty ActionAreaContentProperty = DependencyProperty.Register(
            nameof(ActionAreaContent),
            typeof(object),
            typeof(ViewHeader),
            new PropertyMetadata());

        public object TitleContent
        {
            get => GetValue(TitleContentProperty);
            set => SetValue(TitleContentProperty, value);
        }

        public object SubTitleContent
        {
            get => GetValue(SubTitleContentProperty);
            set => SetValue(SubTitleContentProperty, value);
        }

        public object ActionAreaContent
        {
            get => GetValue(ActionAreaContentProperty);
            set => SetValue(ActionAreaContentProperty, value);
        }

        public ViewHeader()
        {
            InitializeComponent();
        }
    }
}
