/*
 * Builds the free-draw and glow scenes in code, each registered by name with Host so loading that
 * name runs its builder. BuildFreeDraw puts a FreeDrawController on a full-screen board and fills
 * its fields: a hidden magic overlay, a parent for lines, a sticker holder, four line templates
 * made as prefabs, colour and sticker carousels, one button per draw mode and a delete pop moved
 * by an animator. BuildGlow creates a GlowController with a line template under its own root and
 * three buttons wired to it. Both builders add the shared sound player, which Kit.SoundManager
 * skips when one already exists.
 */
using System.Collections.Generic;
using ChildPaintGame;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The free-draw scene and the glow (mirrored strokes) scene.</summary>
    public static class DrawScenes
    {
        public static void Register()
        {
            // The names are what a scene load and Program's --scene option look up.
            Host.RegisterScene("FreeDraw", BuildFreeDraw);
            Host.RegisterScene("Glow", BuildGlow);
        }

        /// <summary>A carousel panel (raycast target, so it takes drags) whose child 0 "content" holds its items.</summary>
        static CircleScrollRect Carousel(string name, Transform parent)
        {
            // A full-width strip near the bottom edge (y -760); having an Image makes the whole
            // strip a hit target.
            Image panel = Kit.Image(name, parent, 0, -760, 1080, 400, Kit.Blank(name));
            var scroll = panel.gameObject.AddComponent<CircleScrollRect>();
            // Content starts with zero size at the panel centre, and the item list starts empty.
            scroll.content = Kit.Rect("content", panel.transform, 0, 0, 0, 0);
            scroll.list_item = new List<Item>();
            return scroll;
        }

        static Image Overlay(string name, Transform parent)
        {
            Image image = Kit.Image(name, parent, 0, 0, 1080, 1920, Kit.Blank(name));
            // Covers the whole screen but takes no pointer hits, so presses reach whatever lies
            // below.
            image.raycastTarget = false;
            return image;
        }

        static void BuildFreeDraw()
        {
            Canvas canvas = Kit.Screen(out _);
            Kit.SoundManager();
            // The full-screen board takes the pointer; the lines go under HistoryBack, stickers into the holder.
            Image board = Kit.Image("board", canvas.transform, 0, 0, 1080, 1920, Kit.Blank("board"));
            var draw = board.gameObject.AddComponent<FreeDrawController>();
            draw.magicModeBG = Overlay("magicModeBG", board.transform).gameObject;
            // Magic mode's overlay starts hidden.
            draw.magicModeBG.SetActive(false);
            // Both children are full-board rects on top of the board, so lines and stickers line
            // up with it.
            draw.HistoryBack = Kit.Rect("HistoryBack", board.transform, 0, 0, 1080, 1920).gameObject;
            draw.stickersHolder = Kit.Rect("stickersHolder", board.transform, 0, 0, 1080, 1920).gameObject;
            draw.stickersHolder.AddComponent<StickersController>();
            LineRenderer Template(string name, Color color)
            {
                // Made with no parent and then turned into a prefab, so the template is not a
                // scene object and nothing runs on it.
                LineRenderer line = Kit.Prefab(Kit.Line(name, null));
                line.startColor = line.endColor = color;
                return line;
            }
            // The colour and watercolour templates both start blue, the eraser white and the magic
            // line black.
            draw.colorLine = Template("colorLine", Color.blue);
            draw.waterColorLine = Template("waterColorLine", Color.blue);
            draw.eraserLine = Template("eraserLine", Color.white);
            draw.magicLine = Template("magicLine", Color.black);

            draw.colorCircleScrollRect = Carousel("colorPanel", canvas.transform);
            draw.colorSelectPanel = draw.colorCircleScrollRect.gameObject;
            // The only colour button sits in the carousel content; its click hands its own
            // GameObject to OnColorSelected.
            Button color = Kit.Button("color", draw.colorCircleScrollRect.content, 0, 0);
            color.onClick.AddPersistentListener(draw, "OnColorSelected", color.gameObject);
            color.gameObject.AddComponent<Item>();
            draw.ColorTemplate = color.gameObject;

            draw.stickCircleScrollRect = Carousel("stickerPanel", canvas.transform);
            draw.stickSelectPanel = draw.stickCircleScrollRect.gameObject;
            // Made with no parent since it only serves as the prefab for sticker buttons.
            Button sticker = Kit.Button("stickerBtn", null, 0, 0);
            sticker.gameObject.AddComponent<Item>();
            // The inner image takes no pointer hits, so a press lands on the button itself.
            Kit.Image("sticker", sticker.transform, 0, 0, 80, 80).raycastTarget = false;
            draw.stickerBtnPrefab = Kit.Prefab(sticker);
            // Four 64x64 sprites; their names show up in the show listing.
            draw.stickerSprites = new[] { Kit.Blank("star", 64, 64), Kit.Blank("heart", 64, 64), Kit.Blank("sun", 64, 64), Kit.Blank("fish", 64, 64) };

            Image pointer = Kit.Image("pointer", canvas.transform, 400, -500, 80, 80, Kit.Blank("pointer"));
            pointer.raycastTarget = false;
            draw.pointer = pointer.gameObject;

            Transform modes = Kit.Rect("modes", canvas.transform, -470, 240, 120, 650);
            // One button per FreeDrawMode member, named after it and passing the name, stacked 130
            // apart down from y 260; the third member (i = 2) sits at y 0.
            string[] names = System.Enum.GetNames(typeof(FreeDrawMode));
            for (int i = 0; i < names.Length; i++)
                Kit.Button(names[i], modes, 0, 260 - 130 * i, draw, "OnSelectMode", names[i]);
            Kit.Button("back", canvas.transform, -470, 860, draw, "BackToMainMenu");
            Kit.Button("undo", canvas.transform, 340, 860, draw, "ClearLastOne");
            Kit.Button("clear", canvas.transform, 470, 860, draw, "ShowDeletePop");
            // The delete pop: its animation brings it in; here it waits above the screen (click its buttons by path).
            Transform pop = Kit.Rect("deletePop", canvas.transform, 0, 1400, 600, 300);
            // The pop's animator is what FreeDrawController is given to drive the pop.
            draw.popAnimator = Kit.Animator(pop.gameObject);
            Kit.Button("yes", pop, -150, 0, draw, "ClearAll");
            Kit.Button("no", pop, 150, 0, draw, "HideDeletePop");
            // Full-screen loading overlay that takes no pointer hits.
            draw.loading = Overlay("loading", canvas.transform).gameObject;
        }

        static void BuildGlow()
        {
            // The camera is kept because GlowController is handed it.
            Canvas canvas = Kit.Screen(out Camera camera);
            Kit.SoundManager();
            var glow = Kit.Go("Glow").AddComponent<GlowController>();
            glow.cameraInCanvas = camera;
            // The template sits under a separate "Lines" root, outside the canvas.
            glow.GlowLineTemplate = Kit.Line("GlowLineTemplate", Kit.Go("Lines").transform);
            // Each button also has a 2D collider, so the press that clicks it starts no stroke.
            Button Button(string name, float x, string method)
            {
                Button button = Kit.Button(name, canvas.transform, x, 860, glow, method);
                // The collider matches the button's default 120x120 size.
                button.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(120, 120);
                return button;
            }
            Button("back", -470, "BackToMainMenu");
            Button("clear", 340, "ClearAll");
            // The count label is a child of the mode button and starts as "x1"; Kit.Text turns off
            // its raycast, so presses reach the button.
            glow.nPathPerStrokeText = Kit.Text("count", Button("mode", 470, "UpdateMode").transform, "x1");
        }
    }
}
