using UnityEngine;
using UnityEngine.UI;

namespace JigsawPro
{
    /// <summary>
    /// One entry of the level list. A click picks this level (0-based, as GamePage reads it) and
    /// opens the board. The listener is added here, since one added to the prefab does not follow
    /// it into a clone.
    /// </summary>
    public class CurrLevel : MonoBehaviour
    {
        public int currentTheme;
        public int currentLevel;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            Config.sharedConfig.CurrentTheme = currentTheme;
            Config.sharedConfig.CurrentLevel = currentLevel;
            FindObjectOfType<LevelSelect>().GoGamePage();
        }
    }
}
