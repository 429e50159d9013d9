using UnityEngine;

namespace SOLVITIX {
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T mInst;
        static bool mIsQuit = false;

        public static T Instance
        {
            get
            {
                if (mInst == null)
                {
                    // A scene object is preferred. Only when none exists is a new object with the
                    // component created.
                    mInst = FindObjectOfType<T>();
                    if (mInst == null)
                    {
                        GameObject go = new GameObject(typeof(T).ToString());
                        mInst = go.AddComponent<T>();
                    }
                }
                return mInst;
            }
        }

        /// <summary>
        /// Awake상속 혹은 복사 방지
        /// </summary>
        private void Awake()
        {
            // Instance may find this very component through FindObjectOfType. Any other copy of T
            // is destroyed, so only the first survives and runs OnInit.
            T inst = Instance;
            if (inst != GetComponent<T>())
            {
                Destroy(gameObject);
                return;
            }
            mInst = inst;
            name = typeof(T).ToString();
            if (Application.isPlaying)
            {
                DontDestroyOnLoad(gameObject);
            }
            OnInit();
        }
        protected virtual void OnInit() { }
        void OnApplicationQuit()
        {
            mIsQuit = true;
        }
        void OnDestroy()
        {
            StopAllCoroutines();
            CancelInvoke();
            // During application quit the static instance is kept and OnFree is skipped, so
            // cleanup code does not run while Unity tears objects down; so is a copy destroyed as
            // a duplicate in Awake.
            if (mIsQuit || mInst != this) return;
            mInst = null;
            OnFree();
        }
        protected virtual void OnFree() { }
    }
}
