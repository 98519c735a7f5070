using UnityEngine;

namespace Assets.Scripts.Unity
{
    /// <summary>
    /// Singleton Component. Reference to the Singleton is made the first time when we access this script, typically this code will be in the Awake methode to insure that the reference is made befor our autor needs it.
    /// Singleton are useful for components that need to exist only once in the current scene and need to be acesses somewhere else in the game for example: AudioManager wil typically be Singleton and can be called form
    /// everywhere withtou the need of a reference when another class is using it we can jsu do: AudioManager.Instance.someOfTheFunctionInTheClass()
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class SingletonComponent<T> : MonoBehaviour where T: Component
    {
        #region Fields
        private static T _instance;
        #endregion

        #region Properties
        /// <summary>
        /// Retrieves the instance of this singleton. If there is no instance, then one will be created.
        /// </summary>
        public static T Instance
        {
            get
            {
                // Unity's == treats a destroyed instance as null, so a lost instance is searched
                // for again.
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof (T)) as T;
                    if (_instance == null)
                    {
                        // Reading Instance may therefore add a new GameObject to the scene.
                        _instance = new GameObject(typeof (T).Name).AddComponent<T>();
                    }
                }

                return _instance;
            }
        }
        #endregion

        protected internal bool EnsureSingleton()
        {
            //This gets all the component from code untill void Awake() does not get called untill the gameObject is activated
            //never deactivate the first singleton that will be created cause it will be all components that theire will be no isntance
            if (GetComponents<T>().Length > 1)
            {
                // A second T on the same GameObject is removed at once.
                DestroyImmediate(this as T, true);
                return false;
            }

            var component = GetComponent<T>();

            if (_instance == null)
            {
                _instance = component;
            }

            // A T on another object that is not the registered instance destroys itself, so only
            // the first one survives.
            if (_instance == component)
            {
                // Interlevel singletons survive scene loads.
                if (this.IsInterlevel)
                    DontDestroyOnLoad(_instance);
            }
            else
            {
                DestroyImmediate(this as T, true);
                return false;
            }

            return true;
        }

        #region MonoBehaviour
        /// <summary>
        /// Subclasses that override Awake must call base.Awake, or they are never registered.
        /// </summary>
        protected virtual void Awake()
        {
            EnsureSingleton();
        }

        protected virtual void OnEnable()
        {
        }
        #endregion

        #region Abstract Class
        protected internal abstract bool IsInterlevel { get; }

        protected virtual void OnDestroy()
        {
            // Clears the static reference only when this was the registered instance.
            if (_instance == this)
                _instance = null;
        }

        protected virtual void OnApplicationQuit()
        {
            if (this.IsInterlevel)
                Destroy(this.gameObject);
        }
        #endregion
    }
}
