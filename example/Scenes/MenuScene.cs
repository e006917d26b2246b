/*
 * Builds MainMenu in code and wires a MianController to it. Under one canvas it lays out the album
 * selection panel with a grid for album buttons, the main panel holding the album-pictures scroll
 * list, the My Work grid and two tabs, the history pop under an animator, and a loading image,
 * then makes the tile prefabs. Since later siblings draw above earlier ones, the pop and loading
 * image cover both panels. Grid, Mask and Picture are small helpers adding a grid layout, a
 * masking frame and a raw image that takes no pointer hits.
 */
using ChildPaintGame;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>MainMenu (MianController): album list, album pictures, My Work and the history pop.</summary>
    public static class MenuScene
    {
        public static void Register()
        {
            Host.RegisterScene("MainMenu", BuildMainMenu);
        }

        static void BuildMainMenu()
        {
            Transform canvas = Kit.Screen(out _).transform;
            var menu = Kit.Go("MianController").AddComponent<MianController>();

            RectTransform select = Kit.Rect("selectPanel", canvas, 0, 0, 1080, 1920);
            menu.selectPanel = select.gameObject;
            menu.albumItemParent = Grid(Kit.Rect("albums", select, 0, -100, 1080, 1400), 480, 300);
            Kit.Button("back", select, -440, 860, menu, "backToHome");
            // A 480x300 prefab with no listener attached; it matches the 480x300 cells of the
            // albums grid.
            menu.albumItem = Kit.Prefab(Kit.Button("albumItem", null, 0, 0, null, null, null, 480, 300));

            RectTransform main = Kit.Rect("mianPanel", canvas, 0, 0, 1080, 1920);
            menu.mianPanel = main.gameObject;
            RectTransform album = Kit.Rect("albumPanel", main, 0, 0, 1080, 1920);
            menu.albumPanel = album.gameObject;
            Kit.Image("title", album, 0, 760, 600, 150);
            // Scrolling is vertical only.
            var scroll = Kit.Rect("scroll", album, 0, -50, 1080, 1400).gameObject.AddComponent<ScrollRect>();
            scroll.horizontal = false;
            scroll.viewport = Kit.Rect("viewport", scroll.transform, 0, 0, 1080, 1400);
            scroll.viewport.gameObject.AddComponent<Mask>();
            scroll.content = Kit.Rect("textureItems", scroll.viewport, 0, 0, 1080, 1400);
            // The picture grid lives on the scroll content, in 320x320 cells.
            menu.textureItemParent = Grid(scroll.content, 320, 320);
            RectTransform work = Kit.Rect("myWorkPanel", main, 0, 0, 1080, 1920);
            menu.myWorkPanel = work.gameObject;
            menu.historyItemParent = Grid(Kit.Rect("historyItems", work, 0, -50, 1080, 1400), 320, 320);
            menu.noWorkImage = Kit.Image("noWorkImage", work, 0, 0, 600, 400).gameObject;
            // The tabs' clicks are added by MianController.Start.
            menu.albumBtn = Kit.Button("albumBtn", main, -200, -860, null, null, null, 360, 140);
            menu.myWorkBtn = Kit.Button("myWorkBtn", main, 200, -860, null, null, null, 360, 140);
            // The badge sits at the top-right of the My Work tab and takes no pointer hits, so
            // presses reach the tab; it is also the object myWorkAnim animates and starts hidden.
            Image badge = Kit.Image("newImage", menu.myWorkBtn.transform, 150, 50, 80, 80);
            badge.raycastTarget = false;
            menu.newImage = badge.gameObject;
            menu.myWorkAnim = Kit.Animator(badge.gameObject);
            badge.gameObject.SetActive(false);
            Kit.Button("back", main, -440, 860, menu, "showSelectPanel");

            RectTransform pops = Kit.Rect("historyPopAnim", canvas, 0, 0, 1080, 1920);
            menu.popAnim = Kit.Animator(pops.gameObject);
            Image pop = Kit.Image("HistoryPop", pops, 0, 0, 1080, 1920);
            // Half-transparent black that dims the panels behind the pop.
            pop.color = new Color(0, 0, 0, 0.5f);
            Image bg = Kit.Image("bg", pop.transform, 0, 0, 900, 1200);
            // A "line" picture nested inside a "history" picture of the same 300x300 size, 150
            // above the middle of bg.
            Picture("line", Picture("history", bg.transform, 0, 150).transform, 0, 0);
            Kit.Button("continue", bg.transform, -200, -450, menu, "HistoryPop_continueBtn", null, 300, 140);
            Kit.Button("delete", bg.transform, 200, -450, menu, "HistoryPop_deleteBtn", null, 300, 140);
            Kit.Button("close", bg.transform, 400, 550, menu, "HideHistoryPop");
            // Calling LateUpdate once at build time sets the pop children before any frame runs;
            // with no "show" state played yet, HistoryPop starts hidden.
            pops.gameObject.AddComponent<Kit.PopClips>().LateUpdate();

            menu.loading = Kit.Image("loading", canvas, 0, 0, 1080, 1920, Kit.Blank("loading")).gameObject;

            // Tiles: child(0) "mask" holding the pictures, child(1) the lock badge.
            Button tile = Kit.Button("textureItem", null, 0, 0, null, null, null, 320, 320);
            // Making the mask before the lock is what gives them child indexes 0 and 1.
            Picture("line", Mask(tile.transform), 0, 0);
            Kit.Image("lock", tile.transform, 110, 110, 80, 80, Kit.Blank("lock"));
            menu.textureItem = Kit.Prefab(tile).gameObject;
            Button history = Kit.Button("historyItem", null, 0, 0, null, null, null, 320, 320);
            // The "history" picture goes in first and "line" after it, so the line art draws on
            // top.
            Transform mask = Mask(history.transform);
            Picture("history", mask, 0, 0);
            Picture("line", mask, 0, 0);
            menu.historyItem = Kit.Prefab(history).gameObject;
            Kit.SoundManager();
        }

        static Transform Grid(RectTransform parent, float width, float height)
        {
            // Returns the same parent so the call can sit inline where a Transform is wanted.
            var grid = parent.gameObject.AddComponent<GridLayoutGroup>();
            grid.cellSize = new Vector2(width, height);
            // A 30-unit gap both across and down.
            grid.spacing = new Vector2(30, 30);
            return parent;
        }

        static Transform Mask(Transform parent)
        {
            // A 300x300 masking Image inside a 320x320 tile leaves a 10-unit border on each side.
            Image image = Kit.Image("mask", parent, 0, 0, 300, 300);
            image.gameObject.AddComponent<Mask>();
            return image.transform;
        }

        static RawImage Picture(string name, Transform parent, float x, float y)
        {
            var picture = Kit.Rect(name, parent, x, y, 300, 300).gameObject.AddComponent<RawImage>();
            picture.raycastTarget = false;
            return picture;
        }
    }
}
