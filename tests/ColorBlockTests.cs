/*
 * These tests drive the colouring board through the Play and Host harness. OpenBoard reaches
 * GamePage from the level picker, Tap turns a part's screen point into a tap command, and
 * AssertBoard checks both layers at once. The dark overlay parts under Canvas/BlackPuzzle and the
 * coloured parts under PuzzleModule.Instance are paired by child index, so Dark[i] and Coloured[i]
 * refer to the same piece. Clicks counts click sounds in the harness output, so its value grows
 * with each tap across a test.
 */
using System.Linq;
using System.Text.RegularExpressions;
using JigsawPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The colouring board (GamePage.LoadColorBlocks, PuzzleModule's colour-block play, Retry).</summary>
    public class ColorBlockTests
    {
        /// <summary>
        /// Dark and Coloured are queried again on each access, so they always reflect the scene as
        /// it is at that moment.
        /// </summary>
        static SpriteRenderer[] Dark => GameObject.Find("Canvas/BlackPuzzle").GetComponentsInChildren<SpriteRenderer>();
        static SpriteRenderer[] Coloured => PuzzleModule.Instance.GetComponentsInChildren<SpriteRenderer>();
        static bool Clickable(SpriteRenderer part) => part.GetComponent<BoxCollider2D>().enabled;
        /// <summary>
        /// The count is over all output so far, which makes it cumulative: after three coloured
        /// parts it reads 3.
        /// </summary>
        static int Clicks => Regex.Matches(Play.Output.ToString(), "PlayOneShot click").Count;

        static void Tap(Component part)
        {
            // The host screen point is cut to whole pixels because the tap command takes integers.
            Vector2 at = UnityEngine.EventSystems.EventSystem.HostScreenPointOf(part.gameObject);
            Play.Run($"tap {(int)at.x} {(int)at.y}");
        }

        // From the picker, as a player gets there: the Draw toggle, then a colouring level's item.
        static void OpenBoard(int item = 0)
        {
            Play.Start("LevelSelect");
            Play.Run("wait 0.2", "click Canvas/modes/Draw");
            // The item index selects a child of the draw scroll content; item 12 lands on theme 1,
            // level 2, as the first test checks.
            Tap(GameObject.Find("Canvas/DrawScroll/content").transform.GetChild(item));
            // The one-second wait gives the scene time to load before the active scene is checked.
            Play.Run("wait 1");
            Assert.Equal("GamePage", Host.ActiveScene);
        }

        // Dark parts 0..shown-1 visible and clickable, the rest hidden and not; coloured part i shown iff coloured[i].
        static void AssertBoard(int shown, params bool[] coloured)
        {
            SpriteRenderer[] dark = Dark;
            for (int i = 0; i < dark.Length; i++)
            {
                // A part should be on only while it is among the first `shown` and not yet
                // coloured. For example, shown 3 with coloured {true, false, false, false} gives
                // part 0 hidden, parts 1 and 2 on, and part 3 hidden.
                bool on = i < shown && !coloured[i];
                Assert.True(dark[i].enabled == on && Clickable(dark[i]) == on, "dark part " + i);
                // coloured needs at least as many entries as there are dark parts, or the indexing
                // throws.
                Assert.Equal(coloured[i], Coloured[i].enabled);
            }
        }

        [Fact]
        public void ColourLevel_BuildsColouredCopyAndDarkOverlay()
        {
            OpenBoard(12);
            Assert.Equal(1, Config.sharedConfig.CurrentTheme);
            Assert.Equal(2, Config.sharedConfig.CurrentLevel);
            // The coloured copy carries the live PuzzleModule, while the overlay has its module
            // disabled and its Image hidden, so only its sprite parts show.
            GameObject copy = GameObject.Find("Canvas/colour2-3Puzzle"), overlay = GameObject.Find("Canvas/BlackPuzzle");
            Assert.Same(copy.GetComponent<PuzzleModule>(), PuzzleModule.Instance);
            Assert.True(copy.GetComponentInChildren<Image>().enabled);
            Assert.False(overlay.GetComponent<PuzzleModule>().enabled);
            Assert.False(overlay.GetComponentInChildren<Image>().enabled);
            foreach (GameObject board in new[] { copy, overlay })
            {
                // Both boards share position and scale, which puts each dark part exactly over its
                // coloured twin.
                Assert.Equal(new Vector3(0, 100, 0), board.transform.localPosition);
                Assert.Equal(new Vector3(1.2f, 1.2f, 1), board.transform.localScale);
            }
            SpriteRenderer[] dark = Dark;
            Assert.Equal(4, dark.Length);
            Assert.Equal(new[] { "character1", "character2", "character3", "character4" }, dark.Select(p => p.name));
            // Overlay parts are black at 0.7 alpha, and their sorting orders 20 to 23 draw them
            // above the coloured layer.
            Assert.All(dark, p => Assert.Equal(new Color(0, 0, 0, 0.7f), p.color));
            Assert.Equal(new[] { 20, 21, 22, 23 }, dark.Select(p => p.sortingOrder));
            // Init hid the coloured parts and took their taps; the first two dark parts are shown and clickable.
            Assert.All(Coloured, p => Assert.False(Clickable(p)));
            AssertBoard(2, false, false, false, false);
            Assert.Null(GameObject.Find("Canvas/loading"));
        }

        [Fact]
        public void TappingEachShownPart_ColoursIt_ShowsNext_ThenWins()
        {
            OpenBoard();
            // Part 1 is tapped before part 0 to show that any shown part may be coloured, in any
            // order.
            int[] order = { 1, 0, 2, 3 };
            bool[] coloured = new bool[4];
            for (int n = 0; n < 4; n++)
            {
                int i = order[n];
                Tap(Dark[i]);
                coloured[i] = true;
                // After n+1 taps, n+3 parts should be revealed, one more per coloured part on top
                // of the first two. At n=3 that is 6, which exceeds the 4 parts, so all of them
                // count as shown.
                AssertBoard(n + 3, coloured);
                GameObject effect = GameObject.Find("Canvas/particalEffect");
                // The particle effect is placed at the coloured part's position plus (80, 90, 0).
                Assert.Equal(Coloured[i].transform.position + new Vector3(80, 90, 0), effect.transform.position);
                Assert.Equal(n + 1, Clicks);
                // The scene is still GamePage right after the last tap; the win only comes after
                // the wait below.
                Assert.Equal("GamePage", Host.ActiveScene);
                // The effect is gone within 0.4 seconds.
                Play.Run("wait 0.4");
                Assert.Null(GameObject.Find("Canvas/particalEffect"));
            }
            Play.Run("wait 1");
            Assert.Equal("Vectory", Host.ActiveScene);
            Assert.Contains("PlayOneShot win", Play.Output.ToString());
        }

        [Fact]
        public void TapOnHiddenOrDonePartOrElsewhere_DoesNothing()
        {
            OpenBoard();
            // Dark[2] starts hidden and unclickable, so this tap changes nothing.
            Tap(Dark[2]);
            // These two taps hit spots with no shown part.
            Play.Run("tap 540 1500", "tap 100 600");
            AssertBoard(2, false, false, false, false);
            Assert.Equal(0, Clicks);
            Assert.Null(GameObject.Find("Canvas/particalEffect"));
            Tap(Dark[0]);
            // A second tap on a part that is already coloured adds no click and reveals nothing
            // more.
            Tap(Dark[0]);
            AssertBoard(3, true, false, false, false);
            Assert.Equal(1, Clicks);
        }

        [Fact]
        public void Retry_StartsColouringOver()
        {
            OpenBoard();
            Tap(Dark[0]);
            Tap(Dark[1]);
            // Retry brings back the starting board: two parts shown and none coloured.
            Play.Run("click Canvas/Retry");
            AssertBoard(2, false, false, false, false);
            // Three parts coloured after the retry are not enough to win, so the retry also
            // cleared the earlier progress.
            foreach (int i in new[] { 0, 1, 2 }) Tap(Dark[i]);
            Play.Run("wait 1");
            Assert.Equal("GamePage", Host.ActiveScene);
            Tap(Dark[3]);
            Play.Run("wait 1");
            Assert.Equal("Vectory", Host.ActiveScene);
        }
    }
}
