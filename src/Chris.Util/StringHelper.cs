namespace Chris.Util
{
    using System.Collections.Generic;

    /// <summary>
    /// Joins and splits strings on a separator char.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Joins the parts with the separator.
        /// </summary>
        public static string Combind(char separator, List<string> parts)
        {
            return string.Join(separator, parts);
        }

        /// <summary>
        /// Splits the text on the separator, keeping empty parts.
        /// </summary>
        public static List<string> Split(char separator, string text)
        {
            return new List<string>(text.Split(separator));
        }
    }
}
