/*
 * Bundles a name, a scene object and a lock flag, all three settable after construction.
 */
using UnityEngine;

namespace ChildPaintGame
{
	public class TextureItem
	{
    	public string name { get; set; }
        public GameObject item { get; set; }
        public bool isLock { get; set; }

        public TextureItem(string Name, GameObject Item, bool Lock)
        {
			name = Name;
			item = Item;
			isLock = Lock;
        }
	}
}
