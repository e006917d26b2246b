/*
 * Holds the level catalogue for both modes in inspector-filled lists: albums of colour-block
 * levels with part prefabs, and albums of classic levels with a picture and a piece mask.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour {
	public static LevelManager Instance;
	public List<AlbumCB> ColorBlockAlbums = new List<AlbumCB>();
	public List<AlbumClassic> ClassicAlbums = new List<AlbumClassic>();//经典拼图相册

	void Start () 
	{
		// Instance is assigned in Start, not Awake, so it stays null until this object's Start
		// runs.
		Instance = this;
	}
	

	void Update () {
	
	}
}

[System.Serializable]
public class AlbumCB
{
	public List<CBLevel> Levels = new List<CBLevel> ();
}

[System.Serializable]
public class CBLevel
{
	public string Name;
    public Sprite Pic;
    public GameObject PrefabWithParts;
}

[System.Serializable]
public class AlbumClassic
{
	public List<ClassicLevel> Levels = new List<ClassicLevel> ();
}

[System.Serializable]
public class ClassicLevel
{
	public string Name;
	public Sprite Pic;
	public Sprite Mask;
}
