/*
 * Builds PaintGamePage in code and wires a PaintController to it. Register first hands the five
 * mode names to Game.RegisterButtonImages, then registers the builder. Build lays out, in sibling
 * order, a clear full-screen input area carrying the controller, the ImageScaler with the picture
 * layers, the sticker holder and overlays, the colour and sticker carousels, the mode carousel,
 * tool buttons and width slider, then the pops and the loading image; since later siblings draw
 * above earlier ones, the input area sits under everything. The pops share one animator and a
 * PopClips, which shows only the pop whose name matches the state played.
 */
using System.Collections.Generic;
using ChildPaintGame;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// PaintGamePage: the picture (ImageScaler) in the middle, the mode carousel on top, the colour and sticker
    /// carousels below, the tool buttons on both sides and the pops (their animator keeps the state played).
    /// </summary>
    public static class PaintScene
    {
        /// <summary>
        /// Each name is both a mode button's name and its OnSelectMode argument, and the order sets
        /// the order of the carousel's item list.
        /// </summary>
        static readonly string[] Modes = { "Fill", "FreeDraw", "Magic", "Assisted", "Sticker" };

        public static void Register()
        {
            Game.RegisterButtonImages(Modes);
            Host.RegisterScene("PaintGamePage", Build);
        }

        /// <summary>
        /// Turns off pointer hits so the image does not block the input area beneath; returns the
        /// same image so calls can chain.
        /// </summary>
        static Image Quiet(Image image)
        {
            image.raycastTarget = false;
            return image;
        }

        static CircleScrollRect Carousel(string name, Transform panel)
        {
            // A 1080x300 Image makes the whole carousel strip a hit target for drags.
            var scroll = Kit.Image(name, panel, 0, 0, 1080, 300).gameObject.AddComponent<CircleScrollRect>();
            // Items sit directly under the scroll object, not under a separate content child.
            scroll.content = scroll.transform;
            scroll.list_item = new List<Item>();
            return scroll;
        }

        static void Build()
        {
            Canvas canvas = Kit.Screen(out Camera camera);
            Transform ui = canvas.transform;
            // The picture area: a full-screen target below everything else takes the taps, drags and pinches.
            Image area = Kit.Image("PaintController", ui, 0, 0, Screen.width, Screen.height);
            // Clear colour hides it, but its raycast target stays on, so it still receives the
            // pointer.
            area.color = Color.clear;
            var paint = area.gameObject.AddComponent<PaintController>();
            paint.Canvas = canvas.gameObject;

            // Default 100x100 rect at the centre; the picture layers below are its children.
            RectTransform scaler = Kit.Rect("ImageScaler", ui);
            paint.ImageScaler = scaler.gameObject;
            paint.ImageBack = Quiet(Kit.Image("ImageBack", scaler, 0, 0, 128, 128));
            paint.HistoryBack = Kit.Rect("HistoryBack", scaler, 0, 0, 0, 0).gameObject;
            GameObject svg = Kit.Go("SVG", scaler);
            paint.meshFilter = svg.AddComponent<MeshFilter>();
            // The SVG's outlines draw above every layer and stroke.
            svg.AddComponent<MeshRenderer>().sortingOrder = 1000;
            // The line-art layer at the first layer order; each fill layer and a reopened save is a copy of it under HistoryBack.
            paint.FillingTemplate = Quiet(Kit.Image("FillingTemplate", scaler));
            // A nested Canvas with overrideSorting sorts the template by its own order 10, below
            // the SVG's 1000.
            Canvas layer = paint.FillingTemplate.gameObject.AddComponent<Canvas>();
            layer.overrideSorting = true;
            layer.sortingOrder = 10;
            paint.FreeLineTemplate = Kit.Line("FreeLine", scaler);
            paint.MagicLineTemplate = Kit.Line("MagicLine", scaler);
            paint.AssistedLineTemplate = Kit.Line("AssistedLine", scaler);
            // A fresh Sprites/Default material, separate from the ones each line template got.
            paint.defaultMaterial = new Material(Shader.Find("Sprites/Default"));

            RectTransform holder = Kit.Rect("StickersHolder", ui);
            // The holder has a 2D collider, yet being a RectTransform it is not listed as
            // clickable by show, only given its screen point.
            holder.gameObject.AddComponent<BoxCollider2D>();
            holder.gameObject.AddComponent<StickersController>();
            paint.stickersHolder = holder.gameObject;
            paint.maskObj = Quiet(Kit.Image("Mask", ui, 0, 0, 512, 512)).gameObject;
            // The 512x512 mask starts hidden; UIRect below has the same size.
            paint.maskObj.SetActive(false);
            paint.UIRect = Kit.Rect("UIRect", ui, 0, 0, 512, 512);
            paint.magicModeBG = Quiet(Kit.Image("MagicModeBG", ui, 0, -610, 1080, 300)).gameObject;
            // The magic overlay sits over the bottom panels (y -610) and starts hidden.
            paint.magicModeBG.SetActive(false);

            // Colours: the template is the first item; its click hands the button itself (a copy hands the copy).
            paint.colorSelectPanel = Kit.Rect("ColorSelectPanel", ui, 0, -710, 1080, 300).gameObject;
            paint.colorCircleScrollRect = Carousel("ColorScroll", paint.colorSelectPanel.transform);
            Quiet(Kit.Image("bg", paint.colorSelectPanel.transform, 0, -100, 1080, 200));
            Button color = Kit.Button("ColorTemplate", paint.colorCircleScrollRect.transform, 0, 0, null, null, null, 100, 100);
            color.onClick.AddPersistentListener(paint, "OnColorSelected", color.gameObject);
            color.gameObject.AddComponent<Item>();
            paint.ColorTemplate = color.gameObject;

            paint.stickSelectPanel = Kit.Rect("StickSelectPanel", ui, 0, -710, 1080, 300).gameObject;
            paint.stickCircleScrollRect = Carousel("StickerScroll", paint.stickSelectPanel.transform);
            // Made with no parent since it only serves as the prefab for sticker buttons.
            Button sticker = Kit.Button("StickerBtn", null, 0, 0, null, null, null, 100, 100);
            sticker.gameObject.AddComponent<Item>();
            Quiet(Kit.Image("sticker", sticker.transform, 0, 0, 80, 80));
            paint.stickerBtnPrefab = Kit.Prefab(sticker);
            // Three sizes, 64, 48 and 32, so the stickers can be told apart in the show listing.
            paint.stickerSprites = new[] { Kit.Blank("sun", 64, 64), Kit.Blank("star", 48, 48), Kit.Blank("heart", 32, 32) };
            paint.pointer = Quiet(Kit.Image("pointer", ui, 0, -500, 40, 40)).gameObject;

            // Modes: each button is named after its mode (the carousel looks its images up by that name).
            Quiet(Kit.Image("ModeSelectBG", ui, 0, 650, 1080, 300));
            var modes = Kit.Rect("ModeScroll", ui, 0, 690, 1080, 300).gameObject.AddComponent<ModeCircleScrollRect>();
            // A clear Image gives the mode carousel a hit area for drags without showing anything.
            modes.gameObject.AddComponent<Image>().color = Color.clear;
            modes.content = modes.transform;
            modes.list_item = new List<Item>();
            modes.speed = 60;
            foreach (string mode in Modes)
                modes.list_item.Add(Kit.Button(mode, modes.transform, 0, 0, paint, "OnSelectMode", mode, 100, 100).gameObject.AddComponent<Item>());

            Kit.Button("back", ui, -460, 850, paint, "ShowMessagePop");
            Kit.Button("done", ui, 460, 850, paint, "ShowSavePicturePop");
            // Zoom takes a bool: true for the zoom-in button, false for zoom-out.
            Kit.Button("zoomIn", ui, -460, 250, paint, "Zoom", true);
            Kit.Button("zoomOut", ui, -460, 100, paint, "Zoom", false);
            Kit.Button("mask", ui, -460, -50, paint, "ShowMask");
            Kit.Button("undo", ui, 460, 250, paint, "ClearLastOne");
            Kit.Button("clear", ui, 460, 100, paint, "ClearAll");
            Kit.Button("brush", ui, 460, -50, paint, "UpdateBrush");
            paint.burshText = Kit.Text("brushText", ui, "画笔", 460, -150);
            paint.solidTexture = Kit.Blank("solid").texture;
            paint.crayonTexture = Kit.Blank("crayon").texture;
            paint.waterColorTexture = Kit.Blank("waterColor").texture;
            paint.paintTexture = Kit.Blank("paint").texture;
            paint.lineWidthSlider = Kit.Image("lineWidth", ui, 0, -400, 400, 40).gameObject.AddComponent<Slider>();
            // Sets the start value without calling listeners, so UpdateLineWidth does not run at
            // build time; the label below is typed as "15" separately.
            paint.lineWidthSlider.SetValueWithoutNotify(14 / 30f);
            // Later changes to the slider call UpdateLineWidth.
            paint.lineWidthSlider.onValueChanged.AddPersistentListener(paint, "UpdateLineWidth");
            paint.lineWidthText = Kit.Text("lineWidthText", ui, "15", 280, -400);

            // Pops: PopClips stands in for their show/hide animations.
            RectTransform pops = Kit.Rect("Pop", ui, 0, 0, 0, 0);
            paint.popAnimator = Kit.Animator(pops.gameObject);
            var clips = pops.gameObject.AddComponent<Kit.PopClips>();
            // The pop children are named SavePicturePop and MessagePop, so states
            // "showSavePicturePop" and "showMessagePop" are the ones that show them.
            Image bg = Kit.Image("bg", Kit.Rect("SavePicturePop", pops, 0, 0, 0, 0), 0, 0, 700, 900);
            // The screenshot image with a same-sized "line" image laid over it.
            RawImage shot = Kit.Rect("RawImage", bg.transform, 0, 50, 512, 512).gameObject.AddComponent<RawImage>();
            Kit.Rect("line", shot.transform, 0, 0, 512, 512).gameObject.AddComponent<RawImage>();
            Kit.Button("save", bg.transform, 150, -350, paint, "SaveImage");
            Kit.Button("close", bg.transform, -150, -350, paint, "HideSavePicturePop");
            Image message = Kit.Image("MessagePop", pops, 0, 0, 700, 500);
            Kit.Button("yes", message.transform, 150, -150, paint, "BackToMainMenu");
            Kit.Button("no", message.transform, -150, -150, paint, "HideMessagePop");
            // Run once now so both pops start hidden before the first frame.
            clips.LateUpdate();

            // Screen-sized loading image whose raycast target stays on.
            paint.Loading = Kit.Image("Loading", ui, 0, 0, Screen.width, Screen.height).gameObject;
            Kit.SoundManager();
        }
    }
}
