using UnityEngine;

namespace UniActivation
{
    /// <summary>
    /// Shows only the child at SelectedIndex; an index with no child hides them all.
    /// </summary>
    [AddComponentMenu("UniActivation/Activator")]
    public class Activator : MonoBehaviour
    {
        [SerializeField] int selectedIndex;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                Apply();
            }
        }

        void Awake()
        {
            Apply();
        }

        void Apply()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i == selectedIndex);
            }
        }
    }
}
