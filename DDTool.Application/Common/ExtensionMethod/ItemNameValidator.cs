namespace DDTool.Application.Common.ExtensionMethod
{
    public static class ItemNameValidator
    {
        /// <summary>
        /// The longest name a project, machine or abnormal condition may have.
        /// </summary>
        public const int MaxLength = 64;

        /// <summary>
        /// Cleans a name for a project, machine or abnormal condition: no control characters, no
        /// leading blanks and at most MaxLength characters.
        /// </summary>
        public static string GetValidItemName(this string name)
        {
            var valid = new string(name.Where(c => !char.IsControl(c)).ToArray()).TrimStart();
            return valid.Length > MaxLength ? valid[..MaxLength] : valid;
        }
    }
}
