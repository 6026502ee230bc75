namespace DDTool.Application.Common.Interface
{
    /// <summary>
    /// Runs a callback on the UI thread (implemented by the UI's DispatcherWrapper).
    /// </summary>
    public interface IDispatcherWrapper
    {
        /// <summary>
        /// Runs the callback on the UI thread and returns when it has run.
        /// </summary>
        void Invoke(Action callback);
    }
}
