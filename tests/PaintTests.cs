/*
 * Runs the paint scene end to end. This covers loading the zw01 picture and its outline data,
 * filling tapped regions, zooming and panning, undo and clear, brush and width controls, and
 * saving back to the menu. Open either sets Config flags and loads PaintGamePage directly, or goes
 * through the main menu. The tests then read PaintController and the shared Config, using
 * reflection for two private members. Tap turns a picture pixel into the centre of its 4-unit
 * square in the fitted view, so fill checks index picture arrays as i + j × 128.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ChildPaintGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Path = System.IO.Path;

namespace Tests
{
    /// <summary>The paint scene loading, filling, zooming, undoing, saving and going back.</summary>
    public class PaintTests
    {
        static Config C => Config.sharedConfig;
        static PaintController Paint => Object.FindObjectOfType<PaintController>();
        static Transform Scaler => Paint.ImageScaler.transform;
        static List<GameObject> Ops => Paint.HistoryOperations;
        static Color32 Colour(int k) => C.ColorDict.Values.ElementAt(k);
        /// <summary>
        /// Compares Color32 values channel by channel with exact equality, as the fill colours are
        /// written as whole bytes.
        /// </summary>
        static bool Same(Color32 a, Color32 b) => a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
        /// <summary>
        /// Returns the pixels of the k-th history entry's sprite texture; fill layers are Image
        /// objects.
        /// </summary>
        static Color32[] Layer(int k) => Ops[k].GetComponent<Image>().sprite.texture.GetPixels32();
        static string Pop => Paint.popAnimator.HostStateName;
        static int Order(int k) => Ops[k].GetComponent<Canvas>().sortingOrder;

        static Color32[] Picture()
        {
            var t = new Texture2D(2, 2);
            // LoadImage resizes the 2×2 placeholder to the PNG's own size, so the result has 128 ×
            // 128 pixels indexed row by row.
            t.LoadImage(File.ReadAllBytes(Host.StreamingAssetsFolder + "/zwfolder/zw01_color.png"));
            return t.GetPixels32();
        }

        // zw01 opened as the painting menu opens a new picture, or through the menu (line art cached too).
        static void Open(bool fromMenu = false)
        {
            if (fromMenu)
            {
                Play.Start("MainMenu");
                Play.Run("wait 0.5", "click albumItem(Clone)", "wait 0.5", "click textureItem(Clone)", "wait 0.5");
                return;
            }
            Play.Start("none");
            // Setting these two fields before the load lets the scene start as a fresh picture
            // without the menu.
            C.isNewTexture = true;
            C.historyIndex = 1;
            Host.LoadScene("PaintGamePage");
            Play.Run("wait 0.5");
        }

        // Picture pixel (i, j) at the fitted view (4 units a pixel).
        static string Tap(int i, int j) => "tap " + (540 + (i - 64) * 4 + 2) + " " + (960 + (j - 64) * 4 + 2);

        /// <summary>
        /// Clicks one canvas button and then reads a value, so a run of clicks can be collected
        /// into an array of results.
        /// </summary>
        static T Click<T>(string button, System.Func<T> result)
        {
            Play.Run("click Canvas/" + button);
            return result();
        }

        static void Stroke()
        {
            // Draws one free-draw stroke, then returns to Fill so later taps fill regions again.
            Paint.OnSelectMode("FreeDraw");
            Play.Run("drag 400 800 700 1100");
            Paint.OnSelectMode("Fill");
        }

        [Fact]
        public void Load_CachesFiles_FitsView_LineArt_OutlineMesh()
        {
            Open();
            // The picture is 128 × 128, the loading panel is hidden, and a scale of 4 fits the
            // picture to the view.
            Assert.Equal((128, 128, false, 4f), (C.Width, C.Height, Paint.Loading.activeSelf, Scaler.localScale.x));
            Assert.Equal(new[] { "zwfolder_zw01_color", "zwfolder_zw01_svg" }, C.cacheToLocal);
            // A line-art pixel is black exactly where the colour picture is opaque black, or has
            // alpha under 100 with zero RGB.
            Assert.Equal(Picture().Select(c => Same(c, Color.black) || c.a < 100 && c.r + c.g + c.b == 0),
                Paint.FillingTemplate.sprite.texture.GetPixels32().Select(c => Same(c, Color.black)));
            // Mesh: the SVG's 7 black outlines (27 segments, a quad each); the 7 regions get distinct colours.
            Assert.Equal(Enumerable.Repeat(Color.black, 27 * 4), Paint.meshFilter.mesh.colors);
            // The mesh is moved by half the picture size, so its origin lines up with the
            // picture's corner.
            Assert.Equal(new Vector3(-64, 64, 0), Paint.meshFilter.transform.localPosition);
            // GeoDict is private, so it is read by reflection; it holds one entry per region,
            // keyed by colour.
            var regions = (System.Collections.IDictionary)typeof(PaintController).GetField("GeoDict", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Paint);
            Assert.True(regions.Count == 7 && regions.Contains(new Color32(3, 164, 211, 255)));

            C.ImageUrl = C.svgUrl = "file:///nowhere/missing";
            Host.LoadScene("PaintGamePage");
            Play.Run("wait 0.5");
            // With both URLs pointing at a missing file, a reload still hides the loading panel
            // and builds the same 108-vertex mesh.
            Assert.Equal((false, 27 * 4), (Paint.Loading.activeSelf, Paint.meshFilter.mesh.vertices.Length));
        }

        [Fact]
        public void Fill_TappedColour_TapOutside_LayerRules()
        {
            Open();
            // Screen y 1400 lies beyond 960 + 256, and screen x 150 lies before 540 − 256, so both
            // taps fall outside the 512-pixel picture.
            Play.Run("tap 540 1400", "tap 150 960", Tap(104, 38)); // outside, then on the black outline
            Assert.Empty(Ops);
            Color32[] picture = Picture();
            Play.Run(Tap(64, 82));
            Color32 roof = picture[64 + 82 * 128];
            // The first fill makes layer 0, coloured in colour 0 on exactly the pixels that share
            // the roof's colour.
            Assert.Equal(picture.Select(c => Same(c, roof)), Layer(0).Select(c => Same(c, Colour(0))));
            Paint.OnColorSelected(Paint.colorCircleScrollRect.list_item[1].gameObject);
            Play.Run(Tap(30, 32));
            Assert.Single(Ops);
            // A second fill in colour 1 goes into the same layer, colouring as many pixels as the
            // tapped region holds.
            Assert.Equal(picture.Count(c => Same(c, picture[30 + 32 * 128])), Layer(0).Count(c => Same(c, Colour(1))));

            C.maxFillPerImage = 2;
            Play.Run(Tap(64, 10));
            // With two fills allowed per layer, the third fill starts layer 1, sorted one above
            // layer 0 (10, then 11).
            Assert.Equal((2, 10, 11), (Ops.Count, Order(0), Order(1)));
            Stroke();
            Play.Run(Tap(10, 117));
            // The stroke takes order 12. A fill after a stroke then starts a new layer at 13, even
            // though layer 1 holds only one fill.
            Assert.Equal((4, 13), (Ops.Count, Order(3)));
        }

        [Fact]
        public void Zoom_Clamps_PanSnapsBack_StrokesRescale_Pinch()
        {
            Open();
            Stroke();
            LineRenderer line = Ops[0].GetComponent<LineRenderer>();
            // Zoom steps go 4, 8, 16, 32 and 48, and a fifth click stays clamped at 48.
            Assert.Equal(new[] { 8f, 16f, 32f, 48f, 48f }, Enumerable.Range(0, 5).Select(_ => Click("zoomIn", () => Scaler.localScale.x)).ToArray());
            // Stroke width follows the zoom: 15 at scale 4 becomes 15 × 12 = 180 at scale 48.
            Assert.Equal(15f * 12, line.startWidth, 3);
            Play.Run("drag 540 960 5000 -3000");
            // The pan is clamped to (128 × 48 − 512) / 2 = 2816, half the zoomed picture less half
            // the fitted one.
            Assert.Equal(new Vector3(2816, -2816, 0), Scaler.localPosition);
            Play.Run("click Canvas/zoomOut");
            // At 24 the limit becomes (128 × 24 − 512) / 2 = 1280, so the pan is clamped again
            // rather than just halved.
            Assert.Equal((24f, new Vector3(1280, -1280, 0)), (Scaler.localScale.x, Scaler.localPosition));
            for (int k = 0; k < 4; k++) Play.Run("click Canvas/zoomOut");
            Assert.Equal((4f, Vector3.zero), (Scaler.localScale.x, Scaler.localPosition));
            // Zooming fully out returns to the fitted 4, centred, with the stroke width back at
            // 15.
            Assert.Equal(15f, line.startWidth, 3);

            foreach (var (pinch, scale) in new[] { ("200 400", 8f), ("400 200", 4f), ("200 4000", 48f) })
            {
                Play.Run("pinch 540 960 " + pinch);
                // Spreading from 200 to 400 apart doubles the scale from 4 to 8, closing back
                // halves it, and a huge spread clamps at 48.
                Assert.Equal(scale, Scaler.localScale.x, 3);
            }
        }

        [Fact]
        public void UndoClear_SliderWidths_BrushCycle_MaskToggle()
        {
            Open();
            // With one fill per layer, the two taps make two layers and the stroke adds a third
            // entry.
            C.maxFillPerImage = 1;
            Play.Run(Tap(64, 82), Tap(30, 32));
            Stroke();
            GameObject first = Ops[0];
            Play.Run("click Canvas/undo", "click Canvas/undo");
            // Two undos remove the stroke and the second layer, leaving the first layer both in
            // the list and under HistoryBack.
            Assert.Equal((first, 1, 1), (Ops[0], Ops.Count, Paint.HistoryBack.transform.childCount));
            Play.Run(Tap(30, 32), "click Canvas/clear");
            Assert.Equal((0, 0), (Ops.Count, Paint.HistoryBack.transform.childCount));

            Paint.lineWidthSlider.value = 1;
            // Setting the slider to 1 sets the label to 31 and sets width 31 on all three line
            // templates.
            Assert.Equal(("31", 31f, 31f, 31f), (Paint.lineWidthText.text, Paint.FreeLineTemplate.startWidth, Paint.MagicLineTemplate.endWidth, Paint.AssistedLineTemplate.startWidth));

            // Each brush click moves to the next brush, changing both the label and the free-line
            // texture; four clicks visit four brushes.
            Assert.Equal(new[] { "蜡笔 crayon", "水彩笔 waterColor", "刷子 paint", "画笔 solid" }, Enumerable.Range(0, 4).Select(_ =>
                Click("brush", () => Paint.burshText.text + " " + Paint.FreeLineTemplate.material.mainTexture.name)).ToArray());
            // The mask button toggles maskObj, showing it on the first click and hiding it on the
            // second.
            Assert.Equal(new[] { true, false }, new[] { Click("mask", () => Paint.maskObj.activeSelf), Click("mask", () => Paint.maskObj.activeSelf) });
        }

        [Fact]
        public void DoneSaveBack_Escape_MyWork_ReopenAsFirstLayer()
        {
            Open(true);
            Play.Run("key Escape");
            Assert.Equal("showMessagePop", Pop);
            Play.Run("key Escape", "click Canvas/done", "wait 0.2");
            // With nothing painted, the message pop ends hidden after the second Escape and Done.
            Assert.Equal("hideMessagePop", Pop);
            Play.Run(Tap(64, 82), "click Canvas/zoomIn", "drag 540 960 700 1100", "click Canvas/done", "wait 0.2");
            Assert.Equal("showSavePicturePop", Pop);
            // Once painting has been done, Done opens the save pop and resets the view to the
            // fitted scale 4, centred.
            Assert.Equal((4f, Vector3.zero), (Scaler.localScale.x, Scaler.localPosition));
            RawImage[] shot = Paint.popAnimator.GetComponentsInChildren<RawImage>();
            // The pop shows a 512 × 512 snapshot beside the cached line-art texture.
            Assert.Equal((512, 512, "zwfolder_zw01_line"), (shot[0].texture.width, shot[0].texture.height, shot[1].texture.name));
            Play.Run("key Escape");
            Assert.Equal("hideSavePicturePop", Pop);

            Play.Run("click Canvas/done", "wait 0.2", "click SavePicturePop/bg/save", "wait 0.5");
            // Saving returns to the main menu and writes history image 1 into the fresh data
            // folder.
            Assert.True(Host.ActiveScene == "MainMenu" && File.Exists(Path.Combine(Play.Data, "zwfolder_zw01_history_1.png")));
            Assert.Equal(new[] { "zwfolder_zw01_1" }, C.HistoryImages);
            Assert.True(C.GetHistoryIndex("zwfolder_zw01") == 1 && C.isSaveNewTexture && !C.isPenAndStickerLoaded);
            List<string> calls = Umeng.Analytics.Calls;
            int k = calls.FindIndex(c => c.StartsWith("Event(paintingTime, "));
            // Substring(20) skips the 20 characters "Event(paintingTime, ", and the duration left
            // must be a whole multiple of 20 seconds.
            Assert.Equal(0, (int)System.TimeSpan.Parse(calls[k].Substring(20).TrimEnd(')')).TotalSeconds % 20);
            // The event right after it reports going back to the menu, with the mode that was
            // current.
            Assert.Equal("Event(backToMenu, Fill)", calls[k + 1]);
            var menu = Object.FindObjectOfType<MianController>();
            Assert.Equal("myWorkAnim", menu.myWorkAnim.HostStateName);
            Play.Run("click Canvas/mianPanel/myWorkBtn", "wait 0.5");
            // The first item in My Work shows the saved 512-wide picture.
            Assert.Equal(512, menu.historyItemParent.GetChild(0).GetComponentInChildren<RawImage>().texture.width);

            Play.Run("click historyItems/historyItem(Clone)", "wait 0.2", "click HistoryPop/bg/continue", "wait 0.5");
            // Continuing a history item reopens it as a non-new picture, with the saved image as
            // its only layer.
            Assert.Equal((false, "HistoryImage", false), (C.isNewTexture, Ops.Single().name, Paint.Loading.activeSelf));
        }

        [Fact]
        public void RoundUpToTwenty_RoundsSecondsUpToTwenty()
        {
            // GetUninitializedObject creates the controller without running a constructor or any
            // scene setup; that is enough, as only the private method is called.
            object paint = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(PaintController));
            MethodInfo round = typeof(PaintController).GetMethod("RoundUpToTwenty", BindingFlags.NonPublic | BindingFlags.Instance);
            // Assert.Equal compares the boxed results with Equals, so each result must be an int.
            // The expected mapping is 0.4→0, 1→20, 40→40, 40.5→40 and 41.3→60.
            Assert.Equal(new object[] { 0, 20, 40, 40, 60 }, new[] { 0.4, 1, 40, 40.5, 41.3 }.Select(s => round.Invoke(paint, new object[] { s })));
        }
    }
}
