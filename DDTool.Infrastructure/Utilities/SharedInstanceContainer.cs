/*
 * Maps each type to one instance: registering again under the same type replaces the earlier
 * instance, and asking for an unregistered type throws.
 */
namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// A registry of shared instances, one per type.
    /// </summary>
    public class SharedInstanceContainer
    {
        private readonly Dictionary<Type, object?> items = new();

        public void RegisterItem<T>(T item)
        {
            // The key is the type argument, not the runtime type, so GetItem must ask for the type
            // used at registration.
            items[typeof(T)] = item;
        }

        public T GetItem<T>()
        {
            if (!items.TryGetValue(typeof(T), out var item))
            {
                throw new InvalidOperationException($"{typeof(T).Name} is not registered.");
            }
            return (T)item!;
        }
    }
}
