/*
 * One grid row, with an item slot per column and width-1 wall flags, one for each gap between
 * neighboring columns. IsEmpty looks only at items, so walls alone never keep a row non-empty.
 */
using UnityEngine;

namespace SnakeBalls
{
    [System.Serializable]
    public class Line
    {
        public SpawnItem[] items;
        public bool[] walls;

        public Line(int width)
        {
            items = new SpawnItem[width];
            walls = new bool[width - 1];
        }

        public bool IsEmpty
        {
            get
            {
                foreach (var item in items)
                    if (item != null)
                        return false;
                return true;
            }
        }
    }

}
