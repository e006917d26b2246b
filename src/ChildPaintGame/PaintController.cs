/*
 * Drives the painting screen: it loads a color-keyed picture and its SVG outline, then lets the
 * child fill regions by tapping, draw free, magic or assisted strokes, place stickers, pan and
 * pinch-zoom, undo or clear, and save a screenshot as history. Awake starts InitPicture, InitSVG
 * and InitHistory together. InitPicture reads the pixel array, sets size and zoom, then raises
 * loadHistory, and the other two wait on that flag before using Width and Height. Each fill layer
 * and finished stroke is pushed onto HistoryOperations with a rising sorting order taken from
 * currentOrder, and undo and clear pop from there. Pointer and drag callbacks branch on
 * Config.sharedConfig.Mode, and zoom and pan changes reach the line shaders through onScaleUpdated
 * and onPositionUpdated.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Umeng;
using System;
using Path = ChildPaintGame.Path;
using Unity.VectorGraphics;
using Geometry = Unity.VectorGraphics.VectorUtils.Geometry;

namespace ChildPaintGame
{
    /// <summary>
    /// Receives pointer and drag events from the Unity event system on its own object; pointer 0 is
    /// handled as the drawing or panning finger and pointer 1 as the second finger of a pinch.
    /// </summary>
    public class PaintController : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler
    {
        public GameObject Loading;
        public GameObject ColorTemplate;
        public LineRenderer FreeLineTemplate;
        public LineRenderer MagicLineTemplate;
        public LineRenderer AssistedLineTemplate;
        public Image FillingTemplate;
        public Image ImageBack;
        public GameObject ImageScaler;
        public GameObject Canvas;
        public GameObject HistoryBack;
        /// <summary>
        /// Next sorting order for a new fill layer or stroke. It starts at 10, rises by one for
        /// each pushed layer, drops on undo and returns to 10 on clear, so later layers draw above
        /// earlier ones.
        /// </summary>
        int currentOrder = 10;
        /// <summary>
        /// Undo stack of layer objects, oldest first. ClearLastOne destroys the last entry, and
        /// zoom and pan changes are pushed to the materials of the entries that have a
        /// LineRenderer.
        /// </summary>
        public List<GameObject> HistoryOperations = new List<GameObject>();
        public Texture2D solidTexture;
        public Texture2D crayonTexture;
        public Texture2D waterColorTexture;
        public Texture2D paintTexture;
        public Text burshText;
        public Slider lineWidthSlider;
        public Text lineWidthText;
        private string currentColorName;
        private Path path = new Path();
        private Texture2D ImageTexture;
        /// <summary>
        /// Pixels of the color picture after low alpha is forced opaque; a fill tap or an assisted
        /// stroke samples it, and each fill matches against it by exact color.
        /// </summary>
        private Color32[] colors;
        /// <summary>
        /// Current zoom applied to ImageScaler, kept between minScale and maxScale, which
        /// InitPicture sets from the picture width.
        /// </summary>
        float scale = 1;
        /// <summary>
        /// Zoom before the latest change; onScaleUpdated multiplies stroke widths by scale /
        /// originalScale, so callers set this to the old scale before calling it.
        /// </summary>
        private float originalScale = 1;
        float minScale = 1;
        float maxScale = 1;
        private float penButtenYOffset = -135;
        private float penButtenYOffsetSelected = -110;

        LineRenderer currentLineRenderer;
        bool isDrawingLine = false;
        bool isZooming = false;
        bool isDragging = false;
        Vector2 originalPos;
        GameObject SelectedColorButton;
        /// <summary>
        /// Fill layer that taps paint into until another layer is pushed above it or it reaches
        /// maxFillPerImage fills; nFillingColor counts the fills made into it.
        /// </summary>
        Image currentFillingPanel;
        int nFillingColor;
        //当前色系
        private Dictionary<Color, List<Color>> ColorFamilay = new Dictionary<Color, List<Color>>();
        /// <summary>
        /// Maps each region color, original or shifted, to the SVG color it came from, while
        /// ColorFamilay lists the colors per original. A key present here means that color is
        /// already taken.
        /// </summary>
        private Dictionary<Color, Color> ColorParent = new Dictionary<Color, Color>();

        public MeshFilter meshFilter;
        /// <summary>
        /// Outline geometries, those with no fill or a black fill, which are tessellated into the
        /// mesh.
        /// </summary>
        List<Geometry> paths;
        /// <summary>
        /// Filled geometry per region color, after duplicate colors have been shifted to unique
        /// ones.
        /// </summary>
        Dictionary<Color32, Geometry> GeoDict;
        public Material defaultMaterial;

        public Sprite[] stickerSprites; //存放sticker图片
        public GameObject colorSelectPanel; //颜料工具栏
        public Button stickerBtnPrefab; //sticker按钮实例
        public GameObject stickSelectPanel; //sticker工具栏
        public GameObject stickersHolder; //sticker父物体
        private Sprite curStickSprite;

        public GameObject maskObj;

        //工具类
        public CircleScrollRect colorCircleScrollRect;
        public CircleScrollRect stickCircleScrollRect;

        //缩放
        private float zoomSpeed = 0.1f;

        //时间统计
        DateTime entryTime;

        /// <summary>
        /// Pixel buffer for the current fill layer, one entry per picture pixel; it is cleared when
        /// a new layer is made and uploaded whole to that layer's texture after each fill.
        /// </summary>
        private Color32[] FillingColors;
        /// <summary>
        /// Collects the color of every filled pixel across layers; it is written on each fill and
        /// is not cleared when a new layer starts.
        /// </summary>
        private Color32[] HistoryColors;
        /// <summary>
        /// Raised only at the end of a successful InitPicture; InitSVG and InitHistory wait for it
        /// before using the picture size.
        /// </summary>
        bool loadHistory = false;


        public Animator popAnimator;
        public GameObject pointer;
        public GameObject magicModeBG;

        /// <summary>
        /// Read by the Escape handling in Update to decide which pop-up to close or open.
        /// </summary>
        private bool isMessagePopShow = false;
        private bool isSavePicturePopShow = false;

        /// <summary>
        /// Toggles the mask object between shown and hidden.
        /// </summary>
        public void ShowMask()
        {
            if (maskObj.activeSelf)
            { maskObj.SetActive(false); }
            else
            { maskObj.SetActive(true); }
        }

        /// <summary>
        /// Sets up the screen before the first frame: it resets config flags, shows Loading, adapts
        /// the layout and builds the buttons, then starts the three loaders, which run side by
        /// side. Fill mode is set before InitPenAndSticker, so that method shows the color panel.
        /// </summary>
        void Awake()
        {
            Config.sharedConfig.isBackFromGamePlay = true;
            Config.sharedConfig.isSaveNewTexture = false;
            Loading.SetActive(true);
            entryTime = DateTime.Now;

            //部分平板缩放
            if ((float)Screen.height / Screen.width <= 1.6f)
            {
                // Screens no taller than 1.6 times their width, such as 1536 by 2048 (ratio 1.33),
                // get a smaller color bar, wider backgrounds and a wider, flatter wheel for both
                // scroll rects; InitPicture applies the same test to shrink the picture.
                colorCircleScrollRect.transform.parent.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f, 1);
                colorCircleScrollRect.transform.parent.Find("bg").GetComponent<RectTransform>().localScale = new Vector3(1.12f, 1f, 1);
                GameObject.Find("ModeSelectBG").GetComponent<RectTransform>().localScale = new Vector3(1.12f, 1f, 1);
                colorCircleScrollRect.GetComponent<CircleScrollRect>().radius = 600;
                colorCircleScrollRect.GetComponent<CircleScrollRect>().intervalAngle = 8;
                colorCircleScrollRect.GetComponent<CircleScrollRect>().posOffsetY = 430;
                stickCircleScrollRect.GetComponent<CircleScrollRect>().radius = 600;
                stickCircleScrollRect.GetComponent<CircleScrollRect>().intervalAngle = 8;
                stickCircleScrollRect.GetComponent<CircleScrollRect>().posOffsetY = 430;
            }

            Config.sharedConfig.isPenAndStickerLoaded = false;
            Config.sharedConfig.Mode = GameMode.Fill;
            InitPenAndSticker();

            StartCoroutine(InitPicture());
            StartCoroutine(InitSVG());
            StartCoroutine(InitHistory());
            // The templates take the saved line width, and their shader _scale starts from the
            // initial zoom of 1; onScaleUpdated refreshes _scale whenever the zoom changes.
            FreeLineTemplate.startWidth = FreeLineTemplate.endWidth = Config.sharedConfig.lineWidth;
            MagicLineTemplate.startWidth = MagicLineTemplate.endWidth = Config.sharedConfig.lineWidth;
            MagicLineTemplate.material.SetFloat("_scale", scale * Screen.width * 1f / 540.0f);
            AssistedLineTemplate.startWidth = AssistedLineTemplate.endWidth = Config.sharedConfig.lineWidth;
            AssistedLineTemplate.material.SetFloat("_scale", scale * Screen.width * 1f / 540.0f);

            AdsManager.InitBanner();
        }
        //生成画笔、颜色和贴纸按钮
        public void InitPenAndSticker()
        {
            //初始化Sticker按钮
            if (stickerSprites.Length > 0)
            {
                // Adds one button per sticker sprite to the sticker wheel, in order; each click
                // spawns that sprite through StickersController.
                for (int i = 0; i < stickerSprites.Length; i++)
                {
                    Button bt = Instantiate(stickerBtnPrefab, stickSelectPanel.transform.GetChild(0));//实例工具位置顺序
                    Item item = bt.GetComponent<Item>();
                    stickCircleScrollRect.list_item.Add(item);
                    bt.transform.Find("sticker").GetComponent<Image>().sprite = stickerSprites[i];
                    // The sprite is read into a fresh local on each pass, so each listener keeps
                    // its own sprite.
                    Sprite stickerSprite = bt.transform.Find("sticker").GetComponent<Image>().sprite;
                    bt.onClick.AddListener(delegate ()
                    {
                        stickersHolder.GetComponent<StickersController>().InstantiateSticker(stickerSprite);
                        SoundManager.instance.GamePlayCilck();
                    });
                }
                curStickSprite = stickerSprites[0];
            }
            //初始化颜料选择按钮
            int index = 0;
            // The template itself becomes the first color button, so the starting color is the
            // first entry of ColorDict, and only later entries are cloned. No click listener is
            // added here: OnColorSelected reads the color from whatever button object it is given.
            SelectedColorButton = ColorTemplate;
            //从config获取颜色列表
            foreach (KeyValuePair<string, Color> colorPair in Config.sharedConfig.ColorDict)
            {
                Color aColor = colorPair.Value;
                GameObject newButton = index == 0 ? ColorTemplate : Instantiate(ColorTemplate, colorSelectPanel.transform.GetChild(0));//实例工具位置顺序
                Button btn = newButton.GetComponent<Button>();
                Image img = newButton.GetComponent<Image>();
                Item item = newButton.GetComponent<Item>();
                colorCircleScrollRect.list_item.Add(item);
                img.color = aColor;
                newButton.transform.localScale = Vector3.one;
                index++;
            }
            Config.sharedConfig.currentColor = SelectedColorButton.GetComponent<Image>().color;
            // Awake has just set Fill mode, so on that path the color panel is shown and the
            // sticker panel is hidden.
            if (Config.sharedConfig.Mode == GameMode.Sticker)
            {
                colorSelectPanel.gameObject.SetActive(false);
                stickSelectPanel.SetActive(true);
            }
            else
            {
                colorSelectPanel.gameObject.SetActive(true);
                stickSelectPanel.SetActive(false);
            }

            Config.sharedConfig.isPenAndStickerLoaded = true;
        }

        /// <summary>
        /// Loads the color picture, caches it as a PNG, builds the black-line overlay, and sets
        /// size, zoom limits and position. The source is the cached file when its key is listed in
        /// cacheToLocal, otherwise ImageUrl, and a picture that is not new always comes from the
        /// local file. A failed load stops before loadHistory is raised.
        /// </summary>
        IEnumerator InitPicture()
        { //获取color图
            string URL = "";
            if (Config.sharedConfig.cacheToLocal.Contains(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_color"))
            {
                URL = "file:///" + Application.persistentDataPath + "/" + Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_color.png";
            }
            else
            {
                URL = Config.sharedConfig.ImageUrl;
            }
            if (!Config.sharedConfig.isNewTexture)
            {
                URL = "file:///" + Application.persistentDataPath + "/" + Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_color.png";
            }
            using (WWW www = new WWW(URL))
            {
                yield return www;
                //WWW请求没成功，texture没拿到，会报错
                if (www.texture == null || !string.IsNullOrEmpty(www.error))
                { Debug.Log("加载原始图片失败"); yield break; }
                ImageTexture = www.texture;
                // Only on the first download, the key is recorded and the PNG is written under
                // persistentDataPath, so the next visit takes the file branch above.
                if (!Config.sharedConfig.cacheToLocal.Contains(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_color"))
                {
                    List<string> cacheToLocal = Config.sharedConfig.cacheToLocal;
                    cacheToLocal.Add(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_color");
                    Config.sharedConfig.cacheToLocal = cacheToLocal;
                    byte[] pngData = www.texture.EncodeToPNG();
                    File.WriteAllBytes(Application.persistentDataPath + "/" + Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_color.png", pngData);
                }

                Config.sharedConfig.Width = ImageTexture.width;
                Config.sharedConfig.Height = ImageTexture.height;
                ImageTexture.filterMode = FilterMode.Point;
                AssistedLineTemplate.material.SetFloat("_imageWidth", Config.sharedConfig.Width);
                MagicLineTemplate.material.SetFloat("_imageWidth", Config.sharedConfig.Width);
                // GetPixels32 returns rows from bottom to top, which is why the tap code indexes i
                // + j * Width with j counted from the bottom.
                colors = ImageTexture.GetPixels32();
                FillingColors = new Color32[colors.Length];
                HistoryColors = new Color32[colors.Length];
                for (int i = 0; i < colors.Length; i++)
                {
                    // Alpha under 100 is raised to 255, so faint pixels count as opaque colors.
                    // Then only pure opaque black, the lines, is copied into FillingColors and
                    // everything else is made clear, which gives FillingTemplate a line overlay.
                    if (colors[i].a < 100)
                        colors[i].a = 255;
                    if (colors[i].r == 0 && colors[i].b == 0 && colors[i].g == 0 && colors[i].a == 255)
                    {
                        FillingColors[i] = colors[i];
                    }
                    else
                    {
                        FillingColors[i] = Color.clear;
                    }
                }
                Texture2D texBW = new Texture2D(Config.sharedConfig.Width, Config.sharedConfig.Height);
                // This is the zoom that fits the width to 512 units: Width 1024 gives 0.5, or 0.45
                // on the shorter-ratio screens, where the picture also moves up by 100. The fitted
                // zoom becomes the minimum and 12 times it the maximum, 5.4 in that case.
                scale = 512f / Config.sharedConfig.Width;
                if ((float)Screen.height / Screen.width <= 1.6f)
                {
                    scale *= 0.9f;
                    ImageScaler.transform.localPosition = new Vector3(0, 100f, 0);
                }
                minScale = scale;
                maxScale = minScale * 12;
                // Home position used to clamp pans and for ShotImage to return to.
                originalPos = ImageScaler.transform.localPosition;
                // The scaler is sized Width by Width, a square, while the overlay gets Width by
                // Height.
                ImageScaler.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(Config.sharedConfig.Width, Config.sharedConfig.Width);
                FillingTemplate.sprite = Sprite.Create(texBW, new Rect(0.0f, 0.0f, ImageTexture.width, ImageTexture.height), new Vector2(0.0f, 0.0f));
                FillingTemplate.sprite.texture.filterMode = FilterMode.Trilinear;
                FillingTemplate.sprite.texture.SetPixels32(FillingColors);
                FillingTemplate.sprite.texture.Apply();
                FillingTemplate.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Config.sharedConfig.Width);
                FillingTemplate.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Config.sharedConfig.Height);
                // Applies the starting zoom and position to ImageScaler and the line shaders
                // before the flag lets the other loaders continue.
                onScaleUpdated();
                onPositionUpdated();
                // The sticker area and its collider take the picture's size at the starting zoom;
                // Update then keeps their scale and position in step with the picture.
                stickersHolder.GetComponent<RectTransform>().sizeDelta =
                    new Vector2(Config.sharedConfig.Width * scale, Config.sharedConfig.Height * scale);
                stickersHolder.GetComponent<BoxCollider2D>().size =
                    new Vector2(Config.sharedConfig.Width * scale, Config.sharedConfig.Height * scale);
                loadHistory = true;
            }
        }

        /// <summary>
        /// Loads the SVG outline, from the cached text file or svgUrl by the same rule as
        /// InitPicture, tessellates it, and splits the geometry into outlines for the mesh and
        /// filled regions with unique colors. It waits for loadHistory only before placing the
        /// mesh, which needs Width and Height, and hides Loading itself only for a new picture.
        /// </summary>
        IEnumerator InitSVG()
        {//创建obj来放svg的边界数据
            string url = "";
            if (Config.sharedConfig.cacheToLocal.Contains(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_svg"))
            {
                url = "file:///" + Application.persistentDataPath + "/" + Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_svg.text";
            }
            else
            {
                url = Config.sharedConfig.svgUrl;
            }
            if (!Config.sharedConfig.isNewTexture)
            {
                url = "file:///" + Application.persistentDataPath + "/" + Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_svg.text";
            }
            using (WWW www = new WWW(url))
            {
                yield return www;
                //WWW请求没成功，会报错
                if (www.text == null || !string.IsNullOrEmpty(www.error))
                { Debug.Log("加载SVG失败"); yield break; }
                string svgText = www.text;
                if (!Config.sharedConfig.cacheToLocal.Contains(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_svg"))
                {
                    List<string> cacheToLocal = Config.sharedConfig.cacheToLocal;
                    cacheToLocal.Add(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_svg");
                    Config.sharedConfig.cacheToLocal = cacheToLocal;
                    File.WriteAllText(Application.persistentDataPath + "/" + Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_svg.text", www.text);
                }
                //1. 导入.SVG件，并获取所需SceneInfo信息
                TextReader textReader = new StringReader(svgText);
                var si = SVGParser.ImportSVG(textReader, 0f, 1f, 0, 0, false);//获取scene class的scene data
                // 2. Tessellate Scene填充几何
                VectorUtils.TessellationOptions vto = new VectorUtils.TessellationOptions() { StepDistance = 1f, SamplingStepSize = 1f };
                List<Geometry> lg = VectorUtils.TessellateScene(si.Scene, vto);//把scene内的VectorUtils.orgnafill的图元内部放到geometry容器内取

                int nFill = 0;
                int nNoFill = 0;
                paths = new List<Geometry>();
                List<Geometry> regions = new List<Geometry>();
                GeoDict = new Dictionary<Color32, Geometry>();
                //分组色系
                foreach (Geometry geom in lg)
                {
                    // Geometry with no fill, or filled pure black, is outline and goes to the
                    // mesh; any other fill is a region.
                    if (geom.Fill == null || geom.Color == Color.black)//判断几何图像元素是否有填充与是否有颜色
                    {
                        nNoFill++;
                        paths.Add(geom);
                    }
                    else
                    {
                        //如果没有同色
                        if (!GeoDict.ContainsKey(geom.Color))
                        {
                            // The first shape of a color keeps that color and starts its family,
                            // with itself as parent.
                            nFill++;
                            GeoDict.Add(geom.Color, geom);
                            regions.Add(geom);
                            //进行色系生成
                            List<Color> c = new List<Color>();
                            c.Add(geom.Color);
                            ColorFamilay.Add(geom.Color, c);
                            ColorParent.Add(geom.Color, geom.Color);
                        }
                        //如果有同色
                        else
                        {
                            Color32 color32 = geom.Color;
                            //在DIC中的key是本色
                            Color32 curColor32 = color32;//保存相同颜色对象初始的的颜色值
                            // Later shapes of an already seen color get a slightly shifted color,
                            // found by trying offsets until one is not yet a key of ColorParent.
                            // num starts at the family size, so the first try for a color's second
                            // shape uses num 1.
                            int num = ColorFamilay[geom.Color].Count;
                            //如果在颜色列表中找到了这个颜色，就继续增加颜色，直到没有这个颜色
                            while (ColorParent.ContainsKey(curColor32))
                            {
                                // The low 15 bits of num are dealt out in turn to red, green and
                                // blue, each getting an offset from 0 to 31: bits 0,3,6,9,12 build
                                // red, bits 1,4,7,10,13 green, and bits 2,5,8,11,14 blue. num 1
                                // gives (1,0,0), 2 gives (0,1,0), 3 gives (1,1,0) and 8 gives
                                // (2,0,0).
                                int add_r = ((num >> 12) & 1) * 16 + ((num >> 9) & 1) * 8 + ((num >> 6) & 1) * 4 + ((num >> 3) & 1) * 2 + (num & 1);
                                int add_g = ((num >> 13) & 1) * 16 + ((num >> 10) & 1) * 8 + ((num >> 7) & 1) * 4 + ((num >> 4) & 1) * 2 + ((num >> 1) & 1);
                                int add_b = ((num >> 14) & 1) * 16 + ((num >> 11) & 1) * 8 + ((num >> 8) & 1) * 4 + ((num >> 5) & 1) * 2 + ((num >> 2) & 1);
                                byte r, g, b, a;
                                // Channels above 128 move down and the rest move up, so the result
                                // stays within 0 to 255. For example, red 200 with offset 1
                                // becomes 199, and red 50 becomes 51.
                                r = (byte)(color32.r > 128 ? color32.r - add_r : color32.r + add_r);
                                g = (byte)(color32.g > 128 ? color32.g - add_g : color32.g + add_g);
                                b = (byte)(color32.b > 128 ? color32.b - add_b : color32.b + add_b);
                                a = 255;
                                curColor32 = new Color32(r, g, b, a);//没发现同色值则赋予curcolor32一个偏移颜色
                                num = num + 1;//系数加1
                            }
                            // The shape is recolored to the shifted value, which becomes its
                            // GeoDict key and joins the family of the original color with that
                            // color as parent.
                            geom.Color = curColor32;
                            regions.Add(geom);
                            GeoDict.Add(geom.Color, geom);//将偏移颜色添加到与颜色对应DIC里面
                            ColorFamilay[color32].Add(curColor32);
                            ColorParent.Add(curColor32, color32);
                        }
                    }
                }
                // Only the outlines are meshed here.
                VectorUtils.FillMesh(meshFilter.mesh, paths, 1f);
                // The mesh's origin is at its top-left, so it is shifted by half the picture to
                // centre it, once InitPicture has set Width and Height.
                yield return new WaitUntil(() => loadHistory == true);
                meshFilter.gameObject.transform.localPosition = new Vector3(-(Config.sharedConfig.Width / 2), Config.sharedConfig.Height / 2, 0);

                // A new picture has no history to load, so InitHistory exits and Loading is hidden
                // here instead.
                if (Config.sharedConfig.isNewTexture == true)
                {
                    Loading.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Once InitPicture is done, loads the last saved painting for this picture and
        /// historyIndex from persistentDataPath as a layer under HistoryBack and pushes it onto the
        /// undo stack. New pictures skip this step, and a missing file is only logged. In both
        /// cases Loading is hidden at the end.
        /// </summary>
        IEnumerator InitHistory()
        {
            yield return new WaitUntil(() => loadHistory == true);
            if (Config.sharedConfig.isNewTexture == true)
            { yield break; }

            string URL = "file:///" + Application.persistentDataPath + "/" + Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_history_" + Config.sharedConfig.historyIndex + ".png";
            WWW www = new WWW(URL);
            yield return www;
            //WWW请求没成功，texture没拿到，会报错
            if (www.texture == null || !string.IsNullOrEmpty(www.error))
            { Debug.Log("无历史记录"); }
            else
            {
                Texture2D ImageTexture = www.texture;
                ImageTexture.filterMode = FilterMode.Point;
                // The layer is cloned from FillingTemplate and sized to the picture; currentOrder
                // is advanced as for any pushed layer.
                GameObject NewImageElement = Instantiate(FillingTemplate.gameObject, HistoryBack.transform);
                NewImageElement.GetComponent<Image>().sprite = Sprite.Create(ImageTexture, new Rect(0.0f, 0.0f, ImageTexture.width, ImageTexture.height), Vector2.zero);//把图层的图像
                NewImageElement.name = "HistoryImage";

                NewImageElement.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(Config.sharedConfig.Width, Config.sharedConfig.Height);
                currentOrder++;
                HistoryOperations.Add(NewImageElement);
            }
            www.Dispose();
            Loading.SetActive(false);
        }
        /// <summary>
        /// Sets the paint color from the Image color of the given button; fills and new strokes
        /// read Config.sharedConfig.currentColor when they start.
        /// </summary>
        public void OnColorSelected(GameObject sender)
        {
            Config.sharedConfig.currentColor = sender.GetComponent<Image>().color;
        }

        /// <summary>
        /// Switches mode by enum name; a name that is not a GameMode member makes Enum.Parse throw.
        /// Sticker shows the sticker wheel, Magic hides both wheels and the pointer and shows its
        /// background, and every other mode shows the color wheel.
        /// </summary>
        public void OnSelectMode(string gameMode)
        {
            Config.sharedConfig.Mode = (GameMode)Enum.Parse(typeof(GameMode), gameMode);
            if (Config.sharedConfig.Mode == GameMode.Sticker)
            {
                colorSelectPanel.SetActive(false);
                stickSelectPanel.SetActive(true);
                pointer.SetActive(true);
                magicModeBG.SetActive(false);
            }
            else if (Config.sharedConfig.Mode == GameMode.Magic)
            {
                colorSelectPanel.SetActive(false);
                stickSelectPanel.SetActive(false);
                pointer.SetActive(false);
                magicModeBG.SetActive(true);
            }
            else
            {
                colorSelectPanel.SetActive(true);
                stickSelectPanel.SetActive(false);
                pointer.SetActive(true);
                magicModeBG.SetActive(false);
            }
            SoundManager.instance.PlayBtnSound();
        }

        /// <summary>
        /// Destroys every layer in the undo stack and every child of HistoryBack, then resets the
        /// order to 10. A destroyed fill panel compares equal to null in Unity, so the next tap
        /// starts a new one.
        /// </summary>
        public void ClearAll()
        {
            Debug.Log("清除所有的线条... 共计" + HistoryOperations.Count);
            foreach (GameObject item in HistoryOperations)
            {
                Destroy(item);
            }
            HistoryOperations.Clear();
            currentOrder = 10;
            for (int i = 0; i < HistoryBack.transform.childCount; i++)
            {
                Transform childTrans = HistoryBack.transform.GetChild(i);
                Destroy(childTrans.gameObject);
            }
            // Destroy takes effect only at the end of the frame, so the children are detached now
            // to leave HistoryBack empty at once.
            HistoryBack.transform.DetachChildren();
            SoundManager.instance.PlayBtnSound();
        }

        /// <summary>
        /// Undoes the most recent layer, whether a fill layer, a stroke or the loaded history
        /// image, and gives back its sorting order. With an empty stack it only plays the sound.
        /// </summary>
        public void ClearLastOne()
        {
            Debug.Log("清除上一条线");
            if (HistoryOperations.Count > 0)
            {
                Destroy(HistoryOperations[HistoryOperations.Count - 1]);
                HistoryOperations.Remove(HistoryOperations[HistoryOperations.Count - 1]);
                currentOrder--;
            }
            SoundManager.instance.PlayBtnSound();

        }

        /// <summary>
        /// Button zoom: doubles or halves the scale within the limits, then clamps the position so
        /// a zoomed-in picture can move only by half its extra size. With Width 1024, minScale 0.5
        /// and scale 1, deltaX is 512 - 256 = 256, so x stays within originalPos.x ± 256. At
        /// minScale the range is zero and the picture snaps home.
        /// </summary>
        public void Zoom(bool isZoomIn)
        {
            // Saved first so onScaleUpdated can rescale stroke widths by the change.
            originalScale = scale;
            if (isZoomIn)
                scale *= 2f;
            else
                scale *= 0.5f;
            if (scale < minScale) scale = minScale;
            if (scale > maxScale) scale = maxScale;

            onScaleUpdated();
            float xOffset = ImageScaler.transform.localPosition.x;
            float yOffset = ImageScaler.transform.localPosition.y;
            float deltaX = Config.sharedConfig.Width * scale / 2f - Config.sharedConfig.Width * minScale / 2f;
            float deltaY = Config.sharedConfig.Height * scale / 2f - Config.sharedConfig.Height * minScale / 2f;

            ImageScaler.transform.localPosition = new Vector3(Mathf.Clamp(xOffset, originalPos.x - deltaX, originalPos.x + deltaX), Mathf.Clamp(yOffset, originalPos.y - deltaY, originalPos.y + deltaY), 0);
            onPositionUpdated();

        }

        /// <summary>
        /// Applies scale to ImageScaler. For each stroke in history it updates the shader _scale
        /// and multiplies the width by scale / originalScale, so going from 0.5 to 1 turns width 10
        /// into 20. The templates get only the new _scale, and their widths stay as they are.
        /// </summary>
        public void onScaleUpdated()
        {
            ImageScaler.transform.localScale = new Vector3(scale, scale, scale);
            foreach (GameObject item in HistoryOperations)
            {
                LineRenderer lr = item.GetComponent<LineRenderer>();
                if (lr != null)
                {
                    lr.material.SetFloat("_scale", scale * Screen.width * 1f / 540.0f);
                    lr.startWidth = lr.endWidth = lr.startWidth * (scale / originalScale);
                }
            }
            AssistedLineTemplate.material.SetFloat("_scale", scale * Screen.width * 1f / 540.0f);
            MagicLineTemplate.material.SetFloat("_scale", scale * Screen.width * 1f / 540.0f);
        }

        /// <summary>
        /// Converts ImageScaler's local position to screen pixels, scaled by Screen.width / 540 and
        /// shifted by offsets from the Canvas position, and hands the result to the stroke and
        /// template shaders as _xOffset and _yOffset. On a 1080 by 1920 screen with the Canvas at
        /// (540, 960), xScale is 2, widthOffset 0 and heightOffset 1920, so local (0, 100) gives
        /// (0, 2120).
        /// </summary>
        public void onPositionUpdated()
        {
            float heightOffset = Screen.height - (Screen.height - Canvas.transform.position.y * 2) / 2.0f;
            float widthOffset = (Screen.width - Canvas.transform.position.x * 2) / 2.0f;
            float xScale = Screen.width * 1f / 540.0f;
            float yScale = xScale;
            float x = ImageScaler.transform.localPosition.x * xScale + widthOffset;
            float y = ImageScaler.transform.localPosition.y * yScale + heightOffset;

            foreach (GameObject item in HistoryOperations)
            {
                LineRenderer lr = item.GetComponent<LineRenderer>();
                if (lr != null)
                {
                    lr.material.SetFloat("_xOffset", x);
                    lr.material.SetFloat("_yOffset", y);
                }
            }
            AssistedLineTemplate.material.SetFloat("_xOffset", x);
            AssistedLineTemplate.material.SetFloat("_yOffset", y);
            MagicLineTemplate.material.SetFloat("_xOffset", x);
            MagicLineTemplate.material.SetFloat("_yOffset", y);
        }
        /// <summary>
        /// Maps the slider value to a width of 1 plus 30 times that value, so 0 gives 1 and 0.5
        /// gives 16. It shows the whole part and applies the width to all three templates; strokes
        /// already drawn keep their width.
        /// </summary>
        public void UpdateLineWidth()
        {
            Config.sharedConfig.lineWidth = 1 + lineWidthSlider.value * 30;

            Debug.Log("Line Width = " + Config.sharedConfig.lineWidth);
            lineWidthText.text = ((int)Config.sharedConfig.lineWidth).ToString();
            AssistedLineTemplate.startWidth = AssistedLineTemplate.endWidth = Config.sharedConfig.lineWidth;
            FreeLineTemplate.startWidth = FreeLineTemplate.endWidth = Config.sharedConfig.lineWidth;
            MagicLineTemplate.startWidth = MagicLineTemplate.endWidth = Config.sharedConfig.lineWidth;
        }
        //切换笔刷
        public void UpdateBrush()
        {
            // Each call moves to the next brush in the cycle solid, crayon, water color, paint and
            // back to solid, updates the label and sets the free-line template's texture. A type
            // outside these four leaves the solid texture. Each free stroke copies the template
            // material when it starts, so only later strokes change.
            Texture2D newTexture = solidTexture;
            switch (Config.sharedConfig.brushType)
            {
                case BrushType.solid:
                    Config.sharedConfig.brushType = BrushType.crayon;
                    burshText.text = "蜡笔";
                    newTexture = this.crayonTexture;
                    break;
                case BrushType.crayon:
                    Config.sharedConfig.brushType = BrushType.waterColor;
                    burshText.text = "水彩笔";
                    newTexture = this.waterColorTexture;
                    break;
                case BrushType.waterColor:
                    Config.sharedConfig.brushType = BrushType.paint;
                    burshText.text = "刷子";
                    newTexture = this.paintTexture;
                    break;
                case BrushType.paint:
                    Config.sharedConfig.brushType = BrushType.solid;
                    burshText.text = "画笔";
                    newTexture = this.solidTexture;
                    break;
                default:
                    break;
            }
            FreeLineTemplate.material.mainTexture = newTexture;
        }

        /// <summary>
        /// Rounds seconds up to the next multiple of 20: 45.3 gives remainder 5 and becomes (2 + 1)
        /// × 20 = 60. The remainder is taken from the whole seconds, so 40.7 counts as a multiple
        /// and the cast returns 40; 0 stays 0.
        /// </summary>
        private int RoundUpToTwenty(double seconds)
        {
            int remainder = (int)seconds % 20;
            double rounded;
            if (remainder == 0)
            {
                rounded = seconds;
            }
            else
            {
                rounded = (Math.Floor(seconds / 20) + 1) * 20;
            }
            return (int)rounded;
        }
        /// <summary>
        /// Reports the time spent on this screen, rounded up to 20 seconds and sent as a TimeSpan
        /// string such as 00:01:00, along with the mode in use, then replaces the scene with
        /// MainMenu.
        /// </summary>
        public void BackToMainMenu()
        {
            Config.sharedConfig.isPenAndStickerLoaded = false;
            SoundManager.instance.PlayBtnSound();
            TimeSpan usageTime = (DateTime.Now - entryTime);
            usageTime = new TimeSpan(0, 0, RoundUpToTwenty(usageTime.TotalSeconds));
            Analytics.Event("paintingTime", usageTime.ToString());
            Analytics.Event("backToMenu", Config.sharedConfig.Mode.ToString());
            SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
        }

        /// <summary>
        /// The show and hide handlers keep the two pop-up flags in step with the animations for the
        /// Escape key.
        /// </summary>
        public void ShowMessagePop()
        {
            isMessagePopShow = true;
            SoundManager.instance.PlayPop();
            Analytics.Event("backBtn");
            popAnimator.Play("showMessagePop");
        }
        public void HideMessagePop()
        {
            isMessagePopShow = false;
            SoundManager.instance.PlayPop();
            popAnimator.Play("hideMessagePop");
        }
        /// <summary>
        /// The save pop-up's animation is started by ScreenShot once the capture is ready, not
        /// here.
        /// </summary>
        public void ShowSavePicturePop()
        {
            isSavePicturePopShow = true;
            SoundManager.instance.PlayPop();
            Analytics.Event("doneBtn");
            ShotImage();
        }
        public void HideSavePicturePop()
        {
            isSavePicturePopShow = false;
            SoundManager.instance.PlayPop();
            popAnimator.Play("hideSavePicturePop");
        }

        /// <summary>
        /// One pinch step from the previous finger positions p0a, p0b to the current p1a, p1b. The
        /// scale changes by the ratio of the finger distances, clamped to the limits. With three or
        /// more touches it does nothing.
        /// </summary>
        public void HandleMTScale(Vector2 p0a, Vector2 p0b, Vector2 p1a, Vector2 p1b)
        {
            // <3查看的多点触控
            if (Input.touchCount >= 3)
                return;
            //计算距离
            float ratio = (p1a - p1b).magnitude / (p0a - p0b).magnitude;
            float newscale = scale * ratio;

            if (newscale < minScale) newscale = minScale;
            if (newscale > maxScale) newscale = maxScale;

            // Recomputed after clamping so the position shift below uses the zoom change actually
            // applied; scale 5 with maxScale 5.4 and a pinch ratio of 2 gives 5.4 and a ratio of
            // 1.08.
            ratio = newscale / scale;

            ImageScaler.transform.localScale = new Vector3(newscale, newscale, 0);
            scale = ImageScaler.transform.localScale.x;
            onScaleUpdated();

            //伸展
            Vector2 localP1a;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.transform as RectTransform, p1a, Camera.main, out localP1a);
            Vector2 localP0a;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.transform as RectTransform, p0a, Camera.main, out localP0a);
            // Moves the picture so the point that was under the first finger stays under it: the
            // anchor's offset from the old finger spot is scaled by the ratio and laid off from
            // the new spot. Anchor (0,0), old finger (100,0), new finger (120,0) and ratio 2 give
            // anchor (-80,0).
            Vector2 subjectP0p = (ImageScaler.transform as RectTransform).anchoredPosition;
            // 如果想要以任意位置为中点，修改这里就好（把localP1a）修改成想要的坐标（本地坐标）
            Vector2 newAnchoredPos = localP1a - (localP0a - subjectP0p) * ratio;
            (ImageScaler.transform as RectTransform).anchoredPosition = newAnchoredPos;
            onPositionUpdated();
        }

        /// <summary>
        /// Each frame, runs the pinch while two fingers are down after OnPointerDown has seen the
        /// second one, storing the positions for the next frame's ratio. It also handles Escape and
        /// keeps the sticker layer matched to the picture.
        /// </summary>
        void Update()
        {
            if (Input.touchCount == 2 && twoFingerDrag)
            {
                // <3查看的多点触控
                if (Input.touchCount >= 3)
                    return;
                oneFingerDrag = false;
                // Set before HandleMTScale so onScaleUpdated rescales strokes by this frame's
                // change only.
                this.originalScale = this.scale;
                Vector2 p1a;
                Vector2 p1b;
                p1a = Input.GetTouch(0).position;
                p1b = Input.GetTouch(1).position;
                HandleMTScale(p0a, p0b, p1a, p1b);
                p0a = p1a;
                p0b = p1b;
            }
            //返回快捷键监听
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape closes the save pop-up first, otherwise the message pop-up, and opens the
                // message pop-up when neither is shown.
                if (isSavePicturePopShow == true)
                {
                    HideSavePicturePop();
                }
                else if (isMessagePopShow == true)
                {
                    HideMessagePop();
                }
                else
                {
                    ShowMessagePop();
                }
            }
            //解决sticker、sticks放大缩小不同步问题
            stickersHolder.GetComponent<RectTransform>().localScale = new Vector3(scale / (512.0f / Config.sharedConfig.Width), scale / (512.0f / Config.sharedConfig.Height));
            // The scale set above is scale × Width / 512 on x and scale × Height / 512 on y, which
            // is 1 at the starting zoom on taller screens, for example Width 1024 with scale 0.5.
            // Here the layer takes ImageScaler's world position each frame.
            stickersHolder.GetComponent<RectTransform>().position = new Vector3(ImageScaler.transform.position.x, ImageScaler.transform.position.y);
        }
        /// <summary>
        /// Area of the screen that is cropped out as the saved picture.
        /// </summary>
        [SerializeField] public RectTransform UIRect;             // UI区域
        private Texture2D screenShot;
        private Texture2D textureToSave;

        /// <summary>
        /// Reused buffer for GetWorldCorners, which fills it bottom-left, top-left, top-right,
        /// bottom-right.
        /// </summary>
        private Vector3[] fourCornersArray = new Vector3[4];
        /// <summary>
        /// With at least one layer drawn, returns the picture to its home position and starting
        /// zoom, pushes that to the shaders and starts the capture. With no layers nothing happens
        /// and no pop-up is shown.
        /// </summary>
        public void ShotImage()
        {
            //历史操作为0的时候什么都不做
            if (HistoryOperations.Count > 0)
            {
                ImageScaler.transform.localPosition = originalPos;
                // The old scale is kept so onScaleUpdated shrinks stroke widths by minScale / old
                // scale.
                originalScale = scale;
                ImageScaler.transform.localScale = new Vector3(minScale, minScale, 1f);
                scale = minScale;
                onPositionUpdated();
                onScaleUpdated();
                StartCoroutine(ScreenShot());
            }
        }
        /// <summary>
        /// Waits for the end of the frame so the reset view has been drawn, then renders the main
        /// camera into a screen-size render texture and reads UIRect's screen rectangle into an RGB
        /// texture. The rectangle starts at the bottom-left corner, takes its width from the
        /// top-right corner and its height from the top-left corner. The line art saved as
        /// _line.png is loaded for the overlay; if it is missing this is only logged, and the
        /// pop-up still shows the capture.
        /// </summary>
        private IEnumerator ScreenShot()
        {
            yield return new WaitForEndOfFrame();
            Rect rect = new Rect();
            UIRect.transform.GetComponent<RectTransform>().GetWorldCorners(fourCornersArray);
            Vector2 rectPos = new Vector2(Camera.main.WorldToScreenPoint(fourCornersArray[0]).x, Camera.main.WorldToScreenPoint(fourCornersArray[0]).y);
            Vector2 rectSize = new Vector2(Camera.main.WorldToScreenPoint(fourCornersArray[2]).x - Camera.main.WorldToScreenPoint(fourCornersArray[0]).x, Camera.main.WorldToScreenPoint(fourCornersArray[1]).y - Camera.main.WorldToScreenPoint(fourCornersArray[0]).y);
            rect.position = rectPos;
            rect.size = rectSize;
            RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);
            Camera camera = GameObject.Find("Main Camera").GetComponent<Camera>();
            camera.targetTexture = rt;
            camera.Render();
            RenderTexture.active = rt;
            screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            screenShot.ReadPixels(rect, 0, 0);
            screenShot.Apply();
            // The target and active texture are reset before the render texture is destroyed, so
            // the camera draws to the screen again.
            camera.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);
            string textureUrl = "file:///" + Application.persistentDataPath + "/" + Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_line.png";
            using (WWW www = new WWW(textureUrl))
            {
                yield return www;
                //WWW请求没成功，texture没拿到，会报错
                if (www.texture == null || !string.IsNullOrEmpty(www.error))
                { Debug.Log("加载line失败"); }
                else
                {
                    popAnimator.gameObject.transform.Find("SavePicturePop/bg/RawImage/line").GetComponent<RawImage>().texture = www.texture;
                }
            }
            popAnimator.gameObject.transform.Find("SavePicturePop/bg/RawImage").GetComponent<RawImage>().texture = screenShot;
            popAnimator.Play("showSavePicturePop");
        }

        /// <summary>
        /// Writes the capture as a PNG to the history file that InitHistory reads for this picture
        /// and historyIndex, registering the name in HistoryImages and the index once. It then
        /// flags the save, closes the pop-up and returns to the menu. Without a capture it returns
        /// at once.
        /// </summary>
        public void SaveImage()
        {
            //screenShot获取失败，界面卡死
            if (screenShot == null) return;
            byte[] bytes = screenShot.EncodeToPNG();
            if (!Config.sharedConfig.HistoryImages.Contains(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_" + Config.sharedConfig.historyIndex))
            {
                List<string> historyImages = Config.sharedConfig.HistoryImages;
                historyImages.Add(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_" + Config.sharedConfig.historyIndex);
                Config.sharedConfig.HistoryImages = historyImages;
                Config.sharedConfig.SetHistoryIndex(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName, Config.sharedConfig.historyIndex);
            }
            File.WriteAllBytes(Application.persistentDataPath + "/" + Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_history_" + Config.sharedConfig.historyIndex + ".png", bytes);
            Debug.Log("保存历史记录");
            Config.sharedConfig.isSaveNewTexture = true;
            HideSavePicturePop();
            BackToMainMenu();
        }

        /// <summary>
        /// twoFingerDrag is raised when the second pointer goes down and gates the pinch in Update.
        /// oneFingerDrag gates drawing and panning and is cleared once a pinch runs. p0a and p0b
        /// hold the previous frame's finger positions.
        /// </summary>
        bool twoFingerDrag = false;
        bool oneFingerDrag = false;
        Vector2 p0a;
        Vector2 p0b;

        Vector2 pointerDownPos;
        Vector2 pointerUpPos;
        /// <summary>
        /// Records the press in world space for the tap test and the scaler position for panning;
        /// when pointer 1 goes down, the two touch positions seed the pinch.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            oneFingerDrag = true;
            pointerDownPos = Camera.main.ScreenToWorldPoint(eventData.position);
            imageScalerBeginDragPos = ImageScaler.transform.localPosition;//拖拽UI位置
            if (eventData.pointerId == 1)
            {
                twoFingerDrag = true;
                p0a = Input.GetTouch(0).position;
                p0b = Input.GetTouch(1).position;
                towFingerMidPos = 
                new Vector2((Input.GetTouch(0).position.x + Input.GetTouch(1).position.x) / 2,
                                (Input.GetTouch(0).position.y + Input.GetTouch(1).position.y) / 2);
               
                //获取两指相对画布的位置放
                Vector2 subjectP0p;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.transform as RectTransform, towFingerMidPos, Camera.main, out subjectP0p);

                twoFingerDragOffset = ((ImageScaler.transform as RectTransform).anchoredPosition - subjectP0p)/ImageScaler.transform.localScale.x;
            }
            // Any finger other than the first ends the stroke in progress and records it in
            // history, so a pinch does not keep drawing; OnDrag starts a new one if the first
            // finger still draws.
            if (eventData.pointerId > 0)
            {
                if (currentLineRenderer != null)
                {
                    HistoryOperations.Add(currentLineRenderer.gameObject);
                    currentOrder++;
                }
                currentLineRenderer = null;
                isDrawingLine = false;
            }
        }
        /// <summary>
        /// Ends any pinch or drag. In Fill mode, a release of pointer 0 within 15 world units of
        /// where it went down counts as a tap and fills. Outside Fill mode, lifting pointer 1 snaps
        /// the position into range, as Zoom does.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            twoFingerDrag = false;
            oneFingerDrag = false;
            pointerUpPos = Camera.main.ScreenToWorldPoint(eventData.position);
            if (Config.sharedConfig.Mode == GameMode.Fill)
            {
                if (eventData.pointerId != 0) return;

                if (Vector2.Distance(pointerDownPos, pointerUpPos) < 15f)
                {
                    //把屏幕坐标（世界坐标）转换到图片坐标
                    int i = (int)((pointerUpPos.x / Canvas.transform.localScale.x - Canvas.transform.position.x - ImageScaler.transform.localPosition.x) / scale + Config.sharedConfig.Width / 2);
                    // Converts the screen point to a pixel: it undoes the Canvas scale and
                    // position and the picture offset, divides by the zoom, then adds half the
                    // size because the scaler is centered. A point level with the center at scale
                    // 0.5 and Width 1024 gives i 512. j counts from the bottom row, matching
                    // GetPixels32.
                    int j = (int)((pointerUpPos.y / Canvas.transform.localScale.y - Canvas.transform.position.y - ImageScaler.transform.localPosition.y) / scale + Config.sharedConfig.Height / 2);
                    // Taps outside the picture are ignored.
                    if (i < 0 || i >= Config.sharedConfig.Width || j < 0 || j >= Config.sharedConfig.Height) return;
                    Color32 fillColor = colors[i + j * Config.sharedConfig.Width];

                    //判断颜色为空
                    if (fillColor.a <= 1 && fillColor.r <= 1 && fillColor.g <= 1 && fillColor.b <= 1)
                        Debug.Log("你选中的颜色是透明色");
                    //判断跳过黑色
                    else if (fillColor.a == 255 && fillColor.r == 0 && fillColor.g == 0 && fillColor.b == 0)
                    {
                        // Black is the line art, so a tap on a line fills nothing.
                        Debug.Log("你选中的颜色是黑色");
                        return;
                    }

                    // A new layer is made when none exists, when another layer has been pushed
                    // since this one (its order is below currentOrder - 1), or when it already
                    // holds maxFillPerImage fills. A panel at order 10 leaves currentOrder at 11
                    // and is reused; after a stroke takes 11 and currentOrder becomes 12, the next
                    // tap makes a new panel.
                    if (currentFillingPanel == null || currentFillingPanel.gameObject.GetComponent<Canvas>().sortingOrder < (currentOrder - 1) || nFillingColor >= Config.sharedConfig.maxFillPerImage)
                    {
                        GameObject NewImageElement = Instantiate(FillingTemplate.gameObject, HistoryBack.gameObject.transform);
                        currentFillingPanel = NewImageElement.GetComponent<Image>();
                        currentFillingPanel.sprite = Sprite.Create(new Texture2D(Config.sharedConfig.Width, Config.sharedConfig.Height), new Rect(0.0f, 0.0f, Config.sharedConfig.Width, Config.sharedConfig.Height), new Vector2(0.0f, 0.0f));
                        currentFillingPanel.gameObject.GetComponent<Canvas>().sortingOrder = currentOrder;
                        currentOrder++;
                        nFillingColor = 0;
                        Color32 clearColor = Color.clear;
                        // The shared buffer is cleared so the new layer holds only its own fills;
                        // earlier layers keep theirs in their own textures.
                        for (int k = 0; k < FillingColors.Length; k++)
                        {
                            FillingColors[k] = clearColor;
                        }

                        HistoryOperations.Add(currentFillingPanel.gameObject);
                    }

                    // Every pixel with exactly the tapped color is painted wherever it lies, so
                    // separate areas sharing one color fill together in a single tap.
                    Color32 fillingColor = Config.sharedConfig.currentColor;
                    //图片填充，它根据图片所有区域去判断相同区域
                    for (int k = 0; k < FillingColors.Length; k++)
                    {
                        Color32 color = colors[k];
                        if (color.r == fillColor.r && color.b == fillColor.b && color.g == fillColor.g && color.a == fillColor.a)
                        {
                            FillingColors[k] = fillingColor;
                            HistoryColors[k] = fillingColor;
                        }
                    }
                    // The whole buffer is uploaded, so the layer shows every fill made into it.
                    currentFillingPanel.sprite.texture.SetPixels32(FillingColors);
                    currentFillingPanel.sprite.texture.Apply();
                    nFillingColor++;

                    SoundManager.instance.GamePlayCilck();
                }
            }
            //双指缩放
            else if (eventData.pointerId == 1)
            {
                // Same clamp as in Zoom and OnEndDrag, keeping the picture within half its extra
                // size of home.
                float xOffset = ImageScaler.transform.localPosition.x;
                float yOffset = ImageScaler.transform.localPosition.y;
                float deltaX = Config.sharedConfig.Width * scale / 2f - Config.sharedConfig.Width * minScale / 2f;
                float deltaY = Config.sharedConfig.Height * scale / 2f - Config.sharedConfig.Height * minScale / 2f;

                ImageScaler.transform.localPosition = new Vector3(Mathf.Clamp(xOffset, originalPos.x - deltaX, originalPos.x + deltaX), Mathf.Clamp(yOffset, originalPos.y - deltaY, originalPos.y + deltaY), 0);
                onPositionUpdated();
            }
        }

        Vector2 beginDragPos;
        Vector2 onDragPos;
        Vector2 pathPos;
        Vector2 imageScalerBeginDragPos; //image scaler原始位置
        Vector2 twoFingerDragOffset;
        Vector2 towFingerMidPos;

        /// <summary>
        /// Starts a pan in Fill mode or a new stroke in the drawing modes, only for pointer 0 and
        /// only while no pinch has taken over. Each stroke is a copy of its template with its own
        /// material, so per-stroke shader values leave the template unchanged.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            beginDragPos = Camera.main.ScreenToWorldPoint(eventData.position);
            //是一根手指
            if (!oneFingerDrag) return;
            //是手选中的那根手指
            if (eventData.pointerId != 0) return;

            isDrawingLine = true;
            //是第一种模式
            if (Config.sharedConfig.Mode == GameMode.Fill)
            {
                imageScalerBeginDragPos = ImageScaler.transform.localPosition;

            }
            //绘画坐标的转换，
            else if (Config.sharedConfig.Mode == GameMode.FreeDraw)
            {
                GameObject obj = Instantiate(FreeLineTemplate.gameObject);
                obj.transform.parent = HistoryBack.transform;
                currentLineRenderer = obj.GetComponent<LineRenderer>();
                currentLineRenderer.material = new Material(FreeLineTemplate.material);
            }
            else if (Config.sharedConfig.Mode == GameMode.Magic)
            {
                // Magic strokes get the color picture as their texture.
                GameObject obj = Instantiate(MagicLineTemplate.gameObject);
                obj.transform.parent = HistoryBack.transform;
                currentLineRenderer = obj.GetComponent<LineRenderer>();
                currentLineRenderer.material = new Material(MagicLineTemplate.material);
                currentLineRenderer.material.SetTexture("_MainTex", ImageTexture);
            } else if (Config.sharedConfig.Mode == GameMode.Assisted)
            {
                // Assisted strokes sample the picture pixel at the start point, using the same
                // conversion as a fill tap. Black or white refuses the stroke; any other color is
                // passed as _Color, with the chosen paint as _NewColor.
                int i = (int)((beginDragPos.x / Canvas.transform.localScale.x - Canvas.transform.position.x - ImageScaler.transform.localPosition.x) / scale + Config.sharedConfig.Width / 2);
                int j = (int)((beginDragPos.y / Canvas.transform.localScale.y - Canvas.transform.position.y - ImageScaler.transform.localPosition.y) / scale + Config.sharedConfig.Height / 2);
                // A start outside the picture is refused, as a fill tap is.
                if (i < 0 || i >= Config.sharedConfig.Width || j < 0 || j >= Config.sharedConfig.Height)
                {
                    isDrawingLine = false;
                    return;
                }
                Color currentColor = colors[i + j * Config.sharedConfig.Width];
                if (currentColor == Color.black || currentColor == Color.white)
                {
                    isDrawingLine = false;
                    return;
                }
                GameObject obj = Instantiate(AssistedLineTemplate.gameObject);
                obj.transform.parent = HistoryBack.transform;
                currentLineRenderer = obj.GetComponent<LineRenderer>();
                currentLineRenderer.material = new Material(AssistedLineTemplate.material);
                currentLineRenderer.material.SetTexture("_MainTex", ImageTexture);
                currentLineRenderer.material.SetColor("_Color", currentColor);
                currentLineRenderer.material.SetColor("_NewColor", Config.sharedConfig.currentColor);
            }

            // Common stroke start: sorting order currentOrder, the chosen color, and a fresh Path
            // holding the start point. currentOrder is raised only when the stroke is pushed at
            // its end.
            if (Config.sharedConfig.Mode == GameMode.FreeDraw
                    || Config.sharedConfig.Mode == GameMode.Magic
                    || Config.sharedConfig.Mode == GameMode.Assisted)
            {
                currentLineRenderer.GetComponent<Renderer>().sortingOrder=currentOrder;
                currentLineRenderer.startColor = Config.sharedConfig.currentColor;
                currentLineRenderer.endColor = Config.sharedConfig.currentColor;
                currentLineRenderer.positionCount = 1;
                currentLineRenderer.SetPositions(new Vector3[1] { beginDragPos });
                pathPos = beginDragPos;
                path = new Path();
                path.AddPoint(beginDragPos);
            }
        }

        /// <summary>
        /// In Fill mode, moves the picture by the finger's world movement since the drag start,
        /// only while one touch is down. In the drawing modes, extends the current stroke.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (Config.sharedConfig.Mode == GameMode.Sticker)
            {
                return;
            }
            if (!oneFingerDrag) return;
            onDragPos = Camera.main.ScreenToWorldPoint(eventData.position);
            if (eventData.pointerId != 0) return;
            //点击模式后拖拽
            if (Config.sharedConfig.Mode == GameMode.Fill)
            {
                if (twoFingerDrag) return;
                if (Input.touchCount >1 ) {
                    return;
                }
                float xOffset = onDragPos.x - beginDragPos.x + imageScalerBeginDragPos.x;
                float yOffset = onDragPos.y - beginDragPos.y + imageScalerBeginDragPos.y;

                ImageScaler.transform.localPosition = new Vector3(xOffset, yOffset, 0);
                onPositionUpdated();
            }
            else
            {
                if (Config.sharedConfig.Mode == GameMode.Sticker)
                {
                    return;
                }
                // After a second finger has ended the stroke in OnPointerDown, the next drag event
                // restarts drawing. OnEndDrag runs with the flag set but no stroke, so it pushes
                // nothing, and OnBeginDrag starts a new stroke at the finger's current spot.
                if (!isDrawingLine)
                {
                    isDrawingLine = true;
                    OnEndDrag(eventData);
                    OnBeginDrag(eventData);
                    return;
                }
                // A point is added only when it lies farther than minPointDistance from the last
                // one added, and the whole path is then sent to the renderer again.
                if ((onDragPos - pathPos).magnitude > Config.sharedConfig.minPointDistance)
                {
                    path.AddPoint(onDragPos);
                    currentLineRenderer.positionCount = path.GetPointsCount();
                    currentLineRenderer.SetPositions(path.GetPositions());
                    pathPos = onDragPos;
                }
            }
        }

        /// <summary>
        /// Handles pointer 0 only. In Fill mode it snaps the pan back into range; in the drawing
        /// modes it pushes the finished stroke onto the undo stack and raises currentOrder so the
        /// next layer draws above it. Sticker mode and refused strokes push nothing.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.pointerId != 0) return;
            if (Config.sharedConfig.Mode == GameMode.Fill)
            {
                //松手后图片有粘在一起的效果
                float xOffset = ImageScaler.transform.localPosition.x;
                float yOffset = ImageScaler.transform.localPosition.y;
                float deltaX = Config.sharedConfig.Width * scale / 2f - Config.sharedConfig.Width * minScale / 2f;
                float deltaY = Config.sharedConfig.Height * scale / 2f - Config.sharedConfig.Height * minScale / 2f;

                ImageScaler.transform.localPosition = new Vector3(Mathf.Clamp(xOffset, originalPos.x - deltaX, originalPos.x + deltaX), Mathf.Clamp(yOffset, originalPos.y - deltaY, originalPos.y + deltaY), 0);
                onPositionUpdated();
            }
            else
            {
                if (Config.sharedConfig.Mode == GameMode.Sticker)
                {
                    return;
                }
                if (!isDrawingLine) return;
                if (currentLineRenderer != null)
                {
                    HistoryOperations.Add(currentLineRenderer.gameObject);
                    currentOrder++;
                }
                currentLineRenderer = null;
            }
        }
    }
}
