/*
 * Gives each type T one shared instance, built with its parameterless constructor when
 * Singleton<T> is first initialized and returned by Instance.
 */
namespace AlroZa
{
    public class Singleton<T> where T : new()
    {
        private static T _instance = new T();
        public static T Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}
