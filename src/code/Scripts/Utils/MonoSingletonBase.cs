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
                GameObject gameSettings = GameObject.Find(GameManagerName);
                if (gameSettings == null)
                {
                    gameSettings = new GameObject(GameManagerName);
                    DontDestroyOnLoad(gameSettings);
                }

                _instance = gameSettings.GetComponent<T>();
                if (_instance == null)
                {
                    _instance = gameSettings.AddComponent<T>();
                }
                return _instance;
            }
        }

        protected void RemoveInstance()
        {
            GameObject gameSettings = GameObject.Find(GameManagerName);
            if (gameSettings == null)
            {
                return;
            }

            T instance = gameSettings.GetComponent<T>();
            if (instance != null)
            {
                Destroy(instance);
            }
        }
    }
}
