namespace Utils
{
    /// <summary>
    /// One shared T, made on first use.
    /// </summary>
    public class Singleton<T> where T : new()
    {
        private static T instance;

        public static T getInstance()
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}
