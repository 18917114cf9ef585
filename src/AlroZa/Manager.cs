namespace AlroZa
{
    /// <summary>
    /// Base of the plain (non-MonoBehaviour) managers: one instance through Singleton, set going by Init.
    /// </summary>
    public class Manager<T> : Singleton<T> where T : new()
    {
        public virtual void Init()
        {
        }
    }
}
