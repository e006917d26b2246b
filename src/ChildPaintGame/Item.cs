/*
 * Node of the circular button ring, holding its index, current angle in degrees and links to
 * neighbouring items.
 */
using UnityEngine;

namespace ChildPaintGame
{
    public class Item : MonoBehaviour
    {
        public Item preItem;
        public Item nextItem;

        public float currAngle;

        public int id;


        public void Init(int id,Item preitem,Item nextitem)
        {
            this.id = id;
            preItem = preitem;
            nextItem = nextitem;
        }
    }
}
