/*
 * Builds the puzzle scenes in code and hands them to Host. Register runs once and fills the static
 * fields: one 512x512 blank texture behind every level picture, one jigsaw mask, the colouring
 * prefab and the album prefab. It then registers the level item as a resource and registers the
 * three scene builders. Each builder lays out its canvas, wires its controller's fields, makes a
 * fresh LevelManager through Levels and adds the sound manager. Register must run before any
 * builder, since Levels and BuildLevelSelect1 read the fields it sets and BuildLevelSelect loads
 * the resource it registers.
 */
using System.IO;
using JigsawPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The jigsaw and colouring scenes: the level picker (LevelSelect), the board (GamePage) and the album row (LevelSelect1),
    /// with the levels they share (2 themes x 10 levels per mode).
    /// </summary>
    public static class PuzzleScenes
    {
        /// <summary>
        /// Set once in Register; Picture wraps it in a new sprite for each level, so all level
        /// pictures share these pixels.
        /// </summary>
        static Texture2D picture;
        static Sprite mask;
        /// <summary>
        /// Made once in Register: colorBlocks is shared by every colouring level, and album is
        /// handed to LevelSelect1.
        /// </summary>
        static GameObject colorBlocks, album;

        public static void Register()
        {
            // GamePage reads the level picture's pixels at the mask's size: 512x512, shared by every level.
            picture = Kit.Blank("picture", 512, 512).texture;
            mask = Mask("Mask1");
            colorBlocks = ColorBlocks();
            album = Kit.Prefab(Kit.Image("album", null, 0, 0, 256, 256)).gameObject;
            // BuildLevelSelect loads this back by path through Resources.Load, so it has to be
            // registered before that scene is built.
            Host.RegisterResource("prefabs/currLevel", LevelItem());
            Host.RegisterScene("LevelSelect", BuildLevelSelect);
            Host.RegisterScene("GamePage", BuildGamePage);
            Host.RegisterScene("LevelSelect1", BuildLevelSelect1);
        }

        /// <summary>A jigsaw mask read from src/Masks/NAME.png; the sprite keeps the file's name.</summary>
        static Sprite Mask(string name)
        {
            // The 2x2 size is only a starting point: LoadImage replaces it with the PNG's own
            // size, and File.ReadAllBytes throws out of Register if the file is absent.
            var texture = new Texture2D(2, 2) { name = name };
            texture.LoadImage(File.ReadAllBytes(System.IO.Path.Combine(Game.Root, "src", "Masks", name + ".png")));
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        static Sprite Picture(string name)
        {
            // A new sprite over the whole shared texture on each call; only the name tells the
            // levels apart, e.g. "jigsaw1-3".
            Sprite sprite = Sprite.Create(picture, new Rect(0, 0, 512, 512), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>The colouring level: PuzzleModule, the picture, and four parts (SpriteRenderer + BoxCollider2D) in a 2x2 grid.</summary>
        static GameObject ColorBlocks()
        {
            GameObject root = Kit.Go("ColorBlocks");
            root.AddComponent<PuzzleModule>();
            Kit.Image("picture", root.transform, 0, 0, 420, 420, Kit.Blank("colouring"));
            Texture2D block = Kit.Blank("block", 200, 200).texture;
            Color[] colours = { Color.red, Color.green, Color.blue, Color.yellow };
            for (int i = 0; i < 4; i++)
            {
                GameObject part = Kit.Go("part" + (i + 1), root.transform);
                // Even i goes left and i below 2 goes up: part1 (-105,105), part2 (105,105), part3
                // (-105,-105), part4 (105,-105). With 200-unit blocks the grid spans -205 to 205,
                // with a 10-unit gap between parts, inside the 420 picture.
                part.transform.localPosition = new Vector3(i % 2 == 0 ? -105 : 105, i < 2 ? 105 : -105, 0);
                var renderer = part.AddComponent<SpriteRenderer>();
                // One pixel per unit keeps the 200-pixel block 200 units wide, the same scale as
                // the positions above.
                renderer.sprite = Sprite.Create(block, new Rect(0, 0, 200, 200), new Vector2(0.5f, 0.5f), 1f);
                renderer.color = colours[i];
                // Added after the sprite is set, so the collider takes the sprite's bounds and the
                // tap area matches the block.
                part.AddComponent<BoxCollider2D>();
            }
            return Host.MakePrefab(root);
        }

        /// <summary>"prefabs/currLevel": a button with CurrLevel; child(0).child(0) shows the level's picture.</summary>
        static GameObject LevelItem()
        {
            Image item = Kit.Image("currLevel", null, 0, 0, 200, 200, Kit.Blank("levelFrame"));
            item.gameObject.AddComponent<Button>().image = item;
            item.gameObject.AddComponent<CurrLevel>();
            // The picture sits inside a frame, which gives the child(0).child(0) path; it takes no
            // raycasts, so a click on it reaches the item's Button.
            Kit.Image("pic", Kit.Rect("frame", item.transform, 0, 0, 180, 180), 0, 0, 170, 170).raycastTarget = false;
            return item.gameObject;
        }

        /// <summary>The level lists: 2 themes x 10 levels for each mode, each level with its own (blank) picture.</summary>
        static LevelManager Levels()
        {
            // Each call adds a new LevelManager to the scene being built; all three builders call
            // it.
            var manager = Kit.Go("LevelManager").AddComponent<LevelManager>();
            // Names run from "1-1" to "2-10", giving e.g. "jigsaw2-10" and "colour2-10"; each
            // theme adds one album to each list, in the same order.
            for (int t = 1; t <= 2; t++)
            {
                var classic = new AlbumClassic();
                var blocks = new AlbumCB();
                for (int l = 1; l <= 10; l++)
                {
                    string name = t + "-" + l;
                    classic.Levels.Add(new ClassicLevel { Name = "jigsaw" + name, Pic = Picture("jigsaw" + name), Mask = mask });
                    blocks.Levels.Add(new CBLevel { Name = "colour" + name, Pic = Picture("colour" + name), PrefabWithParts = colorBlocks });
                }
                manager.ClassicAlbums.Add(classic);
                manager.ColorBlockAlbums.Add(blocks);
            }
            return manager;
        }

        static GameObject Scroll(string name, Transform parent, out Transform content)
        {
            // The ScrollRect sits on a 1000x1200 image whose child is the scrolled content; only
            // vertical scrolling is left on.
            var scroll = Kit.Image(name, parent, 0, -260, 1000, 1200).gameObject.AddComponent<ScrollRect>();
            scroll.horizontal = false;
            scroll.content = Kit.Rect("content", scroll.transform, 0, 0, 1000, 1200);
            var grid = scroll.content.gameObject.AddComponent<GridLayoutGroup>();
            grid.cellSize = new Vector2(200, 200);
            grid.spacing = new Vector2(40, 40);
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            // The widths add up: 40 padding + 4 x 200 cells + 3 x 40 spacing + 40 padding = 1000,
            // the content width; five rows take 20 + 5 x 200 + 4 x 40 + 20 = 1200.
            grid.constraintCount = 4;
            grid.padding = new RectOffset(40, 40, 20, 20);
            // Passed out so the caller can store where its level items are placed.
            content = scroll.content;
            return scroll.gameObject;
        }

        static ModeBtn Mode(string name, Transform group, float x, LevelSelect select, Image title)
        {
            Image image = Kit.Image(name, group, x, 0, 300, 120, Kit.Blank(name + "Off"));
            var toggle = image.gameObject.AddComponent<Toggle>();
            toggle.image = image;
            // Only the Puzzle toggle starts on, which matches the Draw scroll being hidden when
            // the scene opens.
            toggle.isOn = name == "Puzzle";
            // Needs the ToggleGroup already on the group object; otherwise GetComponent returns
            // null and the toggle joins no group.
            toggle.group = group.GetComponent<ToggleGroup>();
            var mode = image.gameObject.AddComponent<ModeBtn>();
            mode.title = title;
            // Read from select, so both scrolls must be set before Mode is called.
            mode.PuzzleScroll = select.PuzzleScroll;
            mode.DrawScroll = select.DrawScroll;
            mode.spriteOn = Kit.Blank(name + "On");
            // The Off sprite is the one the image was made with.
            mode.spriteOff = image.sprite;
            mode.puzzleSprite = Kit.Blank("puzzleTitle");
            mode.drawSprite = Kit.Blank("drawTitle");
            return mode;
        }

        static void BuildLevelSelect()
        {
            Transform canvas = Kit.Screen(out _).transform;
            var select = Kit.Go("LevelSelect").AddComponent<LevelSelect>();
            select.currLevel = Resources.Load<GameObject>("prefabs/currLevel");
            Image title = Kit.Image("title", canvas, 0, 860, 400, 100, Kit.Blank("puzzleTitle"));
            select.image = Kit.Image("Image", canvas, 0, 520, 300, 300);
            Kit.Button("last", canvas, -300, 520, select, "GoLast");
            Kit.Button("next", canvas, 300, 520, select, "GoNext");
            // Both scrolls are set here, before the Mode calls below copy them into each ModeBtn.
            select.PuzzleScroll = Scroll("PuzzleScroll", canvas, out select.content1);
            select.DrawScroll = Scroll("DrawScroll", canvas, out select.content2);
            select.DrawScroll.SetActive(false);
            Transform modes = Kit.Rect("modes", canvas, 0, 720, 700, 120);
            // Added before the Mode calls, which look it up.
            modes.gameObject.AddComponent<ToggleGroup>();
            select.DrawToggle = Mode("Draw", modes, -170, select, title).GetComponent<Toggle>();
            select.PuzzleToggle = Mode("Puzzle", modes, 170, select, title).GetComponent<Toggle>();
            Kit.Button("back", canvas, -440, 860, select, "GoBack");

            GameObject sounds = Kit.Go("AudioClips");
            var clips = sounds.AddComponent<AudioClips>();
            clips.source = sounds.AddComponent<AudioSource>();
            // The source stays silent on waking and plays only the clips that JigsawSFX asks for.
            clips.source.playOnAwake = false;
            clips.clips = new[] { Kit.Clip("startPlay") };
            var music = Kit.Go("AudioSources").AddComponent<AudioSources>();
            music.music = music.gameObject.AddComponent<AudioSource>();
            music.music.clip = Kit.Clip("jigsawMusic");
            // Looping background music for the picker, held by AudioSources.
            music.music.loop = true;
            Levels();
            Kit.SoundManager();
        }

        static void BuildGamePage()
        {
            Canvas canvas = Kit.Screen(out _);
            Transform c = canvas.transform;
            var page = Kit.Go("GamePage").AddComponent<GamePage>();
            page.Canvas = canvas.gameObject;
            Kit.Image("Image", Kit.Rect("background", c, 0, 245, 1080, 1100), 0, 0, 1060, 1060, Kit.Blank("background"));
            page.Headline = Kit.Text("Headline", c, "", 0, 880);
            // The same 512x512 size as the level picture and mask; it starts hidden.
            page.PuzzleBackCommon = Kit.Image("PuzzleBackCommon", c, 0, 0, 512, 512, Kit.Blank("puzzleBack")).gameObject;
            page.PuzzleBackCommon.SetActive(false);
            Kit.Button("back", c, -440, 860, page, "GoBack");
            Kit.Button("Retry", c, 0, -700, page, "Retry", null, 240);
            page.particalEffect = Kit.Image("particalEffect", c, 0, 0, 120, 120, Kit.Blank("stars")).gameObject;
            page.particalEffect.GetComponent<Image>().raycastTarget = false;
            page.particalEffect.SetActive(false);
            // A full-screen 1080x1920 cover, hidden at start.
            page.loading = Kit.Image("loading", c, 0, 0, 1080, 1920, Kit.Blank("loading")).gameObject;
            page.loading.SetActive(false);
            Levels();
            Kit.SoundManager();
        }

        static void BuildLevelSelect1()
        {
            // ThemeSelect, which has no script here, picks the theme (counted from 1 in this flow) before this scene.
            if (JigsawPro.Config.sharedConfig.CurrentTheme < 1) JigsawPro.Config.sharedConfig.CurrentTheme = 1;
            Transform canvas = Kit.Screen(out _).transform;
            Levels(); // before LevelSelect1: its Start reads LevelManager.Instance, which LevelManager sets in Start
            var row = Kit.Go("LevelSelect1").AddComponent<LevelSelect1>();
            row.albumPrefab = album;
            // The 3990 by 400 parent row, centred on the canvas, handed to LevelSelect1 for the
            // albums.
            row.gameobjectParent = Kit.Rect("albums", canvas, 0, 0, 3990, 400).gameObject;
            Kit.Button("back", canvas, -440, 860, row, "GoBack");
            Kit.SoundManager();
        }
    }
}
