namespace DDTool.Domain.Analysis
{
    /// <summary>
    /// What identifies a feature across devices, captures and project files: its Body, the key of
    /// the feature (for example "FREQ"). Two symbols with the same Body are equal (==).
    /// </summary>
    public record Symbol
    {
        /// <summary>
        /// For the project file.
        /// </summary>
        public Symbol()
        {
        }

        public Symbol(string body)
        {
            Body = body;
        }

        public string Body { get; set; } = string.Empty;
    }
}
