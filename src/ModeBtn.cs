/*
 * Makes a Toggle act as a mode tab, told apart by its object name, "Puzzle" or "Draw". Start shows
 * the tab as on or off for the current Config mode. When a tab turns on, it switches the visible
 * scroll view, sets Config.GameMode and swaps the title; when it turns off, it only dims its own
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using JigsawPro;
using ChildPaintGame;
using Config = JigsawPro.Config;
using GameMode = JigsawPro.GameMode;

public class ModeBtn : MonoBehaviour {

    Toggle toggle;
    RectTransform rec;
    public Image title;
    /// <summary>
    /// Tracks whether this tab currently shows spriteOn.
    /// </summary>
    public bool isBig;
    public GameObject PuzzleScroll;
    public GameObject DrawScroll;
    public Sprite spriteOn;
    public Sprite spriteOff;
    public Sprite puzzleSprite;
    public Sprite drawSprite;
	void Start()
    {
        toggle = GetComponent<Toggle>();
        // The listener passes the cached toggle, so the name checks in OnToggleClick read this
        // object's own name.
        toggle.onValueChanged.AddListener((bool isOn) => { OnToggleClick(toggle, isOn); });
        rec = GetComponent<RectTransform>();
        if (toggle.name == "Puzzle")
        {
            if (Config.sharedConfig.GameMode == GameMode.Classic)
            {
                isBig = true;
                toggle.image.sprite = spriteOn;
                title.sprite = puzzleSprite;
            }
            else
            {
                isBig = false;
                toggle.image.sprite = spriteOff;

            }
        }
        // The Draw tab is changed only when the mode is ColorBlock; otherwise its sprite stays as
        // the scene set it.
        if (toggle.name == "Draw"&& Config.sharedConfig.GameMode == GameMode.ColorBlock)
        {
            if (Config.sharedConfig.GameMode == GameMode.ColorBlock)
            {
                isBig = true;
                toggle.image.sprite = spriteOn;
                title.sprite = drawSprite;
            }
            else
            {
                isBig = false;
                toggle.image.sprite = spriteOff;

            }
        }
    }
    void Update()
    {
        
    }
    void OnToggleClick(Toggle toggle, bool isOn)
    {
        SoundManager.instance.PlayBtnSound();
        if (isOn)
        {


            // A toggle with any other name only changes its own sprite below.
            if (toggle.name == "Draw")
            {
                PuzzleScroll.SetActive(false);
                DrawScroll.SetActive(true);
                Config.sharedConfig.GameMode = GameMode.ColorBlock;
                title.sprite = drawSprite;
            }
            if (toggle.name == "Puzzle")
            {
                PuzzleScroll.SetActive(true);
                DrawScroll.SetActive(false);
                Config.sharedConfig.GameMode = GameMode.Classic;
                title.sprite = puzzleSprite;
            }
            if (!isBig)
            {
                toggle.image.sprite = spriteOn;
                isBig = true;
            }
        }
        else
        {
            toggle.image.sprite = spriteOff;
            isBig = false;
        }
    }
}
