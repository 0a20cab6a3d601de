using UnityEngine;

namespace Controllers
{
    /// <summary>
    /// The "you won" screen a roulette shows by activating its GameObject; Close hides it again.
    /// Instance exists once the screen has been shown the first time.
    /// </summary>
    public class YouWonScreenController : MonoBehaviour
    {
        static YouWonScreenController _instance;

        public static YouWonScreenController Instance
        {
            get { return _instance; }
        }

        void Awake()
        {
            _instance = this;
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
