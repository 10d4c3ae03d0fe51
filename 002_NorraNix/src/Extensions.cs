namespace NorraNix
{
    using System;
    using System.Text;

    /// <summary>
    /// String helper methods.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Replaces all instances of a pattern within a string, based on the specified comparison
        /// type, using the default string builder size.
        /// </summary>
        public static string Replace(this string original, string pattern, string replacement, StringComparison comparisonType)
        {
            // A length of -1 means the builder starts at the smaller of 4096 and the input length.
            return Replace(original, pattern, replacement, comparisonType, -1);
        }

        /// <summary>
        /// Replaces all instances of a pattern within a string, based on the specified comparison
        /// type.
        /// </summary>
        /// <param name="original">Original string.</param>
        /// <param name="pattern">Pattern to replace.</param>
        /// <param name="replacement">Replacement string.</param>
        /// <param name="comparisonType">Comparison type.</param>
        /// <param name="stringBuilderInitialSize">Initial size of the string builder 
        /// used to build the processed string. If -1, defaults to the smaller of 
        /// either 4K or the length of the original string.</param>
        /// <returns>A string that is equivalent to the current string except 
        /// that all instances of pattern are replaced with replacement.  If pattern is null or empty, the method returns the original string.
        /// </returns>
        public static string Replace(this string original, string pattern, string replacement, StringComparison comparisonType, int stringBuilderInitialSize)
        {
            // A null original gives null; a null or empty pattern returns the original unchanged,
            // because an empty match would never advance.
            if (original == null)
            {
                return null;
            }

            if (String.IsNullOrEmpty(pattern))
            {
                return original;
            }

            var startIndex = 0;
            var patternLength = pattern.Length;
            int patternPosition = original.IndexOf(pattern, comparisonType);

            StringBuilder result = new StringBuilder(stringBuilderInitialSize < 0 ? Math.Min(4096, original.Length) : stringBuilderInitialSize);

            while (patternPosition >= 0)
            {
                result.Append(original, startIndex, patternPosition - startIndex);
                result.Append(replacement);

                // Scanning resumes after the replaced match, so matches never overlap and
                // replacement text is never searched. For example, "aaa" with pattern "aa" and
                // replacement "b" gives "ba".
                startIndex = patternPosition + patternLength;
                patternPosition = original.IndexOf(pattern, startIndex, comparisonType);
            }

            // Copies everything after the last match, or the whole string when nothing matched.
            result.Append(original, startIndex, original.Length - startIndex);

            return result.ToString();
        }
    }
}
