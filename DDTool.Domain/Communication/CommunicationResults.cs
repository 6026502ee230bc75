namespace DDTool.Domain.Communication
{
    /// <summary>
    /// How a device call ended. A cancel counts as an error.
    /// </summary>
    public class CommunicationResults
    {
        /// <summary>
        /// The exchange completed with a reply; true with IsInvalidResponse when the reply was an
        /// exception reply.
        /// </summary>
        public bool IsSucceeded { get; init; }

        public bool IsCanceled { get; init; }

        /// <summary>
        /// No reply in time, or no connection.
        /// </summary>
        public bool IsTimeout { get; init; }

        /// <summary>
        /// An exception reply or a reply that does not fit the request.
        /// </summary>
        public bool IsInvalidResponse { get; init; }

        public bool IsAnyErrorOccured => !IsSucceeded || IsCanceled || IsTimeout || IsInvalidResponse;

        public static CommunicationResults Succeeded() => new() { IsSucceeded = true };

        public static CommunicationResults Canceled() => new() { IsCanceled = true };

        public static CommunicationResults Timeout() => new() { IsTimeout = true };

        public static CommunicationResults InvalidResponse(bool replied = true) => new() { IsSucceeded = replied, IsInvalidResponse = true };
    }

    /// <summary>
    /// A result that carries a value; Option is default when the call failed.
    /// </summary>
    public class CommunicationResults<T> : CommunicationResults
    {
        public T Option { get; init; } = default!;

        public static CommunicationResults<T> Succeeded(T option) => new() { IsSucceeded = true, Option = option };

        /// <summary>
        /// The same ending as another result, with the given option.
        /// </summary>
        public static CommunicationResults<T> From(CommunicationResults results, T option = default!) => new()
        {
            IsSucceeded = results.IsSucceeded,
            IsCanceled = results.IsCanceled,
            IsTimeout = results.IsTimeout,
            IsInvalidResponse = results.IsInvalidResponse,
            Option = option,
        };
    }
}
