/*
 * These tests drive the FreeDraw and Glow scenes with harness input. In FreeDraw each stroke
 * becomes a LineRenderer under HistoryBack, the lines take sorting orders counting up from 10, and
 * HistoryOperations lists them for undo and clear. The mode buttons choose the line template and
 * which panels show. Glow repeats each stroke as rotated or mirrored copies from calculatePoints,
 * with the copy count cycled by UpdateMode and shown as "xN". Screen points map to world points
 * minus (540, 960), as the expected coordinates show, and Near compares point lists within 0.001.
 */
using System.Linq;
using ChildPaintGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The free-draw scene (FreeDrawController) and the glow scene (GlowController).</summary>
    public class DrawTests
    {
        static FreeDrawController Draw => Object.FindObjectOfType<FreeDrawController>();
        static LineRenderer[] Strokes => Draw.HistoryBack.GetComponentsInChildren<LineRenderer>();
        /// <summary>
        /// First is the first colour in ColorDict, the one a fresh stroke is drawn in.
        /// </summary>
        static Color First => Config.sharedConfig.ColorDict.Values.First();
        static bool Active(string path) => GameObject.Find(path) != null;

        [Fact]
        public void FreeDrawEntry_BuildsColourAndStickerButtons_ShowsColourPanel_HidesLoading()
        {
            Play.Start("FreeDraw");
            Assert.Equal(FreeDrawMode.Color, Config.sharedConfig.curFreeDrawMode);
            var colours = Draw.colorCircleScrollRect.list_item;
            Assert.Equal(Config.sharedConfig.ColorDict.Count, colours.Count);
            Assert.Same(Draw.ColorTemplate, colours[0].gameObject);
            Assert.Equal(Config.sharedConfig.ColorDict.Values, colours.Select(i => (Color)i.GetComponent<Image>().color));
            Assert.Equal(Draw.stickerSprites, Draw.stickCircleScrollRect.list_item.Select(i => i.transform.Find("sticker").GetComponent<Image>().sprite));
            Assert.True(Active("Canvas/colorPanel") && !Active("Canvas/stickerPanel") && !Active("Canvas/loading"));
            Assert.Equal(new[] { "InitBanner" }, AdsManager.Calls);
        }

        [Fact]
        public void Stroke_MakesOneLineInCurrentColour_TapAndOtherPointerLeaveNothing()
        {
            Play.Start("FreeDraw");
            // A plain tap and a drag made with touch id 1 both leave no line; only the drag
            // commands below draw.
            Play.Run("tap 700 700");
            Input.HostTouchDown(1, new Vector2(300, 900));
            Host.Frame();
            Input.HostTouchMove(1, new Vector2(600, 1200));
            Host.Frame();
            Input.HostTouchUp(1);
            // Two frames let the touch release be handled before the check.
            Host.RunFrames(2);
            Assert.Empty(Strokes);
            Play.Run("drag 300 900 600 1200", "drag 300 600 600 300");
            LineRenderer[] lines = Strokes;
            Assert.Equal(2, lines.Length);
            // 11 kept points, 4 interpolation steps between each two.
            Assert.Equal(41, lines[0].positionCount);
            // The screen points (300, 900) and (600, 1200) become (-240, -60) and (60, 240) once
            // (540, 960) is taken off.
            Near(new[] { lines[0].GetPosition(0), lines[0].GetPosition(40) }, -240, -60, 60, 240);
            // Each new stroke takes the next sorting order, starting at 10.
            Assert.Equal(new[] { 10, 11 }, lines.Select(l => l.sortingOrder));
            // First goes through Color32 so that it compares at the byte precision the line colour
            // holds.
            Assert.All(lines, l => Assert.True(l.startWidth == 20 && (Color)(Color32)First == l.startColor && l.endColor == l.startColor));
            // HistoryOperations holds the same line objects in the order they were drawn.
            Assert.Equal(lines.Select(l => l.gameObject), Draw.HistoryOperations);
        }

        [Fact]
        public void SlowDrag_KeepsOnlyPointsPastMinPointDistance()
        {
            Play.Start("FreeDraw");
            // Moves of 3 pixels; the drag starts past the 10-pixel threshold, at 312.
            Play.Run("drag 300 900 330 900");
            LineRenderer line = Strokes.Single();
            // Every fourth position is a kept point; adding 540 turns its x back into a screen x.
            float[] kept = Enumerable.Range(0, 5).Select(i => Mathf.Round(line.GetPosition(i * 4).x + 540)).ToArray();
            // Five kept points leave four gaps of four steps each, plus one: 17.
            Assert.Equal(17, line.positionCount);
            // After the start at 300, the kept points are 6 apart, so the 3-pixel steps in between
            // (315, 321, 327) are dropped.
            Assert.Equal(new float[] { 300, 312, 318, 324, 330 }, kept);
        }

        [Theory]
        [InlineData("WaterColor", true, true, false, false)]
        [InlineData("Eraser", false, false, false, true)]
        [InlineData("Magic", false, false, false, true)]
        public void ModeButton_SwitchesPanels_AndLineTakesColourOrKeepsTemplate(string mode, bool colours, bool pointer, bool stickers, bool magicBG)
        {
            Play.Start("FreeDraw");
            Play.Run("click Canvas/modes/" + mode, "drag 300 900 600 1200");
            Assert.Equal((colours, stickers, pointer, magicBG),
                (Active("Canvas/colorPanel"), Active("Canvas/stickerPanel"), Active("Canvas/pointer"), Active("Canvas/board/magicModeBG")));
            LineRenderer line = Strokes.Single();
            // The line name is the mode with its first letter lowered plus "Line(Clone)", so
            // "WaterColor" gives "waterColorLine(Clone)".
            Assert.Equal(mode.Substring(0, 1).ToLower() + mode.Substring(1) + "Line(Clone)", line.name);
            Color template = mode == "Eraser" ? Draw.eraserLine.startColor : Draw.magicLine.startColor;
            // Only a mode that shows the colour panel takes the picked colour; the others keep
            // their template's start colour.
            Assert.Equal(colours ? (Color)(Color32)First : template, line.startColor);
        }

        [Fact]
        public void StickerMode_DrawsNothing_StickerButtonPlacesSticker_ColourButtonSetsColour()
        {
            Play.Start("FreeDraw");
            // In Sticker mode the drag draws no line.
            Play.Run("tap 300 900", "click Canvas/modes/Sticker", "drag 300 900 600 1200", "wait 0.1"); // a tap before ends no stroke
            Assert.Empty(Strokes);
            Assert.True(!Active("Canvas/colorPanel") && Active("Canvas/stickerPanel") && Active("Canvas/pointer") && !Active("Canvas/board/magicModeBG"));
            Play.Run("click Canvas/stickerPanel/content/stickerBtn(Clone)");
            // Single needs exactly one Image besides the holder's own, which means exactly one
            // sticker was placed.
            Image sticker = Draw.stickersHolder.GetComponentsInChildren<Image>().Single(i => i.gameObject != Draw.stickersHolder);
            Assert.Same(Draw.stickerSprites[0], sticker.sprite);

            Play.Run("click Canvas/modes/Color");
            Assert.True(Active("Canvas/colorPanel") && !Active("Canvas/stickerPanel"));
            // The first colour button is the template itself rather than a clone, so this finds a
            // later button whose colour differs from First.
            GameObject button = GameObject.Find("Canvas/colorPanel/content/color(Clone)");
            Color picked = button.GetComponent<Image>().color;
            Assert.NotEqual(First, picked);
            Play.Run("click Canvas/colorPanel/content/color(Clone)", "drag 300 900 600 1200");
            Assert.Equal((Color)(Color32)picked, Strokes.Single().startColor);
        }

        [Fact]
        public void Undo_DeletePopOnlyWithStrokes_ClearAllEmptiesHistoryBack()
        {
            Play.Start("FreeDraw");
            Animator pop = Draw.popAnimator;
            Play.Run("click Canvas/clear");
            // With no strokes, clear plays no pop state.
            Assert.Null(pop.HostStateName);
            Play.Run("drag 300 900 600 1200", "drag 300 600 600 300", "click Canvas/undo");
            // Undo removes the newest stroke, and the one left keeps order 10.
            Assert.Single(Strokes);
            Assert.Equal(10, Strokes[0].sortingOrder);
            Play.Run("drag 300 600 600 300");
            // The next stroke gets order 11, following the number of strokes now present.
            Assert.Equal(11, Strokes[1].sortingOrder);
            // A child that is not a line is added so the check shows that clearing removes every
            // child of HistoryBack.
            new GameObject("other").transform.SetParent(Draw.HistoryBack.transform);
            Play.Run("click Canvas/clear");
            Assert.Equal("showDeletePop", pop.HostStateName);
            Play.Run("click Canvas/deletePop/yes");
            Assert.Equal(0, Draw.HistoryBack.transform.childCount);
            Assert.Empty(Draw.HistoryOperations);
            Assert.Equal("hideDeletePop", pop.HostStateName);
            Play.Run("drag 300 900 600 1200");
            // After a clear, sorting orders start again at 10.
            Assert.Equal(10, Strokes.Single().sortingOrder);
        }

        [Fact]
        public void Escape_ClosesOpenPopFirst_ThenGoesHome()
        {
            Play.Start("FreeDraw");
            Play.Run("drag 300 900 600 1200", "click Canvas/clear", "key Escape");
            // Escape closes the delete pop first and stays in the scene; the next Escape goes
            // home.
            Assert.Equal("hideDeletePop", Draw.popAnimator.HostStateName);
            Assert.Equal("FreeDraw", Host.ActiveScene);
            Play.Run("key Escape");
            Assert.Equal("HomeScene", Host.ActiveScene);
            Assert.Contains("PageEnd(FreeDraw)", Umeng.Analytics.Calls);
            // Leaving the scene resets isPenAndStickerLoaded.
            Assert.False(Config.sharedConfig.isPenAndStickerLoaded);
        }

        static GlowController Glow => Object.FindObjectOfType<GlowController>();
        /// <summary>
        /// Skip(1) leaves out the first renderer under Lines, which is kept as the template.
        /// </summary>
        static LineRenderer[] GlowLines => GameObject.Find("Lines").GetComponentsInChildren<LineRenderer>().Skip(1).ToArray();

        [Fact]
        public void GlowStroke_DrawsMirroredCopiesInOneRandomColour_ButtonPressDrawsNothing()
        {
            Play.Start("Glow");
            // Three clicks move the count from x1 to x4, so the drag makes four copies.
            Play.Run("click Canvas/mode", "click Canvas/mode", "click Canvas/mode", "drag 740 1160 840 1260");
            LineRenderer[] lines = GlowLines;
            // The drag starts at (200, 200) relative to the centre, and its copies are quarter
            // turns of it.
            Near(lines.Select(l => l.GetPosition(0)), 200, 200, -200, 200, -200, -200, 200, -200);
            Near(lines.Select(l => l.GetPosition(l.positionCount - 1)), 300, 300, -300, 300, -300, -300, 300, -300);
            // Each copy has its own material instance, all sharing one colour taken from
            // ColorDict.
            Assert.Equal(4, lines.Select(l => l.sharedMaterial).Distinct().Count());
            Color colour = lines[0].sharedMaterial.color;
            Assert.Contains(colour, Config.sharedConfig.ColorDict.Values);
            Assert.All(lines, l => Assert.Equal(colour, l.sharedMaterial.color));
            Assert.NotSame(Glow.GlowLineTemplate.sharedMaterial, lines[0].sharedMaterial);

            // A mouse stroke as well; then a press on the mode button clicks it and draws nothing.
            while (Glow.nPathPerStrokeText.text != "x1") Play.Run("click Canvas/mode");
            // The mouse path from (640, 960) to (700, 960) starts at (100, 0) after the centre
            // offset, and at x1 it adds a single line.
            Input.HostMouseDown(new Vector2(640, 960));
            Host.Frame();
            Input.HostMouseMove(new Vector2(700, 960));
            Host.Frame();
            Input.HostMouseUp();
            Host.RunFrames(2);
            Near(new[] { GlowLines[4].GetPosition(0) }, 100, 0);
            Assert.Equal(5, GlowLines.Length);
            // This tap lands on the mode button: it moves the count to x2 and adds no line.
            Play.Run("tap 1010 1820");
            Assert.Equal(5, GlowLines.Length);
            Assert.Equal("x2", Glow.nPathPerStrokeText.text);
        }

        [Fact]
        public void UpdateMode_CyclesCounts_ShowsXN()
        {
            Play.Start("Glow");
            // The sequence is lazy, so the clicks happen in order inside ToArray; after x16 the
            // cycle wraps back to x1.
            var texts = Enumerable.Range(0, 9).Select(_ => { Play.Run("click Canvas/mode"); return Glow.nPathPerStrokeText.text; });
            Assert.Equal(new[] { "x2", "x3", "x4", "x5", "x6", "x8", "x12", "x16", "x1" }, texts.ToArray());
        }

        [Fact]
        public void GlowClearAll_DestroysEveryLine_BackOpensMainMenu()
        {
            Play.Start("Glow");
            // One click gives x2, so two strokes make 4 lines.
            Play.Run("click Canvas/mode", "drag 740 1160 840 1260", "drag 600 500 700 400");
            Assert.Equal(4, GlowLines.Length);
            Play.Run("click Canvas/clear");
            Assert.Empty(GlowLines);
            // Clearing all lines keeps the template.
            Assert.NotNull(Glow.GlowLineTemplate);
            Play.Run("click Canvas/back");
            Assert.Equal("MainMenu", Host.ActiveScene);
        }

        static Vector3[] Copies(int count, Vector3 pos)
        {
            Play.Start("Glow");
            while (Glow.nPathPerStrokeText.text != "x" + count) Glow.UpdateMode();
            return Glow.calculatePoints(pos);
        }

        static void Near(System.Collections.Generic.IEnumerable<Vector3> points, params float[] xy)
        {
            // xy holds x,y pairs in point order; z is expected to be 0 and the number of points
            // must be half of xy's length.
            Assert.Equal(xy.Length / 2, points.Count());
            Assert.All(points.Select((p, i) => (p, i)), x => Assert.True(Vector3.Distance(x.p, new Vector3(xy[2 * x.i], xy[2 * x.i + 1])) < 1e-3f, x.i + ": " + x.p));
        }

        [Fact]
        public void CalculatePoints_ThreeCopies_AreTurnsBy120Degrees()
            => Near(Copies(3, new Vector3(2, 0)), 2, 0, -1, 1.7320508f, -1, -1.7320508f);

        [Fact]
        public void CalculatePoints_EightCopies_AreTheMirrorsOfASquare()
            => Near(Copies(8, new Vector3(2, 1)), 2, 1, 1, 2, -2, 1, -1, 2, -2, -1, -1, -2, 2, -1, 1, -2);
    }
}
