/*
 * Drives the level picker. It fills two scroll views with thumbnails for classic and colour-block
 * levels, shows the one that matches the current mode, and previews the level selected in
 * JigsawPro.Config. The next and previous buttons step Config.CurrentLevel within the current
 * theme, wrapping at both ends, and refresh the preview. Leaving loads the home scene, while
 * starting a level pauses the music and loads the game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using JigsawPro;
using ChildPaintGame;
using Config = JigsawPro.Config;
using GameMode = JigsawPro.GameMode;

public class LevelSelect : MonoBehaviour
{
    public Image image;
    public Transform content1;
    public Transform content2;
    public GameObject currLevel;
    public GameObject PuzzleScroll;
    public GameObject DrawScroll;
    public Toggle DrawToggle;
    public Toggle PuzzleToggle;
    void Start()
    {

        // Both a wide screen (width/height ≥ 1.89) and a squarer one (height/width < 1.5) shrink
        // the first object named Image to 0.85.
        if ((Screen.width / (float)Screen.height) >= 1.89f)
        { GameObject.Find("Image").GetComponent<RectTransform>().localScale = new Vector3(0.85f, 0.85f, 0.85f); }
        if ((Screen.height * 1d / Screen.width < 1.5))
        {
            GameObject.Find("Image").GetComponent<RectTransform>().localScale = new Vector3(0.85f, 0.85f, 0.85f);
        }
        // Both coroutines yield before they first read LevelManager.Instance, which LevelManager
        // sets in its own Start.
        StartCoroutine(InitImage());
        StartCoroutine(LoadCurrrSprite());

        // Any mode other than the two below leaves both scroll views and toggles as the scene set
        // them.
        if (Config.sharedConfig.GameMode == GameMode.ColorBlock)
        {
            PuzzleScroll.SetActive(false);
            DrawScroll.SetActive(true);
            DrawToggle.isOn = true;
        }
        if (Config.sharedConfig.GameMode == GameMode.Classic)
        {
            PuzzleScroll.SetActive(true);
            DrawScroll.SetActive(false);
            PuzzleToggle.isOn = true;
        }
    }
    /// <summary>
    /// 实例化图片，设置编号
    /// </summary>
    /// <returns></returns>
    IEnumerator InitImage()
    {
        // Builds 2 themes × 10 levels for each mode, so each mode needs at least two albums of at
        // least ten levels, or the list index throws.
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < 2; i++)
        {
            for (int k = 0; k < 10; k++)
            {
                // Each thumbnail is made from the Resources prefab; its first grandchild holds the
                // Image, and its CurrLevel component records theme i and level k.
                GameObject level = Instantiate(Resources.Load<GameObject> ("prefabs/currLevel"), content1);
                ClassicLevel currLevel = LevelManager.Instance.ClassicAlbums[i].Levels[k];
                Transform sprite = level.transform.GetChild(0).GetChild(0);
                CurrLevel cl = level.GetComponent<CurrLevel>();
                sprite.GetComponent<Image>().sprite = currLevel.Pic;
                cl.currentTheme = i;
                cl.currentLevel = k;
            }
        }
        // The same layout for colour-block levels, placed in content2 instead of content1.
        for (int i = 0; i < 2; i++)
        {
            for (int k = 0; k < 10; k++)
            {
                GameObject level = Instantiate(Resources.Load<GameObject> ("prefabs/currLevel"), content2);
                CBLevel currLevel = LevelManager.Instance.ColorBlockAlbums[i].Levels[k];
                Transform sprite = level.transform.GetChild(0).GetChild(0);
                CurrLevel cl = level.GetComponent<CurrLevel>();
                sprite.GetComponent<Image>().sprite = currLevel.Pic;
                cl.currentTheme = i;
                cl.currentLevel = k;
            }
        }

        yield return new WaitForFixedUpdate();
    }
    /// <summary>
    /// 开始游戏，并且加载选择对应主题的图片，和该主题的关卡数
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadCurrrSprite()
    {
        yield return new WaitForFixedUpdate();
        // NLevelsInTheme must match the current theme before GoNext and GoLast wrap around; this
        // coroutine sets it on entry.
        if (Config.sharedConfig.GameMode == GameMode.ColorBlock)
        {
            Config.sharedConfig.NLevelsInTheme = LevelManager.Instance.ColorBlockAlbums[Config.sharedConfig.CurrentTheme].Levels.Count;
            
        }else if (Config.sharedConfig.GameMode == GameMode.Classic)
        {
			Config.sharedConfig.NLevelsInTheme = LevelManager.Instance.ClassicAlbums[Config.sharedConfig.CurrentTheme].Levels.Count;
        }
        UpdateLevelText();
		
    }

    /// <summary>
    /// 选择关卡改变时加载关卡
    /// </summary>
    public void UpdateLevelText()
    {
        if (Config.sharedConfig.GameMode == GameMode.ColorBlock)
        {
            // The theme and level start at 0, as GamePage reads them.
            CBLevel currLevel = LevelManager.Instance.ColorBlockAlbums[Config.sharedConfig.CurrentTheme].Levels[Config.sharedConfig.CurrentLevel];
            image.sprite = currLevel.Pic;
        }
        else if (Config.sharedConfig.GameMode == GameMode.Classic)
        {
            ClassicLevel currLevel = LevelManager.Instance.ClassicAlbums[Config.sharedConfig.CurrentTheme].Levels[Config.sharedConfig.CurrentLevel];
            image.sprite = currLevel.Pic;
        }
    }
    void Update()
    {
       
        
    }

    public void GoNext()
    {
        SoundManager.instance.PlayBtnSound();

        // The level number wraps around: next after the last level goes to 0, and previous before
        // 0 goes to the last.
        if (Config.sharedConfig.CurrentLevel == Config.sharedConfig.NLevelsInTheme - 1)
        {
            Config.sharedConfig.CurrentLevel = 0;
        }
        else
        {
            Config.sharedConfig.CurrentLevel++;
        }
        UpdateLevelText();
    }
    public void GoLast()
    {
        SoundManager.instance.PlayBtnSound();

        // With 10 levels in the theme, GoLast from level 0 goes to 9, and GoNext from 9 goes to 0.
        if (Config.sharedConfig.CurrentLevel == 0)
        {
			Config.sharedConfig.CurrentLevel = Config.sharedConfig.NLevelsInTheme - 1;
        }
        else
        {
            Config.sharedConfig.CurrentLevel--; 
        }
        UpdateLevelText();
    }
    /// <summary>
    /// 返回上一个场景
    /// </summary>
    public void GoBack()
    {
        // Ends the analytics page record for this screen before the scene change.
        Umeng.Analytics.PageEnd("DrawAndPuzzle");
        SoundManager.instance.PlayBtnSound();
        StartCoroutine(goback());
    }
    IEnumerator goback()
    {
        // The home scene loads asynchronously 0.1 s after the button sound starts.
        yield return new WaitForSeconds(0.1f);
        SceneManager.LoadSceneAsync("HomeScene");
    }
    /// <summary>
    /// 进入游戏界面
    /// </summary>
    public void GoGamePage()
    {
        AudioClips.instance.JigsawSFX("startPlay");
        // Music is paused only when it is not muted.
        if(!AudioSources.instance.MusicAudioSource().mute)
        AudioSources.instance.MusicAudioSource().Pause();
      
        // Every mode except CakeMode goes to the GamePage scene.
        if (Config.sharedConfig.GameMode != GameMode.CakeMode)
        {
            SceneManager.LoadScene("GamePage");
        }
        else
        {
            SceneManager.LoadScene("CakePage");
		}
    }
}
