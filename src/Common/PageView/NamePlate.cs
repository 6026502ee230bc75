/*
 * Bindable display item with a fixed name and three flags, each of which raises change
 * notification through SetProperty. PageView counts the plates whose IsCollapsed is false to
 * decide how many separators to show.
 */
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Common.PageView
{
    public class NamePlate : PropertyChangeNotifier
    {
        private bool isCompleted;
        private bool isHighlighted;
        private bool isCollapsed;

        public string Name { get; }

        public bool IsCompleted
        {
            get => isCompleted;
            set => SetProperty(ref isCompleted, value);
        }

        public bool IsHighlighted
        {
            get => isHighlighted;
            set => SetProperty(ref isHighlighted, value);
        }

        public bool IsCollapsed
        {
            get => isCollapsed;
            set => SetProperty(ref isCollapsed, value);
        }

        /// <summary>
        /// Assigns through the property setters rather than the fields, so the same SetProperty
        /// path runs here as on later changes.
        /// </summary>
        public NamePlate(string name, bool isCompleted, bool isHighlighted, bool isCollapsed = false)
        {
            Name = name;
            IsCompleted = isCompleted;
            IsHighlighted = isHighlighted;
            IsCollapsed = isCollapsed;
        }
    }
}
