/*
 * Lays out one thumbnail per classic level of the current theme in a horizontal row under
 * gameobjectParent, centring the row by its total width. It indexes the album by CurrentTheme − 1
 * and also stores the level count in Config.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class LevelSelect1 : MonoBehaviour {
    public GameObject albumPrefab;
    public GameObject gameobjectParent;
    private void Start()
    {
		JigsawPro.Config.sharedConfig.NLevelsInTheme = LevelManager.Instance.ClassicAlbums[JigsawPro.Config.sharedConfig.CurrentTheme - 1].Levels.Count;
		Debug.Log("count ="+ JigsawPro.Config.sharedConfig.NLevelsInTheme);
        // Row width is 256 per thumbnail plus 130 per gap, counting both ends: 10 levels give 2560
        // + 1430 = 3990.
        float width = 256 * JigsawPro.Config.sharedConfig.NLevelsInTheme + 130 * (JigsawPro.Config.sharedConfig.NLevelsInTheme + 1);
        Debug.Log("width=" + width);
		for (int i = 0; i < JigsawPro.Config.sharedConfig.NLevelsInTheme; i++)
        {
            GameObject album = GameObject.Instantiate(albumPrefab);
            album.name = "album" + i;
            album.transform.SetParent(gameobjectParent.transform, false);
            // Both branches give −width/2 + 260 + 386·i; with 10 levels, thumbnails start at −1735
            // and step by 386.
            if (i == 0)
                album.transform.localPosition = new Vector3(-width / 2 + 256 + 4, 0, albumPrefab.transform.position.z);
            else
                album.transform.localPosition = new Vector3(-width / 2 + 256 + 4 + (256 + 130) * i, 0, albumPrefab.transform.position.z);
            album.transform.localScale = new Vector3(1, 1, 1);

            ClassicLevel currLevel = LevelManager.Instance.ClassicAlbums[JigsawPro.Config.sharedConfig.CurrentTheme - 1].Levels[i];

            album.GetComponent<UnityEngine.UI.Image>().sprite = currLevel.Pic;
        }
    }
    void Update()
    {
        
    }

    public void GoBack()
    {
        SceneManager.LoadScene("ThemeSelect");
    }
}
