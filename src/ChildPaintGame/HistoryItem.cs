/*
 * Pairs a name with a scene object; both stay settable after construction.
 */
using UnityEngine;

namespace ChildPaintGame
{
	public class HistoryItem
	{
    	public string name { get; set; }
        public GameObject item { get; set; }

        public HistoryItem(string Name, GameObject Item)
        {
			name = Name;
			item = Item;
        }
	}
}
