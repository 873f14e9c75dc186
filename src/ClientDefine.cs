/// <summary>
/// Client-wide settings.
/// </summary>
public class ClientDefine
{
    /// <summary>
    /// Suffix added to sound file names before ".ogg"; empty by default.
    /// </summary>
    public static string SUF_NAME = "";
}
