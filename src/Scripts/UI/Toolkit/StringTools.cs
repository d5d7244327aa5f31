/*
 * Splits camel-case text into words by inserting a space wherever a capital follows a non-capital,
 * non-space character.
 */
using System.Text;

public static class StringTools
{
    // "NumHeroDeaths" -> "Num Hero Deaths"
    public static string CamelToSpace(this string s)
    {
        StringBuilder sb = new StringBuilder(s.Length + 8);
        for (int i = 0; i < s.Length; i++)
        {
            // Consecutive capitals never split, so "HTTPServer" stays unchanged.
            if (i > 0 && char.IsUpper(s[i]) && !char.IsUpper(s[i - 1]) && s[i - 1] != ' ')
            {
                sb.Append(' ');
            }
            sb.Append(s[i]);
        }
        return sb.ToString();
    }
}
