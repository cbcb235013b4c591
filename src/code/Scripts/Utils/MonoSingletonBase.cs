/*
 * Gives each MonoBehaviour type T one component, living on a shared GameObject named "GameManager"
 * that persists across scene loads.
 */
using UnityEngine;

namespace Utils
{
    public class MonoSingletonBase<T>: MonoBehaviour where T: MonoBehaviour
    {
        private const string GameManagerName = "GameManager";

        private static T _instance;
        public static T Instance
        {
            get
            {
                // The object is searched for again on every access, and the object and then the
                // component are created when missing; the field is reassigned on each call.
                GameObject gameManager = GameObject.Find(GameManagerName);
                if (gameManager == null)
                {
                    gameManager = new GameObject(GameManagerName);
                    // Only a GameManager created here is marked to persist; one already placed in
                    // a scene keeps its own lifetime.
                    DontDestroyOnLoad(gameManager);
                }

                _instance = gameManager.GetComponent<T>();
                if (_instance == null)
                {
                    _instance = gameManager.AddComponent<T>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Destroys only the T component and leaves the GameManager object and its other
        /// components; the next Instance access adds a fresh T.
        /// </summary>
        protected void RemoveInstance()
        {
            GameObject gameManager = GameObject.Find(GameManagerName);
            if (gameManager == null)
            {
                return;
            }

            T instance = gameManager.GetComponent<T>();
            if (instance != null)
            {
                Destroy(instance);
            }
        }
    }
}
