/*
 * Reads UIElement's non-public EventHandlersStore by reflection, asks it for the handlers of one
 * routed event, and removes each one with RemoveHandler.
 */
using System.Reflection;
using System.Windows;

namespace MelsaRa.DiskImage.Shared.Utils
{
    public static class RoutedEventHandlerExtensions
    {
        /// <summary>
        /// Removes every handler attached to the element for the routed event (WPF keeps them in
        /// the element's non-public EventHandlersStore).
        /// </summary>
        public static void RemoveRoutedEventHandlers(this UIElement element, RoutedEvent routedEvent)
        {
            // If this property can't be found or the element has no store, the method returns
            // without removing anything.
            PropertyInfo storeProperty = typeof(UIElement).GetProperty("EventHandlersStore", BindingFlags.Instance | BindingFlags.NonPublic);
            object store = storeProperty?.GetValue(element, null);
            if (store == null)
            {
                return;
            }
            MethodInfo getHandlers = store.GetType().GetMethod("GetRoutedEventHandlers", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // If the method is not found or returns something else, nothing is removed and no
            // exception is thrown.
            if (getHandlers?.Invoke(store, new object[] { routedEvent }) is RoutedEventHandlerInfo[] handlers)
            {
                foreach (RoutedEventHandlerInfo handler in handlers)
                {
                    element.RemoveHandler(routedEvent, handler.Handler);
                }
            }
        }
    }
}
