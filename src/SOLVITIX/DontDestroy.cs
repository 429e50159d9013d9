using UnityEngine;

namespace SOLVITIX
{

    //MonoBehavior를 상속받으면 Unity3D의 Component를 쓸 수 있게된다....
    //Object를 DontDestroyOnLoad API로 등록할 수 있기 때문이다.

    public class DontDestroy : MonoBehaviour
    {
        void Awake()
        {
            // Keeps this object alive when a new scene loads.
            DontDestroyOnLoad(gameObject);
        }

        // Use this for initialization
        void Start()
        {

            this.enabled = true;
        }
    }
}
