/*
 * Pairs a name with a folder string, both fixed at construction.
 */
using UnityEngine;

namespace ChildPaintGame
{
	public class Album
	{
    	public string name { get; private set; }
		public string folder { get; private set; }

		public Album(string Name, string Folder)
		{
			name = Name;
			folder = Folder;
		}
	}
}
