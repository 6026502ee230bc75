/*
 * Adapts a WPF Dispatcher to IDispatcherWrapper by rejecting a null dispatcher at construction and
 * passing each callback to its synchronous Invoke.
 */
using DDTool.Application.Common.Interface;
using System.Windows.Threading;

namespace DDTool.UI.Settings.BasicSettings {
    public class DispatcherWrapper : IDispatcherWrapper {

        private Dispatcher _dispatcher;
        public DispatcherWrapper(Dispatcher dispatcher) {
            if(dispatcher == null) {
                throw new ArgumentNullException(nameof(dispatcher));
            }
            _dispatcher = dispatcher;
        }

        public void Invoke(Action callback) {
            _dispatcher.Invoke(callback);
        }
    }
}
