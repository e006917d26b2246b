/*
 * Builds and runs the play screen for the level chosen through JigsawPro.Config, in either
 * colour-block or classic mode. Start adjusts the layout for the screen shape and starts
 * InitLater. InitLater builds the level objects under Canvas, hides the loading overlay, and then
 * asks PuzzleModule.Instance to set up its parts. Classic levels are cut at run time: a
 * colour-coded mask texture is scanned to find each piece's bounding box, each piece gets its own
 * texture, sprite and collider, and the board image shows grey slots where the pieces go. Update
 * turns the public isPartFish and isFinish flags, which are set from outside, into a short
 * particle burst or a delayed switch to the victory scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using JigsawPro;
using ChildPaintGame;
using Config = JigsawPro.Config;
using GameMode = JigsawPro.GameMode;
public class GamePage : MonoBehaviour
{
    /// <summary>
    /// Set from outside to request the piece-placed effect; Update shows the effect once and clears
    /// the flag.
    /// </summary>
    public bool isPartFish;
    /// <summary>
    /// Base world position for that effect; Update places the particles 80 right and 90 up from it.
    /// </summary>
    public Vector3 position = new Vector3(0, 0, 0);
    /// <summary>
    /// Mask colours that identify classic pieces: piece i is the set of mask pixels equal to entry
    /// i. There are 16 entries, which covers the largest piece count LoadClassicMode picks. Mask
    /// pixels must carry these colours to count for any piece.
    /// </summary>
    Color[] ValidColorList = { Color.red,Color.green,Color.blue,new Color(1.0f,1.0f,0.0f),Color.magenta,Color.cyan,
    new Color(0.50196078f, 0.0f, 0.50196078f),new Color(0.50196078f, 0.50196078f, 0.50196078f),new Color(0.0f, 0.50196078f, 0.0f),new Color(0.50196078f, 0.0f, 0.0f),new Color(0.50196078f, 1.0f, 0.0f),
    new Color(1.0f, 1.0f, 0.50196078f),new Color(1.0f, 0.50196078f, 0.0f),new Color(0.50196078f, 1.0f, 0.50196078f),new Color(0.50196078f, 0.0f, 1.0f),new Color(0.50196078f, 0.50196078f, 0.0f)};
    Color BackColor = Color.white;
    public GameObject loading;
    /// <summary>
    /// Set by the first GamePage to wake; a later one leaves it pointing at the first.
    /// </summary>
    public static GamePage instance;
    public Transform selectBg;
    public GameObject Canvas;
    public Text Headline;
    // Puzzle
    public GameObject PuzzleBackCommon;
    public GameObject particalEffect;
    /// <summary>
    /// A second copy of the colour-block prefab, kept as dark silhouettes alongside the playable
    /// copy.
    /// </summary>
    private GameObject BlackPuzzle;
    /// <summary>
    /// Sprite renderers of BlackPuzzle in hierarchy order; entry i is renamed character(i+1).
    /// </summary>
    public SpriteRenderer[] blackParts;
    /// <summary>
    /// Piece count for colour-block levels only; LoadClassicMode uses its own local count.
    /// </summary>
    private int nParts;
    /// <summary>
    /// Set from outside when the level is solved; Update clears it and starts the victory sequence
    /// once.
    /// </summary>
    public bool isFinish = false;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // The loading overlay stays visible until InitLater has built the level.
        loading.SetActive(true);
    }
    void Start()
    {
        // Wide screens shrink the background picture: 2160×1080 gives a ratio of 2.0 and
        // qualifies, while 1920×1080 gives 1.78 and does not.
        if((Screen.width / (float)Screen.height) >= 1.89f)
        {
            GameObject.Find("background/Image").GetComponent<Transform>().localScale = new Vector3(0.85f, 0.85f, 0.85f);
        }
        // Taller-than-wide screens below a 1.5 ratio, e.g. 1536 wide by 2048 high (1.33), shrink
        // and lower the background and shrink the back button.
        if(((Screen.height*1d/Screen.width)<1.5))  {
            RectTransform back = GameObject.Find("background").GetComponent<RectTransform>();
            back.localScale = new Vector3(0.85f, 0.85f, 0.85f);
            back.localPosition = new Vector3(back.localPosition.x, back.localPosition.y-100, back.localPosition.z);
            GameObject.Find("back").GetComponent<RectTransform>().localScale = new Vector3(0.6f, 0.6f, 1f);
        }
       //实例化游戏关卡界面
        StartCoroutine(InitLater());
        // adCount cycles through 1, 2, 3 on each visit to this page: a missing key reads as 0 and
        // becomes 1, then 1→2, 2→3, and 3 wraps back to 1.
        int count = PlayerPrefs.GetInt("adCount");
        if(count==3)
        {
            PlayerPrefs.SetInt("adCount", 1);
        }
        else
        {
            count++;
            PlayerPrefs.SetInt("adCount", count);
        }
    }

    IEnumerator InitLater()
    {
        // Building starts 0.1 s after Start. In any mode other than the two below, nothing is
        // built and the loading overlay stays up.
        yield return new WaitForSeconds(0.1f);
        AdsManager.DestoryBanner();
        if (Config.sharedConfig.GameMode == GameMode.ColorBlock)
        {
            LoadColorBlocks();
            loading.SetActive(false);
            StartCoroutine(LodColorLater());
        }
        else if (Config.sharedConfig.GameMode == GameMode.Classic)
        {
            // Classic mode waits a further 0.1 s before its per-pixel build.
            yield return new WaitForSeconds(0.1f);
            LoadClassicMode();
            loading.SetActive(false);
            // Parts are initialised in a separate coroutine another 0.1 s later, after the level
            // objects exist and the overlay is hidden.
            StartCoroutine(LodClassicLater());
        }

    }
    IEnumerator LodColorLater()
    {
        yield return new WaitForSeconds(0.1f);
        
        // Runs only after LoadColorBlocks has placed the level prefab under Canvas.
        PuzzleModule.Instance.InitPartsColorBlock();

    }
    IEnumerator LodClassicLater()
    {
        yield return new WaitForSeconds(0.1f);
        PuzzleModule.Instance.InitPartsClassicBlock();
    }

    public void LoadColorBlocks()
    {
        // Theme and level are zero-based indexes into LevelManager's lists; out-of-range values
        // throw here.
        CBLevel currLevel = LevelManager.Instance.ColorBlockAlbums[Config.sharedConfig.CurrentTheme].Levels[Config.sharedConfig.CurrentLevel];
        GameObject CurrPuzzlePrefab = GameObject.Instantiate(currLevel.PrefabWithParts);//根据编号获取图片
        CurrPuzzlePrefab.name = currLevel.Name + "Puzzle";

        // Both copies share position (0,100) and scale 1.2, so the silhouette lines up exactly
        // with the playable copy.
        CurrPuzzlePrefab.transform.parent = Canvas.transform;
        CurrPuzzlePrefab.transform.localPosition = new Vector3(0, 100, 0);
        CurrPuzzlePrefab.transform.localScale = new Vector3(1.2f, 1.2f, 1);
        BlackPuzzle = GameObject.Instantiate(currLevel.PrefabWithParts);//根据编号获取图片
        BlackPuzzle.name = "BlackPuzzle";
        BlackPuzzle.transform.parent = Canvas.transform;
        BlackPuzzle.transform.localPosition = new Vector3(0, 100, 0);
        BlackPuzzle.transform.localScale = new Vector3(1.2f, 1.2f, 1);
        // The silhouette copy is made inert: its PuzzleModule is disabled and its first Image
        // child is hidden, leaving only its sprite renderers.
        BlackPuzzle.GetComponent<PuzzleModule>().enabled = false;
        BlackPuzzle.GetComponentInChildren<Image>().enabled = false;
        blackParts = BlackPuzzle.GetComponentsInChildren<SpriteRenderer>();
        nParts = blackParts.Length;
        for (int i = 0; i < nParts; ++i)
        {
            int j = i + 1;
            blackParts[i].name = "character" + j;
            // Each part becomes 70%-opaque black, with sortingOrder 20, 21, 22… so later parts
            // draw above earlier ones.
            blackParts[i].color = new Color(0, 0, 0, 0.7f);
            blackParts[i].sortingOrder = 20 + i;
            // Only character1 and character2 stay visible. From the third part on, the renderer is
            // hidden and the BoxCollider2D of the object found by the new name is disabled.
            if (i > 1)
            {
                GameObject.Find("character" + j).GetComponent<BoxCollider2D>().enabled = false;
                blackParts[i].enabled = false;
            }

        }
    }
    public void LoadClassicMode()
    {
        // This local count hides the nParts field. The mask sprite's name picks it: Mask1 gives 4
        // pieces, Mask2 gives 6, Mask3 gives 9, and any other name gives 16.
        int nParts;
        ClassicLevel currLevel = LevelManager.Instance.ClassicAlbums[Config.sharedConfig.CurrentTheme].Levels[Config.sharedConfig.CurrentLevel];
        if (currLevel.Mask.name == "Mask1")
        {
            nParts = 4;
        }
        else if (currLevel.Mask.name == "Mask2")
        {
            nParts = 6;
        }

        else if (currLevel.Mask.name == "Mask3")
        {
            nParts = 9;
        }
        else
        {
            nParts = 16;
        }


        // The picture and mask are read with the same pixel coordinates, and GetPixel needs both
        // textures to be readable.
        Sprite originalSprite = currLevel.Pic;
        Sprite maskSprite = currLevel.Mask;

        // Root object for the classic board; its children are PuzzleBack, the grey board Image and
        // the Parts container, added in that order.
        GameObject puzzleModule = new GameObject();
        puzzleModule.name = currLevel.Name + "Puzzle";
        puzzleModule.transform.SetParent(Canvas.transform, false);
        puzzleModule.transform.localPosition = new Vector3(0, 245, 0);
        // Wide screens (width/height ≥ 1.89) use a board scale of 1.37 instead of 2.
        if ((Screen.width / (float)Screen.height) >= 1.89f)
            puzzleModule.transform.localScale = new Vector3(1.37f, 1.37f, 1.37f);
        else
            puzzleModule.transform.localScale = new Vector3(2f, 2f, 1.7f);

        // Added here, before the children exist; PuzzleModule.Instance is used later from
        // LodClassicLater.
        puzzleModule.AddComponent<PuzzleModule>();

        GameObject puzzleBack = GameObject.Instantiate(PuzzleBackCommon);
        puzzleBack.transform.SetParent(puzzleModule.transform, false);
        // Fixes the back's height at 512 units, matching the 512×512 board texture.
        puzzleBack.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 512);
        puzzleBack.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 512);
        if ((Screen.height * 1d / Screen.width) < 1.5)
        {
            puzzleBack.transform.localPosition = new Vector3(0, 0, 0);
            puzzleBack.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        }else
        {
            puzzleBack.transform.localPosition = new Vector3(0, 0, 0);
            puzzleBack.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        puzzleBack.name = "PuzzleBack";
        puzzleBack.SetActive(true);

        GameObject cutPieceImage = new GameObject();
        cutPieceImage.AddComponent<Image>();
        cutPieceImage.GetComponent<RectTransform>().SetParent(puzzleModule.transform);
        cutPieceImage.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 512);
        cutPieceImage.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 512);
        // On screens where height is below 1.5 times width, the back and the board image are drawn
        // at 0.85 scale.
        if ((Screen.height * 1d / Screen.width) < 1.5)
        {
            cutPieceImage.transform.localPosition = new Vector3(0, 0, 0);
            cutPieceImage.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        } else
        {
            cutPieceImage.transform.localPosition = new Vector3(0, 0, 0);
            cutPieceImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        
        cutPieceImage.name = "Image";
        // Board texture filled in the second pixel pass; its fixed 512×512 size matches the 256
        // centre offset used to place the pieces.
        Texture2D cutPiece = new Texture2D(512, 512);

        GameObject actulImage = new GameObject();
        actulImage.name = "Parts";
        RectTransform actulImageTransform = actulImage.AddComponent<RectTransform>();
        actulImageTransform.SetParent(puzzleModule.transform, false);
        if ((Screen.height * 1d / Screen.width) < 1.5)
        {
            actulImageTransform.localScale = new Vector3(1f, 1f, 1f);
            actulImageTransform.localPosition = new Vector3(0, 0, 0);
        } else
        {
            actulImageTransform.localScale = new Vector3(1f, 1f, 1f);
            actulImageTransform.localPosition = new Vector3(0, 0, 0);
        }
        // Per-piece arrays indexed by piece number, which is also the ValidColorList index.
        GameObject[] dividedPieces = new GameObject[nParts];
        Sprite[] dividedSprites = new Sprite[nParts];
        Texture2D[] editPiece = new Texture2D[nParts];
        int[] partBlockWidthMax = new int[nParts];
        int[] partBlockWidthMin = new int[nParts];
        int[] partBlockHeightMax = new int[nParts];
        int[] partBlockHeightMin = new int[nParts];
        for (int loop = 0; loop < nParts; loop++)
        {
            // Bounds start inverted (max 0, min at the texture size) so the first matching pixel
            // sets both ends.
            partBlockWidthMax[loop] = 0;
            partBlockWidthMin[loop] = maskSprite.texture.width;

            partBlockHeightMax[loop] = 0;
            partBlockHeightMin[loop] = maskSprite.texture.height;
        }

        Color clear = Color.clear;

        Color pixelColor;
        //计算每个部分的范围
        for (int countWidth = 0; countWidth < maskSprite.texture.width; countWidth++)
        {
            for (int countHeight = 0; countHeight < maskSprite.texture.height; countHeight++)
            {
                pixelColor = maskSprite.texture.GetPixel(countWidth, countHeight);
                bool isMarked = false;

                for (int i = 0; i < nParts; i++)
                {
                    if (pixelColor == ValidColorList[i])
                    {
                        if (countWidth < partBlockWidthMin[i])
                            partBlockWidthMin[i] = countWidth;
                        if (countWidth > partBlockWidthMax[i])
                            partBlockWidthMax[i] = countWidth;
                        if (countHeight < partBlockHeightMin[i])
                            partBlockHeightMin[i] = countHeight;
                        if (countHeight > partBlockHeightMax[i])
                            partBlockHeightMax[i] = countHeight;
                        isMarked = true;
                    }
                }
                // isMarked is never read after this, so this check has no effect on the result.
                if (!isMarked && (pixelColor != Color.white))
                {
                    isMarked = true;
                }
            }
        }
        for (int loop = 0; loop < nParts; loop++)
        {
            //每个部分的宽高及和坐标定位
            GameObject dividedPiece = new GameObject();
            dividedPieces[loop] = dividedPiece;
            dividedPiece.name = "part" + loop;
            // Bounds are inclusive, hence the +1: a piece spanning x 10 to 137 is 128 pixels wide.
            int partWidth = (partBlockWidthMax[loop] - partBlockWidthMin[loop]) + 1;
            int partHeight = (partBlockHeightMax[loop] - partBlockHeightMin[loop]) + 1;
            RectTransform dividedPieceTransform = dividedPiece.AddComponent<RectTransform>();
            dividedPieceTransform.SetParent(actulImage.transform, false);
            // The sprites made below use the default 100 pixels per unit, so a scale of 100 makes
            // one texture pixel one canvas unit.
            dividedPieceTransform.localScale = new Vector3(1 * 100, 1 * 100, 1 * 100);
            dividedPieceTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, partWidth);
            dividedPieceTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, partHeight);
            // Positions are relative to the board centre. A piece whose box starts at x 10 sits at
            // x −246, and because its sprite pivot is the lower-left corner, its pixels cover the
            // same place on the 512-wide board.
            dividedPieceTransform.localPosition = new Vector3(partBlockWidthMin[loop] - 256, partBlockHeightMin[loop] - 256, 0);
            editPiece[loop] = new Texture2D(partWidth, partHeight);
            editPiece[loop].filterMode = FilterMode.Point;
            // Every piece texture starts fully clear, so pixels inside the box that belong to
            // other pieces stay transparent.
            for (int countWidth = 0; countWidth < partWidth; countWidth++)
            {
                for (int countHeight = 0; countHeight < partHeight; countHeight++)
                {
                    editPiece[loop].SetPixel(countWidth, countHeight, Color.clear);
                }
            }
        }
        // Second pass: white mask pixels show the picture unchanged on the board. Every other
        // pixel gets a grey slot on the board, and its true colour is copied into its piece's
        // texture.
        for (int countWidth = 0; countWidth < maskSprite.texture.width; countWidth++)
        {
            for (int countHeight = 0; countHeight < maskSprite.texture.height; countHeight++)
            {
                Color color = maskSprite.texture.GetPixel(countWidth, countHeight);
                if (color == Color.white)
                {
                    cutPiece.SetPixel(countWidth, countHeight, originalSprite.texture.GetPixel(countWidth, countHeight));
                }
                else
                {
                    Color grayColor = originalSprite.texture.GetPixel(countWidth, countHeight);
                    // Brightness uses weights 0.3/0.59/0.11 and is then pulled towards mid grey as
                    // gray·0.8 + 0.1, so white becomes 0.9 and black becomes 0.1.
                    float gray = grayColor.r * 0.3f + grayColor.g * 0.59f + grayColor.b * 0.11f;
                    //缩小影响
                    float multi = 0.8f;
                    gray = gray * multi + 0.5f * (1 - multi);
                    cutPiece.SetPixel(countWidth, countHeight, new Color(gray, gray, gray));
                    // Where the mask colour differs from the pixel to the right or above, the
                    // already faded grey is pulled again as gray·0.1 + 0.45. This turns 0.9 into
                    // 0.54 and draws near-uniform outlines between slots.
                    if (maskSprite.texture.GetPixel(countWidth, countHeight) != maskSprite.texture.GetPixel(countWidth + 1, countHeight)
                        || maskSprite.texture.GetPixel(countWidth, countHeight) != maskSprite.texture.GetPixel(countWidth, countHeight + 1))
                    {
                        multi = 0.1f;
                        gray = gray * multi + 0.5f * (1 - multi);
                        cutPiece.SetPixel(countWidth, countHeight, new Color(gray, gray, gray));
                    }
                    for (int i = 0; i < nParts; i++)
                    {
                        if (color == ValidColorList[i])
                        {
                            Texture2D tex = editPiece[i];
                            // Board coordinates are shifted by the piece's box minimum: with a box
                            // starting at (10, 0), board pixel (10, 0) lands at (0, 0) of the
                            // piece texture.
                            tex.SetPixel(countWidth - partBlockWidthMin[i], countHeight - partBlockHeightMin[i],
                                originalSprite.texture.GetPixel(countWidth, countHeight));
                        }
                    }
                }
            }
        }
        // Third pass: turns each piece texture into a sprite. Apply comes first because SetPixel
        // changes are not uploaded until then.
        for (int part = 0; part < nParts; part++)
        {
            GameObject dividedPiece = dividedPieces[part];
            int partWidth = (partBlockWidthMax[part] - partBlockWidthMin[part]) + 1;
            int partHeight = (partBlockHeightMax[part] - partBlockHeightMin[part]) + 1;
            SpriteRenderer dividedRenderer = dividedPiece.AddComponent<SpriteRenderer>();
            editPiece[part].Apply();
            dividedRenderer.sprite = Sprite.Create(editPiece[part], new Rect(0, 0, partWidth, partHeight), new Vector2(0, 0));
            dividedSprites[part] = dividedRenderer.sprite;
            // The Shadow effect is half-transparent black, offset 5 right and 20 down.
            Shadow shadow = dividedPiece.AddComponent<Shadow>();
            shadow.effectColor = new Color(0, 0, 0, 0.5f);
            shadow.effectDistance = new Vector2(5, -20);
            dividedRenderer.sortingOrder = 20;
            // Added after the sprite is set, so Unity builds the polygon collider from the piece
            // sprite's outline.
            dividedPiece.AddComponent<PolygonCollider2D>();
        }

        // The board texture is uploaded only after all pixel writes, then shown as a 512×512
        // sprite on the Image child.
        cutPiece.Apply();
        cutPieceImage.GetComponent<Image>().sprite = Sprite.Create(cutPiece, new Rect(0, 0, 512, 512), new Vector2(0, 0));
    }
     
    void Update()
    {

        // Each flag is cleared before its coroutine starts, so each set triggers one effect or one
        // scene change.
        if (isPartFish)
        {
            particalEffect.SetActive(true);
            // The particles stay on for 0.3 s before CancelEffect hides them.
            particalEffect.transform.position = new Vector3(position.x+80, position.y+90 , position.z);

            SoundManager.instance.GamePlayCilck();
            isPartFish = false;
            StartCoroutine(CancelEffect());

        }
        if (isFinish)
        {
            isFinish = false;

            // The victory scene loads 0.5 s after the flag is seen, right after the win sound
            // starts.
            StartCoroutine(vectory());

        }

    }
    /*播放胜利音乐，切换场景*/
    private IEnumerator FinishMusic()
    {
        yield return new WaitForSeconds(1.5f);
        SoundManager.instance.PlayWin();
        SceneManager.LoadScene("Vectory");

    }
    IEnumerator CancelEffect()
    {
        yield return new WaitForSeconds(0.3f);
        particalEffect.SetActive(false);
    }
    IEnumerator vectory()
    {
        yield return new WaitForSeconds(0.5f);
        SoundManager.instance.PlayWin();
        SceneManager.LoadScene("Vectory");
    }

    public void Retry()
    {
        // Forwards to the puzzle module; nothing on this page itself is reset.
        PuzzleModule.Instance.Retry();
    }
    /// <summary>
    /// 当返回按钮按下将清除当前背景之前存档，返回到上一个场景
    /// </summary>
    public void GoBack()
    {
        SoundManager.instance.PlayBtnSound();
        StartCoroutine(GoLastScene());

    }
    /// <summary>
    /// The scene change waits 0.5 s after the button sound starts.
    /// </summary>
    IEnumerator GoLastScene()
    {
       
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene("LevelSelect");

    }

}
