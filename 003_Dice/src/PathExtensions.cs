/*
 * Joins parts with the platform directory separator and nothing more: Combine("a","b") gives "a/b"
 * where the separator is /, and null or no parts give "". One static builder is reused and cleared
 * on each call.
 */
using System.IO;
using System.Text;

public static class PathExtensions 
{
    private static readonly string separator = string.Empty + Path.DirectorySeparatorChar;
    private static StringBuilder builder = new StringBuilder();

    public static string Combine(params string[] parts)
    {
        builder.Length = 0;

        if (parts != null && parts.Length > 0)
        {
            builder.Append(parts[0]);

            for (var i = 1; i < parts.Length; i++)
            {
                builder.Append(separator);
                builder.Append(parts[i]);
            }
        }

        return builder.ToString();
    }
}
