// Stand-in for EnhancedScroller (echo17, EnhancedUI.EnhancedScroller): base of the cells the scroller lays out.
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;

        [HideInInspector] public int cellIndex;
        [HideInInspector] public int dataIndex;
        [HideInInspector] public bool active;
    }
}
