namespace Chris.Util
{
    /// <summary>
    /// Holds one shared instance of T for the whole process.
    /// </summary>
    public static class Singleton<T> where T : new()
    {
        private static T instance = new T();

        public static T GetInstance()
        {
            return instance;
        }
    }
}
