namespace DDTool.Infrastructure.ExtensionMethod
{
    public static class StringExtensions
    {
        /// <summary>
        /// Removes the characters that a file or folder name cannot hold.
        /// </summary>
        public static string GetValidFileName(this string text)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            return new string(text.Where(c => !invalid.Contains(c)).ToArray());
        }
    }
}
