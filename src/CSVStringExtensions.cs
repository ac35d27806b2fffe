namespace Telvozo.MyFamilyTree
{
    internal static class CSVStringExtensions
    {
        /// <summary>
        /// Makes text fit one CSV field: text holding a comma, tab, quote or line break is put in
        /// quotes with its own quotes doubled.
        /// </summary>
        internal static string CSVSafeString(this string value)
        {
            if (value.IndexOfAny(new[] { ',', '\t', '"', '\r', '\n' }) < 0)
            {
                return value;
            }

            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
