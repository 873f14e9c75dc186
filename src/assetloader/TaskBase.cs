namespace assetloader
{
    /// <summary>
    /// A load task handed to load callbacks.
    /// </summary>
    public class TaskBase
    {
    }
}
