/*
 * Drives the paint scene through the Play command player and Host frame stepping, then checks the
 * results. Each scene test opens the zw01 picture from the main menu and may switch mode. It then
 * sends taps, drags or raw touches. The asserts read PaintController's stroke history, the shared
 * Config's current colour and mode, and the carousels' item angles and sprites. The helpers look
 * up the live controller on every access, so they stay valid after Open loads a fresh scene. The
 * last test checks Path's smoothing on its own, with no scene.
 */
using System.Linq;
using ChildPaintGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The paint scene's modes, strokes, colours, carousels and stickers.</summary>
    public class PaintStrokeTests
    {
        static PaintController Paint => Object.FindObjectOfType<PaintController>();
        /// <summary>
        /// Every stroke's LineRenderer sits under HistoryBack, and GetComponentsInChildren returns
        /// them in hierarchy order, so index 0 is the earliest stroke in these tests.
        /// </summary>
        static LineRenderer[] Strokes => Paint.HistoryBack.GetComponentsInChildren<LineRenderer>();
        /// <summary>
        /// GameObject.Find only returns active objects, so this reports whether a panel is shown,
        /// not whether it exists.
        /// </summary>
        static bool Active(string path) => GameObject.Find(path) != null;
        static Color Of(Item item) => item.GetComponent<Image>().color;
        static Color Current => Config.sharedConfig.currentColor;
        static void Same(Color a, Color b) => Assert.True(a == b, a + " vs " + b);
        /// <summary>
        /// Path points come from float interpolation, so positions are compared within 0.01 units
        /// rather than exactly.
        /// </summary>
        static void Near(Vector3 a, Vector3 b) => Assert.True(Vector3.Distance(a, b) < 0.01f, a + " vs " + b);
        static string Sprite(Item item) => item.GetComponent<Image>().sprite.name;

        // zw01 opened from the painting menu (128 px, 4 units a pixel round the screen's centre), then a mode.
        static void Open(string mode = null)
        {
            Play.Start("MainMenu");
            // These taps hit fixed screen positions on the menus, and the one-second waits let
            // each transition finish before the next tap.
            Play.Run("wait 1", "tap 270 1410", "wait 1", "tap 190 1450", "wait 1");
            // The four-second wait lets the mode carousel finish turning to the centre before
            // anything is asserted.
            if (mode != null) Play.Run("click Canvas/ModeScroll/" + mode, "wait 4");
        }

        [Theory]
        [InlineData("Fill", true, false, true, false)]
        [InlineData("FreeDraw", true, false, true, false)]
        [InlineData("Assisted", true, false, true, false)]
        [InlineData("Magic", false, false, false, true)]
        [InlineData("Sticker", false, true, true, false)]
        public void ModeButton_SetsPanelsPointerMagicBG_TurnsToCentreWithOnSprite(string mode, bool colours, bool stickers, bool pointer, bool magic)
        {
            // The scene first opens in another mode (Sticker when Magic is under test, Magic
            // otherwise), so the click below always changes the mode rather than reselecting it.
            Open(mode == "Magic" ? "Sticker" : "Magic");
            Play.Run("click Canvas/ModeScroll/" + mode, "wait 4");
            Assert.Equal(mode, Config.sharedConfig.Mode.ToString());
            // The expected visibility comes in the order colour panel, sticker panel, pointer,
            // magic background. For example, Magic shows only the magic background, and Sticker
            // shows the sticker panel and the pointer.
            Assert.Equal((colours, stickers, pointer, magic),
                (Active("Canvas/ColorSelectPanel"), Active("Canvas/StickSelectPanel"), Active("Canvas/pointer"), Active("Canvas/MagicModeBG")));
            foreach (Item item in Object.FindObjectOfType<ModeCircleScrollRect>().list_item)
                Assert.Equal(item.name + (item.name == mode ? "_on" : "_off"), Sprite(item));
        }

        [Fact]
        public void FreeDrawDrags_PathPositions_Colour_OrderAboveLast_ForUndo_CloseMovesSkipped()
        {
            Open("FreeDraw");
            // The second drag moves 3 pixels a frame: it starts at 412 (10 on) and keeps points more than 4 apart.
            Play.Run("click Canvas/ColorSelectPanel/ColorScroll/ColorTemplate(Clone)", "drag 400 900 650 950", "drag 400 800 430 800");
            Same(Config.sharedConfig.ColorDict.Values.ElementAt(1), Current);
            LineRenderer[] lines = Strokes;
            // Each new stroke is sorted one above the previous one, starting at 10.
            Assert.Equal(new[] { 10, 11 }, lines.Select(l => l.sortingOrder));
            Assert.All(lines, l => Assert.True(l.name == "FreeLine(Clone)" && l.startColor == Current && l.endColor == Current));
            // HistoryOperations lists the same stroke objects in the same order; this is the list
            // that undo works from.
            Assert.Equal(lines.Select(l => l.gameObject), Paint.HistoryOperations);
            var path = new Path();
            // This rebuilds the first stroke in centred coordinates: screen (400,900)→(650,950)
            // minus the centre (540,960) gives (-140,-60)→(110,-10). The stroke starts at the
            // first move, not the press, so i runs from 1 to 10.
            for (int i = 1; i <= 10; i++) path.AddPoint(Vector2.Lerp(new Vector2(-140, -60), new Vector2(110, -10), i / 10f));
            // Path adds four positions per segment, so 10 points make 9 × 4 + 1 = 37 positions.
            // Likewise, the second stroke's 4 kept points make 3 × 4 + 1 = 13.
            Assert.Equal(37, lines[0].positionCount);
            for (int i = 0; i < 37; i++) Near(path.GetPositions()[i], lines[0].GetPosition(i));
            Assert.Equal(13, lines[1].positionCount);
            // The kept points are positions 0, 4, 8 and 12. Moves land at 403, 406, 409, 412 and
            // so on; the stroke starts at 412, and only moves more than 4 from the last kept point
            // are kept, which gives 412, 418, 424, 430.
            Assert.Equal(new float[] { 412, 418, 424, 430 }, new[] { 0, 4, 8, 12 }.Select(i => Mathf.Round(lines[1].GetPosition(i).x + 540)));
        }

        [Fact]
        public void AssistedDrag_RefusedOnWhiteAndBlack_StartsInColouredRegionWithItsColour()
        {
            Open("Assisted");
            // Leftwards along picture row 38: white past the house, its black outline at x 104, then the yellow wall.
            Play.Run("drag 724 856 644 856");
            // The single drag crosses white and then the outline, yet yields exactly one stroke,
            // which begins once the drag reaches the wall.
            LineRenderer line = Strokes.Single();
            Assert.Equal("AssistedLine(Clone)", line.name);
            // Screen x 692 is 152 right of centre, which is picture pixel 64 + 152/4 = 102, just
            // past the outline at 104. 25 positions means 6 segments × 4 + 1.
            Assert.Equal((692f - 540, 25), (line.GetPosition(0).x, line.positionCount));
            // _Color holds the colour of the region where the stroke began, and _NewColor holds
            // the current paint colour.
            Same(new Color32(0xfe, 0xd8, 0x5d, 255), line.material.GetColor("_Color"));
            Same(Current, line.material.GetColor("_NewColor"));
            Assert.Single(Paint.HistoryOperations);
        }

        [Fact]
        public void MagicStroke_ReadsThePicture_SecondFingerEndsIt()
        {
            Open("Magic");
            // Each input is followed by one frame, so the controller sees a single touch change
            // per update.
            void Step(System.Action input) { input(); Host.Frame(); }
            Step(() => Input.HostTouchDown(0, new Vector2(400, 900)));
            Step(() => Input.HostTouchMove(0, new Vector2(450, 900)));
            Step(() => Input.HostTouchMove(0, new Vector2(500, 900)));
            LineRenderer line = Strokes.Single();
            // The stroke's material carries a texture 128 wide, the picture's width, while the
            // template material has none.
            Assert.True(line.name == "MagicLine(Clone)" && line.material.mainTexture.width == 128 && Paint.MagicLineTemplate.material.mainTexture == null);
            int count = line.positionCount;
            Step(() => Input.HostTouchDown(1, new Vector2(700, 1000)));
            // Putting down a second finger ends the stroke, and history holds just this one.
            Assert.Equal(new[] { line.gameObject }, Paint.HistoryOperations);
            Step(() => Input.HostTouchUp(1));
            Step(() => Input.HostTouchMove(0, new Vector2(600, 800)));
            Step(() => Input.HostTouchUp(0));
            // Once the second finger lifts, moving the first finger neither adds points to the
            // ended stroke nor starts a new one.
            Assert.Equal(count, Strokes.Single().positionCount);
            Play.Run("drag 400 700 600 700");
            Assert.Equal(new[] { 10, 11 }, Strokes.Select(l => l.sortingOrder));
            // A third finger: the first one's next move starts a new stroke there.
            Step(() => Input.HostTouchDown(0, new Vector2(400, 600)));
            Step(() => Input.HostTouchMove(0, new Vector2(450, 600)));
            Step(() => Input.HostTouchDown(1, new Vector2(700, 1000)));
            Step(() => Input.HostTouchDown(2, new Vector2(800, 1000)));
            Step(() => Input.HostTouchMove(0, new Vector2(550, 600)));
            // Trace: the earlier two strokes, then the one from (400,600) ended by the extra
            // fingers, then a new one begun where finger 0 next moved, at 550, for 4 in all.
            Assert.Equal((4, 550f), (Strokes.Length, Mathf.Round(Strokes.Last().GetPosition(0).x + 540)));
        }

        [Fact]
        public void ColourCarousel_ButtonPerColour_FirstCurrent_OnArc_TapTurnsToCentre_DragTurnsRing()
        {
            Open();
            var items = Paint.colorCircleScrollRect.list_item;
            // The template itself is item 0, and the clones follow it, one per ColorDict entry in
            // the dictionary's order.
            Assert.Same(Paint.ColorTemplate, items[0].gameObject);
            Assert.Equal(Config.sharedConfig.ColorDict.Values, items.Select(Of));
            Same(Of(items[0]), Current);
            // Centre at 360, three shown each side 30 degrees apart.
            Assert.Equal(new float[] { 360, 30, 60, 90, 270, 300, 330 }, items.Where(i => i.gameObject.activeSelf).Select(i => i.currAngle));
            // The centred item at 360 sits at (0,100), straight above the ring's centre.
            Near(new Vector2(0, 100), ((RectTransform)items[0].transform).anchoredPosition);
            EventSystem.HostClick(items[2].gameObject);
            Host.RunSeconds(4);
            // Clicking item 2, which sits at 60, turns the ring back by 60 degrees, which moves
            // item 1 from 30 to 330.
            Assert.Equal((360f, 330f), (items[2].currAngle, items[1].currAngle));
            Same(Of(items[2]), Current);
            // 30 degrees rightwards: the previous item comes to the centre.
            Play.Run("drag 540 250 840 250");
            Assert.Equal(360f, items[1].currAngle);
            Same(Of(items[1]), Current);
        }

        [Theory]
        [InlineData(140, 0)]
        [InlineData(160, 54)]
        public void ColourCarousel_CentreRule_WithinHalfAnInterval(float delta, int centred)
        {
            Open();
            CircleScrollRect ring = Paint.colorCircleScrollRect;
            // A move turns delta * deltaTime * 3 degrees: 14 keeps the first colour centred; 16 brings the last to 346.
            var data = new PointerEventData(null) { delta = new Vector2(delta, 0) };
            // OnDrag turns the ring, and OnEndDrag centres an item only if it is within 15 degrees
            // (half the 30-degree spacing). At 14 the first item stays centred; at 16 the last
            // one, at 346, is pulled in.
            ring.OnDrag(data);
            ring.OnEndDrag(data);
            Assert.Equal(360f, ring.list_item[centred].currAngle);
            Same(Of(ring.list_item[centred]), Current);
        }

        [Fact]
        public void ModeCarousel_DragTurnsRing_CentredSelectedWithOnSprite_SmallMovesIgnored()
        {
            Open();
            var ring = Object.FindObjectOfType<ModeCircleScrollRect>();
            var data = new PointerEventData(null) { delta = new Vector2(3, 0) };
            // Forty 3-pixel moves leave item 0 centred, because moves this short do not turn the
            // ring.
            for (int i = 0; i < 40; i++) ring.OnDrag(data);
            Assert.Equal(360f, ring.list_item[0].currAngle);
            // Each move turns speed * deltaTime degrees whatever its length; just past 15 the previous mode is centred.
            data.delta = new Vector2(10, 0);
            // The count is floor(16 / step) + 1 moves, just enough to pass 16 degrees. That
            // exceeds half the spacing, so on release the previous item, Sticker (item 4), is
            // centred.
            for (int i = (int)(16 / (ring.speed * Time.deltaTime)); i >= 0; i--) ring.OnDrag(data);
            ring.OnEndDrag(data);
            Assert.Equal(GameMode.Sticker, Config.sharedConfig.Mode);
            Assert.Equal(("Sticker_on", "Fill_off"), (Sprite(ring.list_item[4]), Sprite(ring.list_item[0])));
        }

        [Fact]
        public void StickerButtons_PlaceStickerOnTop_HolderFollowsZoomAndPan()
        {
            Open("Sticker");
            var items = Paint.stickCircleScrollRect.list_item;
            // Each item's child named sticker shows the sprite at the same index in
            // stickerSprites.
            Assert.Equal(Paint.stickerSprites, items.Select(i => i.transform.Find("sticker").GetComponent<Image>().sprite));
            EventSystem.HostClick(items[0].gameObject);
            EventSystem.HostClick(items[1].gameObject);
            Transform holder = Paint.stickersHolder.transform;
            // Each click adds one sticker under the holder, the newest last, so the later one
            // draws on top.
            Assert.Equal(new[] { "sun", "star" }, holder.Cast<Transform>().Select(t => t.GetComponent<Image>().sprite.name));
            // The pan starts clear of the stickers (they take touches) and counts from 10 pixels on (12, -12).
            Play.Run("click Canvas/zoomIn", "click Canvas/ModeScroll/Fill", "drag 700 1100 760 1040");
            // One zoom step doubles the view from the fitted 4, and the holder's scale shows the
            // same factor of 2.
            Assert.Equal(new Vector3(2, 2, 0), holder.localScale);
            // The 60-pixel drag minus the first 12-pixel step gives a pan of 48 each way.
            Near(new Vector3(48, -48, 0), Paint.ImageScaler.transform.localPosition);
            Assert.Equal(Paint.ImageScaler.transform.position, holder.position);
        }

        [Fact]
        public void Path_StraightEvenPointsStayEvenInside_CornerRoundedByCatmullRom()
        {
            var path = new Path();
            foreach (float x in new float[] { 0, 10, 20, 30 }) path.AddPoint(new Vector2(x, 0));
            // The points are 10 apart and Path adds 4 positions per segment. The middle segment's
            // positions 4 to 8 therefore lie evenly at 2.5 spacing, from 10 to 20.
            for (int i = 4; i <= 8; i++) Near(new Vector3(i * 2.5f, 0, 0), path.GetPositions()[i]);
            path = new Path();
            foreach (var p in new[] { new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 10) }) path.AddPoint(p);
            // The expected value is uniform Catmull-Rom at t = 0.5, with the first point doubled
            // as its own predecessor: y = 0.5 × (−10 × 0.25 + 10 × 0.125) = −0.625, and x = 5.
            Near(new Vector3(5, -0.625f, 0), path.GetPositions()[2]);
        }
    }
}
