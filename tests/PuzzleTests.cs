/*
 * Tests the jigsaw screens. These are LevelSelect's two level lists and mode toggles,
 * LevelSelect1's album row and preview stepping, and GamePage's board, which is cut from a colour
 * mask. Board waits for the board to build, then stores its part transforms in the static parts
 * array. Idx, Top, DragHome and AssertScattered all read that array, so Board must run after every
 * scene load and before those helpers. DragHome converts a part's position and its home from Homes
 * into screen pixels through the main camera, then drags between the two.
 */
using System.Linq;
using System.Reflection;
using JigsawPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The level picker, the album row and the jigsaw board.</summary>
    public class PuzzleTests
    {
        static Config Cfg => Config.sharedConfig;
        static T Find<T>(string path) => GameObject.Find(path).GetComponent<T>();
        static Transform[] Items(string content) => GameObject.Find(content).transform.Cast<Transform>().ToArray();
        static Vector2 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        static void Tap(int item)
        {
            // Looks up the list item's screen point through the event system, so the tap lands on
            // the item wherever the list has laid it out.
            Vector2 at = UnityEngine.EventSystems.EventSystem.HostScreenPointOf(Items("Canvas/PuzzleScroll/content")[item].gameObject);
            Play.Run($"tap {(int)at.x} {(int)at.y}");
        }

        /// <summary>
        /// Each look string lists, in Look's order: the mode, the title sprite, the Draw and Puzzle
        /// toggle sprites, whether Draw is on, and whether DrawScroll and PuzzleScroll are active.
        /// </summary>
        const string PuzzleLook = "Classic puzzleTitle DrawOff PuzzleOn False False True", DrawLook = "ColorBlock drawTitle DrawOn PuzzleOff True True False";
        static string Pic(string path) => Find<Image>("Canvas/" + path).sprite.name;
        static string Look() => string.Join(" ", Cfg.GameMode, Pic("title"), Pic("modes/Draw"), Pic("modes/Puzzle"), Find<Toggle>("Canvas/modes/Draw").isOn, GameObject.Find("Canvas/DrawScroll") != null, GameObject.Find("Canvas/PuzzleScroll") != null);

        [Fact]
        public void LevelSelect_ListsLevels_ShowsMode_TogglesSwitch()
        {
            Play.Start("LevelSelect");
            Play.Run("wait 0.2");
            var select = Object.FindObjectOfType<LevelSelect>();
            foreach (var (content, mode) in new[] { (select.content1, "jigsaw"), (select.content2, "colour") })
            {
                Assert.Equal(20, content.childCount);
                for (int i = 0; i < 20; i++)
                {
                    Transform item = content.GetChild(i);
                    // Item i has theme i / 10 and level i % 10, and its sprite is named after the
                    // mode with both numbers plus one. For example, item 13 is theme 1, level 3,
                    // sprite jigsaw2-4.
                    Assert.Equal((i / 10, i % 10, mode + (i / 10 + 1) + "-" + (i % 10 + 1)), (item.GetComponent<CurrLevel>().currentTheme,
                        item.GetComponent<CurrLevel>().currentLevel, item.GetChild(0).GetChild(0).GetComponent<Image>().sprite.name));
                }
            }
            Assert.Equal(PuzzleLook, Look());
            Play.Run("click Canvas/modes/Draw");
            Assert.Equal(DrawLook, Look());
            Play.Run("click Canvas/modes/Puzzle");
            Assert.Equal(PuzzleLook, Look());

            Cfg.GameMode = GameMode.ColorBlock;
            Host.LoadScene("LevelSelect");
            Host.Frame();
            // Reloading with ColorBlock already set shows the draw look, so the scene takes its
            // look from the stored mode when it loads.
            Assert.Equal(DrawLook, Look());
        }

        [Fact]
        public void LevelItem_PicksLevel_OpensBoard_BackGoesHome()
        {
            Play.Start("LevelSelect");
            Play.Run("wait 0.2");
            Tap(13);
            // Item 13 maps to theme 1, level 3 by the same rule, and opens the board.
            Assert.Equal((1, 3, "GamePage"), (Cfg.CurrentTheme, Cfg.CurrentLevel, Host.ActiveScene));
            Assert.Contains("PlayOneShot startPlay\nsound: Pause jigsawMusic", Play.Output.ToString());

            // Sound off: music muted, so not paused; CakeMode opens CakePage.
            Play.Start("LevelSelect");
            ChildPaintGame.SoundManager.isSoundOn = false;
            // The scene is reloaded after sound is switched off, so the music starts muted.
            Host.LoadScene("LevelSelect");
            Play.Run("wait 0.2");
            Cfg.GameMode = GameMode.CakeMode;
            Tap(2);
            Assert.Equal("CakePage", Host.ActiveScene);
            Assert.DoesNotContain("Pause jigsawMusic", Play.Output.ToString());
            Host.LoadScene("LevelSelect");
            Play.Run("click Canvas/back", "wait 0.2");
            // Back goes to the home scene and ends the analytics page.
            Assert.Equal("HomeScene", Host.ActiveScene);
            Assert.Contains("PageEnd(DrawAndPuzzle)", Umeng.Analytics.Calls);
        }

        [Fact]
        public void LevelSelect1_Albums_ThenGoNextGoLast_WrapAtBothEnds()
        {
            Play.Start("LevelSelect1");
            Transform[] albums = Items("Canvas/albums");
            Assert.Equal((10, 10), (albums.Length, Cfg.NLevelsInTheme));
            for (int i = 0; i < 10; i++)
                Assert.Equal((-1735 + 386 * i, "jigsaw1-" + (i + 1)), ((int)albums[i].localPosition.x, albums[i].GetComponent<Image>().sprite.name));
            Play.Run("click Canvas/back");
            Assert.Equal("ThemeSelect", Host.ActiveScene);

            // The picker's preview follows the level picked from the list, after the board.
            Play.Start("LevelSelect");
            Play.Run("wait 0.2");
            Assert.Equal("jigsaw1-1", Pic("Image"));
            Tap(19);
            Play.Run("wait 0.5", "click Canvas/back", "wait 0.7");
            // Item 19 is theme 1, level 9, so after the board the preview shows jigsaw2-10.
            Assert.Equal(("LevelSelect", "jigsaw2-10"), (Host.ActiveScene, Pic("Image")));
            foreach (var (cmd, level) in new[] { ("next", 1), ("next", 2), ("last", 1), ("last", 10) })
            {
                Play.Run("click Canvas/" + cmd);
                // CurrentLevel counts from 0. Next from level 10 wraps to 1, then goes to 2; last
                // goes back to 1, then wraps to 10.
                Assert.Equal((level - 1, "jigsaw2-" + level), (Cfg.CurrentLevel, Pic("Image")));
            }
        }

        // Mask1's parts at home: their bounds' corner from the board's centre.
        static readonly Vector3[] Homes = { new(-256, 0), new(0, -50), new(-256, -256), new(-50, -256) };
        static Transform[] parts;
        /// <summary>
        /// The half-second wait lets the board finish building before its parts are read.
        /// </summary>
        static void Board() { Play.Run("wait 0.5"); parts = Items("Canvas/jigsaw1-1Puzzle/Parts"); }

        static int Idx(Transform p) => System.Array.IndexOf(parts, p);
        /// <summary>
        /// Top is the highest-sorted part that is still enabled, meaning not yet placed. It draws
        /// above the rest, so a drag on it grabs it.
        /// </summary>
        static Transform Top() => parts.Where(p => p.GetComponent<Collider2D>().enabled).OrderBy(p => p.GetComponent<SpriteRenderer>().sortingOrder).Last();

        // Drags the part by a point near its corner to its home, dx screen pixels to the right.
        static void DragHome(Transform part, float dx = 0)
        {
            Vector2 a = Screen(part.position), b = Screen(part.parent.TransformPoint(Homes[Idx(part)]));
            // The 10-pixel offset presses inside the part near its bounds' corner and drops it the
            // same offset from its home.
            Play.Run($"drag {(int)a.x + 10} {(int)a.y + 10} {(int)(b.x + dx) + 10} {(int)b.y + 10}", "wait 0.1");
        }

        /// <summary>
        /// A part counts as scattered when it is at least 80 units from home and still draggable.
        /// </summary>
        static void AssertScattered() => Assert.All(parts, p => Assert.True(Vector3.Distance(p.localPosition, Homes[Idx(p)]) >= 80 && p.GetComponent<Collider2D>().enabled));

        [Fact]
        public void Board_CutsMask1_GreysBoard_HidesLoading()
        {
            Play.Start("GamePage");
            Assert.NotNull(GameObject.Find("Canvas/loading"));
            Board();
            Assert.Null(GameObject.Find("Canvas/loading"));
            // The four sprites are 306, 256, 256 and 306 pixels wide.
            Assert.Equal(new[] { 306, 256, 256, 306 }, parts.Select(p => (int)p.GetComponent<SpriteRenderer>().sprite.rect.width));
            // Each part keeps its own mask colour's pixels (a quarter), the rest clear.
            Assert.All(parts, p => Assert.True(p.GetComponent<Shadow>() != null && p.GetComponent<PolygonCollider2D>() != null
                && p.GetComponent<SpriteRenderer>().sprite.texture.GetPixels32().Count(c => c.a == 255) == 65536));
            AssertScattered();
            // No white in Mask1: the (white) picture is all grey 0.9, with lines between parts.
            Color32[] board = Find<Image>("Canvas/jigsaw1-1Puzzle/Image").sprite.texture.GetPixels32();
            // Every board pixel has a red value of 230 (0.9 grey) or 138, and at least one has
            // 138.
            Assert.Equal(512 * 512, board.Count(c => c.r == 230 || c.r == 138));
            Assert.Contains(board, c => c.r == 138);
        }

        [Fact]
        public void PartCount_PerMaskName_WhiteKeepsPicture()
        {
            Play.Start("GamePage");
            foreach (var (name, count) in new[] { ("Mask2", 6), ("Mask3", 9), ("Mask4", 16) })
            {
                // 16 stripes of the mask colours, 32 pixels wide, under 32 white rows.
                var colours = (Color[])typeof(GamePage).GetField("ValidColorList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectOfType<GamePage>());
                var texture = new Texture2D(512, 512) { name = name };
                // Rows 0 to 479 hold 16 stripes 32 pixels wide, in colour k % 512 / 32, and the
                // top 32 rows are white.
                texture.SetPixels32(Enumerable.Range(0, 512 * 512).Select(k => k / 512 < 480 ? (Color32)colours[k % 512 / 32] : new Color32(255, 255, 255, 255)).ToArray());
                // The first level's mask is swapped out before Board builds, so the board is cut
                // from the test texture.
                LevelManager.Instance.ClassicAlbums[0].Levels[0].Mask = Sprite.Create(texture, new Rect(0, 0, 512, 512), Vector2.zero);
                Board();
                // Only the mask's name changes, yet it yields 6, 9 or 16 parts of size 32 × 480.
                Assert.Equal(count, parts.Count(p => p.GetComponent<SpriteRenderer>().sprite.rect.size == new Vector2(32, 480)));
                Color32[] board = Find<Image>("Canvas/jigsaw1-1Puzzle/Image").sprite.texture.GetPixels32();
                // Pixel (40, 500) lies in the white band and keeps the picture's 255, while pixel
                // (40, 100) is greyed to 230.
                Assert.Equal((255, 230), (board[500 * 512 + 40].r, board[100 * 512 + 40].r));
                Host.LoadScene("GamePage");
                Host.Frame();
            }
        }

        [Fact]
        public void Drag_AwayStays_NearSnaps_AllHomeWins()
        {
            Play.Start("GamePage");
            Board();
            GameObject effect = Object.FindObjectOfType<GamePage>().particalEffect;
            Transform away = Top();
            DragHome(away, 200);
            // Dropped 200 screen pixels past its home, the part stays 100 local units right of it,
            // too far away to snap.
            Assert.Equal(Homes[Idx(away)].x + 100, away.localPosition.x, 0);
            Assert.True(away.GetComponent<Collider2D>().enabled && !effect.activeSelf);

            Transform first = Top();
            DragHome(first, 30);
            Assert.Equal(Homes[Idx(first)], first.localPosition);
            // A drop 30 pixels off snaps exactly home, disables the part's collider and shows the
            // effect.
            Assert.True(!first.GetComponent<Collider2D>().enabled && effect.activeSelf);
            // The effect is placed at the part's position offset by (80, 90).
            Assert.Equal(first.position + new Vector3(80, 90), effect.transform.position);
            Assert.Contains("PlayOneShot click", Play.Output.ToString());
            Play.Run("wait 0.4");
            Assert.False(effect.activeSelf);

            while (parts.Any(p => p.GetComponent<Collider2D>().enabled)) DragHome(Top());
            Assert.All(parts, p => Assert.Equal(Homes[Idx(p)], p.localPosition));
            Play.Run("wait 1");
            Assert.Equal("Vectory", Host.ActiveScene);
            Assert.Contains("PlayOneShot win", Play.Output.ToString());
        }

        [Fact]
        public void Retry_Scatters_Back_AdCountCycles()
        {
            Play.Start("GamePage");
            Board();
            DragHome(Top());
            Play.Run("click Canvas/Retry");
            // Retry scatters every part again, including the one already placed.
            AssertScattered();

            Play.Run("click Canvas/back", "wait 0.6");
            Assert.Equal("LevelSelect", Host.ActiveScene);
            foreach (int count in new[] { 1, 2, 3, 1 })
            {
                // adCount reads 1 after going back, then 2, 3 and 1 again after each new board
                // load.
                Assert.Equal(count, PlayerPrefs.GetInt("adCount"));
                Host.LoadScene("GamePage");
                Host.Frame();
            }
        }
    }
}
