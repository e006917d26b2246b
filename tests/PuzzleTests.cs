using System.Linq;
using JigsawPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Config = JigsawPro.Config;
using GameMode = JigsawPro.GameMode;

namespace Tests
{
    /// <summary>Issue 14: level picker and album row; issue 12: the jigsaw board.</summary>
    public class PuzzleTests
    {
        static Config Cfg => Config.sharedConfig;
        static T Find<T>(string path) => GameObject.Find(path).GetComponent<T>();
        static Transform[] Items(string content) => GameObject.Find(content).transform.Cast<Transform>().ToArray();
        static Vector2 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        static void Tap(Transform item)
        {
            Vector2 at = UnityEngine.EventSystems.EventSystem.HostScreenPointOf(item.gameObject);
            Play.Run($"tap {(int)at.x} {(int)at.y}");
        }

        [Fact]
        public void LevelSelect_ListsBothModes_ShowsCurrentMode()
        {
            Play.Start("LevelSelect");
            Play.Run("wait 0.2");
            var select = Object.FindObjectOfType<LevelSelect>();
            foreach (var (content, mode) in new[] { (select.content1, "jigsaw"), (select.content2, "colour") })
            {
                Transform[] items = content.Cast<Transform>().ToArray();
                Assert.Equal(20, items.Length);
                for (int i = 0; i < 20; i++)
                {
                    var level = items[i].GetComponent<CurrLevel>();
                    Assert.Equal((i / 10, i % 10), (level.currentTheme, level.currentLevel));
                    Assert.Equal(mode + (i / 10 + 1) + "-" + (i % 10 + 1), items[i].GetChild(0).GetChild(0).GetComponent<Image>().sprite.name);
                }
            }
            Assert.True(GameObject.Find("Canvas/PuzzleScroll") != null && GameObject.Find("Canvas/DrawScroll") == null);
            Assert.True(Find<Toggle>("Canvas/modes/Puzzle").isOn);

            Cfg.GameMode = GameMode.ColorBlock;
            Host.LoadScene("LevelSelect");
            Host.Frame();
            Assert.True(GameObject.Find("Canvas/PuzzleScroll") == null && GameObject.Find("Canvas/DrawScroll") != null);
            Assert.True(Find<Toggle>("Canvas/modes/Draw").isOn && !Find<Toggle>("Canvas/modes/Puzzle").isOn);
            Assert.Equal("drawTitle", Find<Image>("Canvas/title").sprite.name);
            Assert.Equal("DrawOn", Find<Image>("Canvas/modes/Draw").sprite.name);
        }

        [Fact]
        public void ModeToggles_SwitchListModeTitleAndSprites()
        {
            Play.Start("LevelSelect");
            Play.Run("click Canvas/modes/Draw");
            Assert.Equal(GameMode.ColorBlock, Cfg.GameMode);
            Assert.True(GameObject.Find("Canvas/DrawScroll") != null && GameObject.Find("Canvas/PuzzleScroll") == null);
            Assert.Equal(("drawTitle", "DrawOn", "PuzzleOff"), (Find<Image>("Canvas/title").sprite.name,
                Find<Image>("Canvas/modes/Draw").sprite.name, Find<Image>("Canvas/modes/Puzzle").sprite.name));
            Play.Run("click Canvas/modes/Puzzle");
            Assert.Equal(GameMode.Classic, Cfg.GameMode);
            Assert.True(GameObject.Find("Canvas/PuzzleScroll") != null && GameObject.Find("Canvas/DrawScroll") == null);
            Assert.Equal(("puzzleTitle", "DrawOff", "PuzzleOn"), (Find<Image>("Canvas/title").sprite.name,
                Find<Image>("Canvas/modes/Draw").sprite.name, Find<Image>("Canvas/modes/Puzzle").sprite.name));
        }

        [Fact]
        public void LevelItem_PicksLevel_PlaysStart_PausesMusic_OpensBoard_BackGoesHome()
        {
            Play.Start("LevelSelect");
            Play.Run("wait 0.2");
            Tap(Items("Canvas/PuzzleScroll/content")[13]);
            Assert.Equal((1, 3, "GamePage"), (Cfg.CurrentTheme, Cfg.CurrentLevel, Host.ActiveScene));
            Assert.Contains("PlayOneShot startPlay\nsound: Pause jigsawMusic", Play.Output.ToString());

            // Sound off: the music is muted, so it is not paused; CakeMode opens CakePage.
            Play.Start("LevelSelect");
            ChildPaintGame.SoundManager.isSoundOn = false;
            Host.LoadScene("LevelSelect");
            Play.Run("wait 0.2");
            Cfg.GameMode = GameMode.CakeMode;
            Tap(Items("Canvas/PuzzleScroll/content")[2]);
            Assert.Equal("CakePage", Host.ActiveScene);
            Assert.DoesNotContain("Pause jigsawMusic", Play.Output.ToString());

            Play.Start("LevelSelect");
            Play.Run("click Canvas/back", "wait 0.2");
            Assert.Equal("HomeScene", Host.ActiveScene);
            Assert.Contains("PageEnd(DrawAndPuzzle)", Umeng.Analytics.Calls);
        }

        [Fact]
        public void GoNextGoLast_WrapAtBothEnds_ShowLevelPicture()
        {
            Play.Start("LevelSelect1");
            Assert.Equal(10, Cfg.NLevelsInTheme);
            Cfg.CurrentTheme = 2;
            Cfg.CurrentLevel = 10;
            Host.LoadScene("LevelSelect");
            Host.Frame();
            Play.Run("click Canvas/next");
            Assert.Equal((1, "jigsaw2-1"), (Cfg.CurrentLevel, Find<Image>("Canvas/Image").sprite.name));
            Play.Run("click Canvas/next");
            Assert.Equal((2, "jigsaw2-2"), (Cfg.CurrentLevel, Find<Image>("Canvas/Image").sprite.name));
            Play.Run("click Canvas/last", "click Canvas/last");
            Assert.Equal((10, "jigsaw2-10"), (Cfg.CurrentLevel, Find<Image>("Canvas/Image").sprite.name));
        }

        [Fact]
        public void LevelSelect1_LaysOutOneAlbumPerLevel_BackOpensThemeSelect()
        {
            Play.Start("LevelSelect1");
            Transform[] albums = Items("Canvas/albums");
            Assert.Equal(10, albums.Length);
            for (int i = 0; i < 10; i++)
            {
                Assert.Equal(i == 0 ? -1995 + 260 : -1995 + 386 * i, albums[i].localPosition.x, 3);
                Assert.Equal("jigsaw1-" + (i + 1), albums[i].GetComponent<Image>().sprite.name);
            }
            Play.Run("click Canvas/back");
            Assert.Equal("ThemeSelect", Host.ActiveScene);
        }
    }
}
