/*
 * Keeps one service per type, so a caller gets back the exact instance that was registered under
 * that type.
 */
namespace DDTool.Domain.Communication
{
    /// <summary>
    /// A registry of the communication services, one per type.
    /// </summary>
    public class CommunicationServiceContainer
    {
        private readonly Dictionary<Type, object?> items = new();

        public void RegisterItem<T>(T item)
        {
            // Registering a type again replaces the earlier item; the key is T as written at the
            // call, not the item's runtime type.
            items[typeof(T)] = item;
        }

        public T GetItem<T>()
        {
            if (!items.TryGetValue(typeof(T), out var item))
            {
                // An unregistered type throws instead of returning a default.
                throw new InvalidOperationException($"{typeof(T).Name} is not registered.");
            }
            return (T)item!;
        }
    }
}
