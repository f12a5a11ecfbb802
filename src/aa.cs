// Stand-in for the maker's hidden-string lookup: it decodes nothing and returns the id as decimal
// text.
using System.Globalization;

internal static class aa
{
    public static string ic(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
