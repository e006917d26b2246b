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
        // Mask1's parts at home: their bounds' corner relative to the 512-pixel board's centre.
        static readonly Vector3[] Homes = { new Vector3(-256, 0), new Vector3(0, -50), new Vector3(-256, -256), new Vector3(-50, -256) };
        static readonly Color32[] MaskColours = { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255),
            new Color32(255, 255, 0, 255), new Color32(255, 0, 255, 255), new Color32(0, 255, 255, 255), new Color32(128, 0, 128, 255),
            new Color32(128, 128, 128, 255), new Color32(0, 128, 0, 255), new Color32(128, 0, 0, 255), new Color32(128, 255, 0, 255),
            new Color32(255, 255, 128, 255), new Color32(255, 128, 0, 255), new Color32(128, 255, 128, 255), new Color32(128, 0, 255, 255),
            new Color32(128, 128, 0, 255) };

        static Transform[] Board()
        {
            Play.Run("wait 0.5");
            return Items("Canvas/jigsaw1-1Puzzle/Parts");
        }

        static Transform Top(Transform[] parts) => parts.Where(p => p.GetComponent<Collider2D>().enabled).OrderBy(p => p.GetComponent<SpriteRenderer>().sortingOrder).Last();

        /// <summary>Drags the part by a point near its corner to its home, dx screen pixels to the right.</summary>
        static void DragHome(Transform[] parts, Transform part, float dx = 0)
        {
            Vector2 from = Screen(part.position) + new Vector2(10, 10);
            Vector2 to = Screen(part.parent.TransformPoint(Homes[System.Array.IndexOf(parts, part)])) + new Vector2(10 + dx, 10);
            Play.Run($"drag {(int)from.x} {(int)from.y} {(int)to.x} {(int)to.y}", "wait 0.1");
        }

        static void AssertScattered(Transform[] parts)
        {
            for (int i = 0; i < parts.Length; i++)
                Assert.True(Vector3.Distance(parts[i].localPosition, Homes[i]) >= 80 && parts[i].GetComponent<Collider2D>().enabled);
        }

        [Fact]
        public void ClassicBoard_CutsMask1IntoFourParts_GreysTheBoard_HidesLoading()
        {
            Play.Start("GamePage");
            Assert.True(GameObject.Find("Canvas/loading") != null);
            Transform[] parts = Board();
            Assert.True(GameObject.Find("Canvas/loading") == null);
            Assert.Equal(new[] { "306x256", "256x306", "256x306", "306x256" }, parts.Select(p => p.GetComponent<SpriteRenderer>().sprite.rect).Select(r => r.width + "x" + r.height));
            foreach (Transform part in parts)
            {
                Assert.NotNull(part.GetComponent<Shadow>());
                Assert.NotNull(part.GetComponent<PolygonCollider2D>());
                // Each part keeps only its own mask colour's pixels (a quarter of the mask), the rest clear.
                Assert.Equal(65536, part.GetComponent<SpriteRenderer>().sprite.texture.GetPixels32().Count(c => c.a == 255));
            }
            AssertScattered(parts);
            // No white in Mask1: the whole (white) picture is faded to grey 0.9, with darker lines between parts.
            Color32[] board = Find<Image>("Canvas/jigsaw1-1Puzzle/Image").sprite.texture.GetPixels32();
            Assert.Equal(512 * 512, board.Count(c => c.r == 230 || c.r == 138));
            Assert.Contains(board, c => c.r == 138);
        }

        [Fact]
        public void PartCount_FollowsMaskName_WhiteMaskKeepsPicture()
        {
            Play.Start("GamePage");
            foreach (var (name, count) in new[] { ("Mask2", 6), ("Mask3", 9), ("Mask4", 16) })
            {
                // 16 stripes, 32 pixels wide, of the mask colours, under 32 white rows.
                var texture = new Texture2D(512, 512) { name = name };
                texture.SetPixels32(Enumerable.Range(0, 512 * 512).Select(k => k / 512 < 480 ? MaskColours[k % 512 / 32] : new Color32(255, 255, 255, 255)).ToArray());
                LevelManager.Instance.ClassicAlbums[0].Levels[0].Mask = Sprite.Create(texture, new Rect(0, 0, 512, 512), Vector2.zero);
                Transform[] parts = Board();
                Assert.Equal(count, parts.Length);
                Assert.All(parts, p => Assert.Equal(new Vector2(32, 480), p.GetComponent<SpriteRenderer>().sprite.rect.size));
                Texture2D board = Find<Image>("Canvas/jigsaw1-1Puzzle/Image").sprite.texture;
                Assert.Equal((255, 230), (board.GetPixels32()[500 * 512 + 40].r, board.GetPixels32()[100 * 512 + 40].r));
                Host.LoadScene("GamePage");
                Host.Frame();
            }
        }

        [Fact]
        public void Parts_DroppedAway_Stay_NearHome_Snap_WithEffect_AllHome_Win()
        {
            Play.Start("GamePage");
            Transform[] parts = Board();
            var page = Object.FindObjectOfType<GamePage>();
            Transform away = Top(parts);
            DragHome(parts, away, 200);
            Assert.Equal(Homes[System.Array.IndexOf(parts, away)].x + 100, away.localPosition.x, 0);
            Assert.True(away.GetComponent<Collider2D>().enabled && !page.particalEffect.activeSelf);

            Transform first = Top(parts);
            DragHome(parts, first, 30);
            Assert.Equal(Homes[System.Array.IndexOf(parts, first)], first.localPosition);
            Assert.False(first.GetComponent<Collider2D>().enabled);
            Assert.True(page.particalEffect.activeSelf);
            Assert.Equal(first.position + new Vector3(80, 90), page.particalEffect.transform.position);
            Assert.Contains("PlayOneShot click", Play.Output.ToString());
            Play.Run("wait 0.4");
            Assert.False(page.particalEffect.activeSelf);

            while (parts.Any(p => p.GetComponent<Collider2D>().enabled)) DragHome(parts, Top(parts));
            Assert.All(parts, p => Assert.Equal(Homes[System.Array.IndexOf(parts, p)], p.localPosition));
            Assert.DoesNotContain("PlayOneShot win", Play.Output.ToString());
            Play.Run("wait 1");
            Assert.Equal("Vectory", Host.ActiveScene);
            Assert.Contains("PlayOneShot win", Play.Output.ToString());
        }

        [Fact]
        public void Retry_ScattersAgain_Back_OpensLevelSelect_AdCountCycles()
        {
            Play.Start("GamePage");
            Transform[] parts = Board();
            Transform part = Top(parts);
            DragHome(parts, part);
            Assert.False(part.GetComponent<Collider2D>().enabled);
            Play.Run("click Canvas/Retry");
            AssertScattered(parts);

            Play.Run("click Canvas/back", "wait 0.6");
            Assert.Equal("LevelSelect", Host.ActiveScene);
            int[] counts = new int[4];
            for (int i = 0; i < 4; i++)
            {
                if (i > 0)
                {
                    Host.LoadScene("GamePage");
                    Host.Frame();
                }
                counts[i] = PlayerPrefs.GetInt("adCount");
            }
            Assert.Equal(new[] { 1, 2, 3, 1 }, counts);
        }
    }
}
