using UnityEngine;

namespace AlroZa
{
    public class ResourceManager
    {
        /// <summary>
        /// Loads the prefab path + name from Resources; with instantiate, returns a copy placed in the scene.
        /// </summary>
        public static GameObject LoadGameObjectResource(string name, string path, bool instantiate)
        {
            GameObject prefab = Resources.Load<GameObject>(path + name);
            if (instantiate)
            {
                return (GameObject)Object.Instantiate(prefab);
            }
            return prefab;
        }
    }
}
