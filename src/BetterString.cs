/// <summary>
/// String building helpers.
/// </summary>
public class BetterString
{
    public static string Builder(params string[] parts)
    {
        return string.Concat(parts);
    }
}
