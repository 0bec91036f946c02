// Stand-in for NGUI's NGUIText: the text helpers; StripSymbols removes the bracketed UI markup from a string.
using System.Text;

public static class NGUIText
{
    // Markup removed: colours [rrggbb] and [rrggbbaa] (hex digits), the colour end [-], the style tags
    // [b] [i] [u] [s] [sub] [sup] [c] with their ends [/b] ..., and links [url=...] and [/url].
    // Anything else in brackets is text and stays.
    public static string StripSymbols(string text)
    {
        if (text == null)
            return "";
        if (text.IndexOf('[') < 0)
            return text;

        StringBuilder sb = new StringBuilder(text.Length);
        int i = 0;
        while (i < text.Length)
        {
            char ch = text[i];
            if (ch == '[')
            {
                int end = text.IndexOf(']', i + 1);
                if (end > i && IsSymbol(text.Substring(i + 1, end - i - 1)))
                {
                    i = end + 1;
                    continue;
                }
            }
            sb.Append(ch);
            i++;
        }
        return sb.ToString();
    }

    static readonly string[] sTags = { "b", "i", "u", "s", "sub", "sup", "c", "url" };

    // inner: what stands between '[' and ']'.
    static bool IsSymbol(string inner)
    {
        if (inner.IndexOf('[') >= 0)
            return false;
        if (inner == "-")
            return true;
        if ((inner.Length == 6 || inner.Length == 8) && IsHex(inner))
            return true;
        if (inner.StartsWith("url=", System.StringComparison.Ordinal))
            return true;
        string tag = inner.StartsWith("/", System.StringComparison.Ordinal) ? inner.Substring(1) : inner;
        for (int i = 0; i < sTags.Length; i++)
        {
            // [url] alone is not a tag: a link opens with [url=...].
            if (tag == sTags[i] && (tag != "url" || inner[0] == '/'))
                return true;
        }
        return false;
    }

    static bool IsHex(string s)
    {
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            bool hex = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
            if (!hex)
                return false;
        }
        return true;
    }
}
