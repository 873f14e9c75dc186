using System;

/// <summary>
/// Small shared tools: the server clock and the upload helper.
/// </summary>
public class UtilTools
{
    private static JARUtilTools jarUtilTools;

    /// <summary>
    /// Server time in whole seconds (Unix time).
    /// </summary>
    public static int GetServerTime()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static JARUtilTools GetJARUtilTools()
    {
        if (jarUtilTools == null)
        {
            jarUtilTools = new JARUtilTools();
        }
        return jarUtilTools;
    }
}
