/*
 * Drives the picture-selection scene: it loads album and picture lists as JSON and line-art
 * textures over WWW, then fills three grids (album buttons, pictures of one album, saved works)
 * and sends the player into the "PaintGamePage" scene with the choice written to
 * Config.sharedConfig. Start kicks off three coroutines together; LoadAlbum and LoadHistory both
 * wait until GetAssetsPath has decided on assetsPath, so it is the base for every later URL. The
 * picture and history grids keep pooled cells in textureItemList and historyItemList, reused by
 * position and trimmed after each load. Boolean flags track which panel or popup is open so the
 * Escape key and back buttons can step back one level at a time.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.IO;
using UnityEngine.SceneManagement;

namespace ChildPaintGame
{
    /// <summary>
    /// Scene controller; its public methods with no caller here are meant to be hooked to UI
    /// buttons or called from other scripts.
    /// </summary>
    public class MianController : MonoBehaviour
    {
        /// <summary>
        /// Album by its JSON "name", filled by LoadAlbum; LoadTextures looks up the folder here, so
        /// it must be filled before any album is opened.
        /// </summary>
        public Dictionary<string, Album> dict_Album;
        /// <summary>
        /// Button sprite pairs (sprite_on / sprite_off) keyed by btnName; needs "AlbumBtn",
        /// "MyWorkBtn" and one entry per album name, or the lookups throw KeyNotFoundException.
        /// </summary>
        Dictionary<string, BtnImagesAsset> dict_BtnImagesAsset;
        /// <summary>
        /// One spawned button per album name, kept so the whole row can be rescaled on wide
        /// screens.
        /// </summary>
        Dictionary<string, Button> dict_AlbumBtn;
        public GameObject textureItem;
        public Transform textureItemParent;
        public Button albumItem;
        public Transform albumItemParent;
        public GameObject historyItem;
        public Transform historyItemParent;
        /// <summary>
        /// Pool of picture cells; index n is the n-th picture that loaded in the album now shown.
        /// </summary>
        public List<TextureItem> textureItemList;
        /// <summary>
        /// Pool of saved-work cells, in the order LoadHistory shows them.
        /// </summary>
        public List<HistoryItem> historyItemList;
        
        public GameObject selectPanel;
        public GameObject mianPanel;
        public GameObject albumPanel;
        public GameObject myWorkPanel;
        public GameObject noWorkImage;

        public Button albumBtn;
        public Button myWorkBtn;

        public Animator popAnim;
        public Animator myWorkAnim;
        public GameObject loading;
        public GameObject newImage;
        /// <summary>
        /// Last picture clicked; UnLockItem acts on it, so it must be set by a picture click first.
        /// </summary>
        private TextureItem curTextureItem;
        /// <summary>
        /// Saved work whose popup is open; HistoryPop_deleteBtn removes this cell.
        /// </summary>
        private HistoryItem historyObj;
        /// <summary>
        /// True while mianPanel (picture or my-work grid) is shown rather than selectPanel; Escape
        /// uses it to pick between stepping back and leaving the scene.
        /// </summary>
        private bool isShowMain;
        private bool isMyWorkPanelShow;
        private bool isHistoryPopShow;


        void Start()
        {
            loading.SetActive(true);
            LoadBtnImagesAsset();
            albumBtn.onClick.AddListener(showAlbumPanel);
            myWorkBtn.onClick.AddListener(showMyWorkPanel);
            // Centres a 1020-wide block of content: e.g. a parent 1080 wide gives (1080 - 1020) /
            // 2 = 30 px left padding on all three grids; a parent narrower than 1020 gives
            // negative padding.
            float width = textureItemParent.GetComponent<RectTransform>().rect.width;
            float imageWidth = 1020;
            int paddingLeft = (int)((width - imageWidth) / 2);
            textureItemParent.GetComponent<GridLayoutGroup>().padding.left = paddingLeft;
            historyItemParent.GetComponent<GridLayoutGroup>().padding.left = paddingLeft;
            albumItemParent.GetComponent<GridLayoutGroup>().padding.left = paddingLeft;
            textureItemList = new List<TextureItem>();
            historyItemList = new List<HistoryItem>();
            selectPanel.SetActive(true);
            mianPanel.SetActive(false);
            isShowMain = false;
            // Needs LoadBtnImagesAsset to have run above, or these lookups fail.
            albumBtn.image.sprite = dict_BtnImagesAsset["AlbumBtn"].sprite_on;
            myWorkBtn.image.sprite = dict_BtnImagesAsset["MyWorkBtn"].sprite_off;
            albumPanel.SetActive(true);
            myWorkPanel.SetActive(false);
            // The three coroutines run side by side; LoadAlbum and LoadHistory block on
            // assetsPath, so the order they are started in does not matter.
            StartCoroutine(GetAssetsPath());
            StartCoroutine(LoadAlbum());
            StartCoroutine(LoadHistory());
            // Ad setup is only started here; its outcome is not awaited.
            AdsManager.InitBanner();
            AdsManager.InitIntl();
            AdsManager.LoadVideo();
        }

        void LoadBtnImagesAsset()
        {
            dict_BtnImagesAsset = new Dictionary<string, BtnImagesAsset>();
            // Loads every BtnImagesAsset under that Resources folder; two assets with the same
            // btnName make Dictionary.Add throw and stop the fill.
            BtnImagesAsset[] arr = Resources.LoadAll<BtnImagesAsset>("btnImagesAssetFolder");
            foreach (BtnImagesAsset obj in arr)
            {
                dict_BtnImagesAsset.Add(obj.btnName, obj);
            }
        }

        IEnumerator GetAssetsPath()
        {
            // A probe: success means the remote copy is reachable, failure falls back to the copy
            // in StreamingAssets.
            string url = "https://paint-assets.example/Album.json";
            using (WWW www = new WWW(url))
            {
                yield return www;
                // A failed request leaves error set; either branch sets assetsPath, which is what
                // releases the other two coroutines.
                if (www == null || !string.IsNullOrEmpty(www.error))
                {
                    Config.sharedConfig.assetsPath = Application.streamingAssetsPath;
                }
                else
                {
                    Config.sharedConfig.assetsPath = "https://paint-assets.example/";
                }
            }
        }

        IEnumerator LoadAlbum()
        {
            // Waits for a non-null assetsPath; if Config already holds one, the wait ends at once.
            yield return new WaitUntil(() => { return Config.sharedConfig.assetsPath != null; });
            // Captured once, so every album button built here keeps using this base even if
            // assetsPath changes later.
            string assetsPath = Config.sharedConfig.assetsPath;
            string URL = assetsPath + "/Album.json";
            using (WWW www = new WWW(URL))
            {
                yield return www;
                if (www == null || !string.IsNullOrEmpty(www.error))
                {
                    // Failure is only logged; dict_Album stays null and no album buttons are
                    // created.
                    Debug.Log("加载Album失败");
                }
                else
                {
                    yield return new WaitForEndOfFrame();
                    // Expects a JSON array of objects, each with "name" and "folder" fields.
                    JsonData jsonData = JsonMapper.ToObject(www.text);
                    // Built fresh each time; a duplicate "name" in the JSON makes Add throw and
                    // stops the loop.
                    dict_Album = new Dictionary<string, Album>();
                    dict_AlbumBtn = new Dictionary<string, Button>();
                    foreach (JsonData item in jsonData)
                    {
                        Album album = new Album(item["name"].ToString(), item["folder"].ToString());
                        dict_Album.Add(item["name"].ToString(), album);
                        Button btn = Instantiate(albumItem, albumItemParent);
                        dict_AlbumBtn.Add(item["name"].ToString(), btn);
                        // The album name must also be a btnName, or this lookup throws.
                        btn.image.sprite = dict_BtnImagesAsset[item["name"].ToString()].sprite_off;
                        // The foreach variable is fresh on every pass, so each button's lambda
                        // keeps its own item and opens its own album.
                        btn.onClick.AddListener(() =>
                        {
                            SoundManager.instance.PlayBtnSound();
                            StartCoroutine(LoadTextures(item["name"].ToString(), assetsPath));
                        }
                        );
                        Resources.UnloadUnusedAssets();
                    }
                    // Height over width: a 2048x1536 screen gives 1.33, so buttons shrink to 0.8
                    // and rows get -50 vertical spacing to overlap; 1920x1080 gives 1.78 and keeps
                    // the default layout.
                    if ((float)Screen.height / Screen.width <= 1.6)
                    {
                        foreach (KeyValuePair<string, Button> item in dict_AlbumBtn)
                        {
                            item.Value.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                        }
                        albumItemParent.GetComponent<GridLayoutGroup>().spacing=new Vector2(20,-50);
                    }
                    // On returning from painting, reopens the album last shown, using the base
                    // path saved when it was loaded.
                    if (Config.sharedConfig.lastAlbum != null && Config.sharedConfig.lastAssetsPath != null && Config.sharedConfig.isBackFromGamePlay)
                    {
                        StartCoroutine(LoadTextures(Config.sharedConfig.lastAlbum, Config.sharedConfig.lastAssetsPath, true));
                    }
                }
            }
        }

        /// <summary>
        /// Shows the main panel at once, then fills the picture grid for one album one texture at a
        /// time; callers here always pass loadingActive true.
        /// </summary>
        IEnumerator LoadTextures(string album, string assetsPath, bool loadingActive = true)
        {
            loading.SetActive(loadingActive);
            showMianPanel();
            albumBtn.image.sprite = dict_BtnImagesAsset["AlbumBtn"].sprite_on;
            myWorkBtn.image.sprite = dict_BtnImagesAsset["MyWorkBtn"].sprite_off;
            albumPanel.SetActive(true);
            myWorkPanel.SetActive(false);
            // verticalNormalizedPosition 1 is the top of the scroll view, so each newly opened
            // album starts at its first row.
            textureItemParent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
            albumPanel.transform.Find("title").GetComponent<Image>().sprite = dict_BtnImagesAsset[album].sprite_on;
            albumPanel.transform.Find("title").GetComponent<Image>().SetNativeSize();
            // dict_Album[album] throws if the name is unknown, e.g. a lastAlbum no longer in
            // Album.json.
            string url = assetsPath + "/" + dict_Album[album].folder + "/images.json";
            using (WWW www = new WWW(url))
            {
                yield return www;
                if (www == null || !string.IsNullOrEmpty(www.error))
                {
                    // Grid and lastAlbum stay as before, but the loading overlay is still hidden
                    // at the end.
                    Debug.Log("加载texttureFolderUrl失败\n" + url + '\n' + www.error);
                }
                else
                {
                    JsonData jsonData = JsonMapper.ToObject(www.text);
                    string assetsFolder = dict_Album[album].folder;
                    // Counts only textures that loaded; it indexes the pool, so a failed picture
                    // leaves no gap in the grid.
                    int count = 0;
                    // Each entry needs "name"; "islock" is optional and read as a bool.
                    foreach (JsonData item in jsonData["TextureName"])
                    {
                        string textureUrl;
                        // Cache key "folder_name_line"; when present, the line art is read from
                        // the PNG this method wrote into persistentDataPath earlier.
                        if (Config.sharedConfig.cacheToLocal.Contains(assetsFolder + "_" + item["name"].ToString() + "_line"))
                        {
                            textureUrl = "file:///" + Application.persistentDataPath + "/" + assetsFolder + "_" + item["name"].ToString() + "_line.png";
                        }
                        else
                        {
                            textureUrl = assetsPath + "/" + assetsFolder + "/" + item["name"].ToString() + "_line.png";
                        }
                        using (WWW textureWWW = new WWW(textureUrl))
                        {
                            yield return textureWWW;
                            // A missing or broken texture is logged and skipped without touching
                            // count.
                            if (textureWWW.texture == null || !string.IsNullOrEmpty(textureWWW.error))
                            {
                                Debug.Log("加载texture失败:" + textureUrl);
                            }
                            else
                            {
                                // Pool smaller than needed: spawn a new cell; otherwise reuse the
                                // cell at this index.
                                if (count >= textureItemList.Count)
                                {
                                    GameObject t_item = Instantiate(textureItem, textureItemParent);
                                    bool isLock;
                                    // Locked only when unlock-all is off, the entry has islock
                                    // true and the "folder_name" key is not in UnLock; e.g. islock
                                    // true plus "animals_cat" in UnLock gives unlocked.
                                    if (!Config.sharedConfig.UnLockAll && ((IDictionary)item).Contains("islock")&&(bool)item["islock"] && !Config.sharedConfig.UnLock.Contains(assetsFolder+"_"+item["name"].ToString()))
                                    {
                                        isLock = true;
                                    }
                                    else
                                    {
                                        isLock = false;
                                    }
                                    TextureItem textureItemObj = new TextureItem(assetsFolder+"_"+item["name"].ToString(), t_item, isLock);
                                    textureItemList.Add(textureItemObj);
                                    // Child 1 is the lock overlay shown on locked cells.
                                    textureItemObj.item.transform.GetChild(1).gameObject.SetActive(isLock);
                                    textureItemObj.item.transform.Find("mask/line").GetComponent<RawImage>().texture = textureWWW.texture;
                                    // Writes the choice into Config before the scene change, since
                                    // the paint scene works from Config; historyIndex is one past
                                    // the highest saved index for this picture, so a new save gets
                                    // a new number.
                                    textureItemObj.item.GetComponent<Button>().onClick.AddListener(() =>
                                    {
                                        Config.sharedConfig.albumFolder = assetsFolder;
                                        Config.sharedConfig.textureName = item["name"].ToString();
                                        Config.sharedConfig.ImageUrl = Config.sharedConfig.assetsPath + "/" + Config.sharedConfig.albumFolder + "/" + Config.sharedConfig.textureName + "_color.png";
                                        Config.sharedConfig.svgUrl = Config.sharedConfig.assetsPath + "/" + Config.sharedConfig.albumFolder + "/" + Config.sharedConfig.textureName + "_svg.svg";
                                        Config.sharedConfig.isNewTexture = true;
                                        Config.sharedConfig.historyIndex = Config.sharedConfig.GetHistoryIndex(Config.sharedConfig.albumFolder+"_"+Config.sharedConfig.textureName) + 1;
                                        SoundManager.instance.PlayBtnSound();
                                        curTextureItem = textureItemObj;
                                        // Read at click time, so a picture unlocked later through
                                        // UnLockItem opens directly.
                                        if (textureItemObj.isLock)
                                        {
                                            // A locked picture goes to AdsManager.WatchVideo
                                            // instead of loading the paint scene.
                                            AdsManager.WatchVideo(1);
                                        }
                                        else
                                        {
                                            loading.SetActive(true);
                                            SceneManager.LoadSceneAsync("PaintGamePage");
                                        }
                                    });

                                    if (!Config.sharedConfig.cacheToLocal.Contains(assetsFolder + "_" + item["name"].ToString() + "_line"))
                                    {
                                        List<string> cacheToLocalList = Config.sharedConfig.cacheToLocal;
                                        cacheToLocalList.Add(assetsFolder + "_" + item["name"].ToString() + "_line");
                                        // Reassigns the changed list through the property instead
                                        // of only mutating the list it returned.
                                        Config.sharedConfig.cacheToLocal = cacheToLocalList;
                                        byte[] bytes = textureWWW.texture.EncodeToPNG();
                                        File.WriteAllBytes(Application.persistentDataPath + "/" + assetsFolder + "_" + item["name"].ToString() + "_line.png", bytes);
                                    }
                                }
                                else
                                {
                                    // A copy of count for the lambda; count keeps rising, and the
                                    // handler must keep addressing this slot.
                                    int i = count;
                                    bool isLock;
                                    if (!Config.sharedConfig.UnLockAll && ((IDictionary)item).Contains("islock")&&(bool)item["islock"] && !Config.sharedConfig.UnLock.Contains(assetsFolder + "_" + item["name"].ToString()))
                                    {
                                        isLock = true;
                                    }
                                    else
                                    {
                                        isLock = false;
                                    }
                                    
                                    textureItemList[i].name = assetsFolder+"_"+item["name"].ToString();
                                    textureItemList[i].isLock = isLock;
                                    // The reused cell still holds the previous album's handler;
                                    // without clearing, one click would fire both.
                                    textureItemList[i].item.GetComponent<Button>().onClick.RemoveAllListeners();
                                    textureItemList[i].item.transform.Find("mask/line").GetComponent<RawImage>().texture = textureWWW.texture;
                                    textureItemList[i].item.transform.GetChild(1).gameObject.SetActive(isLock);
                                    textureItemList[i].item.GetComponent<Button>().onClick.AddListener(() =>
                                    {
                                        Config.sharedConfig.albumFolder = assetsFolder;
                                        Config.sharedConfig.textureName = item["name"].ToString();
                                        Config.sharedConfig.ImageUrl = Config.sharedConfig.assetsPath + "/" + Config.sharedConfig.albumFolder + "/" + Config.sharedConfig.textureName + "_color.png";
                                        Config.sharedConfig.svgUrl = Config.sharedConfig.assetsPath + "/" + Config.sharedConfig.albumFolder + "/" + Config.sharedConfig.textureName + "_svg.svg";
                                        Config.sharedConfig.isNewTexture = true;
                                        Config.sharedConfig.historyIndex = Config.sharedConfig.GetHistoryIndex(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName) + 1;
                                        SoundManager.instance.PlayBtnSound();
                                        curTextureItem = textureItemList[i];
                                        if (textureItemList[i].isLock)
                                        {
                                            AdsManager.WatchVideo(1);
                                        }
                                        else
                                        {
                                            loading.SetActive(true);
                                            SceneManager.LoadSceneAsync("PaintGamePage");
                                        }
                                    });
                                    if (!Config.sharedConfig.cacheToLocal.Contains(assetsFolder + "_" + item["name"].ToString() + "_line"))
                                    {
                                        List<string> cacheToLocalList=Config.sharedConfig.cacheToLocal;
                                        cacheToLocalList.Add(assetsFolder + "_" + item["name"].ToString() + "_line");
                                        Config.sharedConfig.cacheToLocal = cacheToLocalList;
                                        byte[] bytes = textureWWW.texture.EncodeToPNG();
                                        File.WriteAllBytes(Application.persistentDataPath + "/" + assetsFolder + "_" + item["name"].ToString() + "_line.png", bytes);
                                    }
                                }
                                count++;
                                Resources.UnloadUnusedAssets();
                            }
                        }
                    }

                    // Drops cells left from a longer earlier album: with 12 pooled and 8 loaded
                    // now, cells 8 to 11 are destroyed and removed.
                    while (textureItemList.Count > count)
                    {
                        Destroy(textureItemList[count].item);
                        textureItemList.Remove(textureItemList[count]);
                    }
                    // Saved only after a successful list load, for the return path in LoadAlbum.
                    Config.sharedConfig.lastAlbum = album;
                    Config.sharedConfig.lastAssetsPath = assetsPath;
                }
            }
            loading.SetActive(false);
        }

        /// <summary>
        /// Adds the last clicked picture to UnLock under the same "folder_name" key the lock test
        /// reads, hides its lock overlay and opens the paint scene; curTextureItem must be set.
        /// </summary>
        public void UnLockItem()
        {
            Debug.Log("解锁");
            // The list is changed and assigned back through the property, as with cacheToLocal.
            List<string> unlockList = Config.sharedConfig.UnLock;
            unlockList.Add(curTextureItem.name);
            Debug.Log(curTextureItem.name);
            Config.sharedConfig.UnLock = unlockList;
            curTextureItem.isLock = false;
            curTextureItem.item.transform.GetChild(1).gameObject.SetActive(curTextureItem.isLock);
            loading.SetActive(true);
            SceneManager.LoadSceneAsync("PaintGamePage");
        }

        /// <summary>
        /// Fills the "my work" grid from the saved-work names in Config, using the PNGs stored in
        /// persistentDataPath.
        /// </summary>
        IEnumerator LoadHistory()
        {
            yield return new WaitUntil(() => { return Config.sharedConfig.assetsPath != null; });
            List<string> historyImages = Config.sharedConfig.HistoryImages;
            int count = 0;
            // Decided from the saved names, not from how many files load below.
            if (historyImages.Count <= 0)
            {
                noWorkImage.SetActive(true);
            }
            else
            {
                noWorkImage.SetActive(false);
            }
            // Walks the list from its end, so the last name becomes the first cell.
            for (int i = historyImages.Count - 1; i >= 0; i--)
            {
                Texture2D lineTexture = null;
                string historyName = historyImages[i];
                // Each name is read as three underscore-separated parts: "animals_cat_3" gives
                // line file animals_cat_line.png, work file animals_cat_history_3.png and index 3.
                string[] historyName_Array = historyName.Split('_');
                string lineUrl = "file:///" + Application.persistentDataPath + "/" + historyName_Array[0] + "_" + historyName_Array[1] + "_line.png";
                using (WWW lineWWW = new WWW(lineUrl))
                {
                    yield return lineWWW;
                    // Without cached line art the work still shows, just with the cell's existing
                    // line texture.
                    if (lineWWW.texture == null || !string.IsNullOrEmpty(lineWWW.error))
                    {
                        Debug.Log("加载缓存线稿失败");
                    }
                    else
                    {
                        lineTexture = lineWWW.texture;
                    }
                }

                string url = "file:///" + Application.persistentDataPath + "/" + historyName_Array[0] + "_" + historyName_Array[1] + "_history_" + historyName_Array[2] + ".png";
                using (WWW www = new WWW(url))
                {
                    yield return www;
                    // Missing work file: logged and skipped, and count is not advanced.
                    if (www.texture == null || !string.IsNullOrEmpty(www.error))
                    {
                        Debug.Log("加载历史记录失败");
                    }
                    else
                    {
                        if (count >= historyItemList.Count)
                        {
                            GameObject history = Instantiate(historyItem, historyItemParent);
                            HistoryItem obj = new HistoryItem(historyImages[i], history);
                            historyItemList.Add(obj);

                            // Convert.ToInt32 throws if the third part is not a number.
                            int index = System.Convert.ToInt32(historyName_Array[2]);
                            history.transform.Find("mask/history").GetComponent<RawImage>().texture = www.texture;
                            if (lineTexture != null)
                            {
                                history.transform.Find("mask/line").GetComponent<RawImage>().texture = lineTexture;
                            }
                            // Opening a saved work: isNewTexture false and the saved index, so
                            // continuing resumes that save; the popup copies this cell's two
                            // textures.
                            history.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                Config.sharedConfig.albumFolder = historyName_Array[0];
                                Config.sharedConfig.textureName = historyName_Array[1];
                                Config.sharedConfig.ImageUrl = Config.sharedConfig.assetsPath + "/" + Config.sharedConfig.albumFolder + "/" + Config.sharedConfig.textureName + "_color.png";
                                Config.sharedConfig.svgUrl = Config.sharedConfig.assetsPath + "/" + Config.sharedConfig.albumFolder + "/" + Config.sharedConfig.textureName + "_svg.svg";
                                Config.sharedConfig.isNewTexture = false;
                                Config.sharedConfig.historyIndex = index;
                                popAnim.gameObject.transform.Find("HistoryPop/bg/history").GetComponent<RawImage>().texture= history.transform.Find("mask/history").GetComponent<RawImage>().texture;
                                popAnim.gameObject.transform.Find("HistoryPop/bg/history/line").GetComponent<RawImage>().texture= history.transform.Find("mask/line").GetComponent<RawImage>().texture;
                                historyObj = obj;
                                ShowHistoryPop();
                            });
                        }
                        else
                        {
                            int index = count;
                            historyItemList[index].name = historyImages[i];
                            // Clears the handler of the work this cell showed before.
                            historyItemList[index].item.GetComponent<Button>().onClick.RemoveAllListeners();

                            int savedIndex = System.Convert.ToInt32(historyName_Array[2]);
                            historyItemList[index].item.transform.Find("mask/history").GetComponent<RawImage>().texture = www.texture;
                            if (lineTexture != null)
                            {
                                historyItemList[index].item.transform.Find("mask/line").GetComponent<RawImage>().texture = lineTexture;
                            }
                            historyItemList[index].item.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                Config.sharedConfig.albumFolder = historyName_Array[0];
                                Config.sharedConfig.textureName = historyName_Array[1];
                                Config.sharedConfig.ImageUrl = Config.sharedConfig.assetsPath + "/" + Config.sharedConfig.albumFolder + "/" + Config.sharedConfig.textureName + "_color.png";
                                Config.sharedConfig.svgUrl = Config.sharedConfig.assetsPath + "/" + Config.sharedConfig.albumFolder + "/" + Config.sharedConfig.textureName + "_svg.svg";
                                Config.sharedConfig.isNewTexture = false;
                                Config.sharedConfig.historyIndex = savedIndex;
                                popAnim.gameObject.transform.Find("HistoryPop/bg/history").GetComponent<RawImage>().texture = historyItemList[index].item.transform.Find("mask/history").GetComponent<RawImage>().texture;
                                popAnim.gameObject.transform.Find("HistoryPop/bg/history/line").GetComponent<RawImage>().texture = historyItemList[index].item.transform.Find("mask/line").GetComponent<RawImage>().texture;
                                historyObj = historyItemList[index];
                                ShowHistoryPop();

                            });
                        }

                        count++;
                    }
                }

                Resources.UnloadUnusedAssets();
            }
            // Trims surplus pooled cells, as in LoadTextures.
            while (historyItemList.Count > count)
            {
                Destroy(historyItemList[count].item);
                historyItemList.Remove(historyItemList[count]);
            }
            // When returning from painting, the loading overlay is left for the LoadTextures
            // reopen in LoadAlbum to hide.
            if (!Config.sharedConfig.isBackFromGamePlay)
            {
                loading.SetActive(false);
            }
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Back one step: from the "my work" tab to the album tab, from the album tab to the select
        /// panel; on the select panel it only plays the sound.
        /// </summary>
        public void showSelectPanel()
        {
            if (isShowMain)
            {
                if (!isMyWorkPanelShow)
                {
                    selectPanel.SetActive(true);
                    mianPanel.SetActive(false);
                    isShowMain = false;
                }
                else
                {
                    showAlbumPanel();
                }
            }
            SoundManager.instance.PlayBtnSound();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Flags the main panel as shown; if a new work was saved, shows the "new" badge and plays
        /// its animation.
        /// </summary>
        public void showMianPanel()
        {
            isShowMain = true;
            selectPanel.SetActive(false);
            mianPanel.SetActive(true);
            if (Config.sharedConfig.isSaveNewTexture)
            {
                newImage.SetActive(true);
                myWorkAnim.Play("myWorkAnim");
            }
        }

        public void showAlbumPanel()
        {
            albumBtn.image.sprite = dict_BtnImagesAsset["AlbumBtn"].sprite_on;
            myWorkBtn.image.sprite = dict_BtnImagesAsset["MyWorkBtn"].sprite_off;
            albumPanel.SetActive(true);
            myWorkPanel.SetActive(false);
            isMyWorkPanelShow = false;
            SoundManager.instance.PlayBtnSound();
        }

        /// <summary>
        /// Opening "my work" counts as seeing the new work: the flag is cleared, the badge hidden
        /// and its rotation reset, and its animator turned off so it cannot turn it again.
        /// </summary>
        public void showMyWorkPanel()
        {
            albumBtn.image.sprite = dict_BtnImagesAsset["AlbumBtn"].sprite_off;
            myWorkBtn.image.sprite = dict_BtnImagesAsset["MyWorkBtn"].sprite_on;
            albumPanel.SetActive(false);
            myWorkPanel.SetActive(true);
            isMyWorkPanelShow = true;
            Config.sharedConfig.isSaveNewTexture = false;
            newImage.SetActive(false);
            newImage.gameObject.transform.eulerAngles = Vector3.zero;
            myWorkAnim.enabled = false;
            SoundManager.instance.PlayBtnSound();
        }

        /// <summary>
        /// isHistoryPopShow is what makes Escape close the popup instead of leaving the panel.
        /// </summary>
        public void HideHistoryPop()
        {
            isHistoryPopShow = false;
            SoundManager.instance.PlayPop();
            popAnim.Play("hideHistoryPop");
        }

        public void ShowHistoryPop()
        {
            isHistoryPopShow = true;
            SoundManager.instance.PlayPop();
            popAnim.Play("showHistoryPop");
        }

        /// <summary>
        /// Opens the work chosen in the popup; the history cell's click already set albumFolder,
        /// textureName, historyIndex and isNewTexture false.
        /// </summary>
        public void HistoryPop_continueBtn()
        {
            SoundManager.instance.PlayPop();
            SceneManager.LoadSceneAsync("PaintGamePage");
        }

        /// <summary>
        /// Removes the work shown in the popup: rebuilds its "folder_name_index" key from Config,
        /// drops it from HistoryImages and deletes its PNG. It relies on a history click having set
        /// those values and historyObj.
        /// </summary>
        public void HistoryPop_deleteBtn()
        {
            if (Config.sharedConfig.HistoryImages.Contains(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_" + Config.sharedConfig.historyIndex))
            {
                List<string> list = Config.sharedConfig.HistoryImages;
                list.Remove(Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_" +Config.sharedConfig.historyIndex);
                Config.sharedConfig.HistoryImages = list;
            }
            // File.Delete does not throw when the file is already gone.
            File.Delete(Application.persistentDataPath + "/" + Config.sharedConfig.albumFolder + "_" + Config.sharedConfig.textureName + "_history_" + Config.sharedConfig.historyIndex + ".png");
            Destroy(historyObj.item);
            historyItemList.Remove(historyObj);
            // Unlike LoadHistory, this checks the remaining cells.
            if (historyItemList.Count <= 0)
            {
                noWorkImage.SetActive(true);
            }
            else
            {
                noWorkImage.SetActive(false);
            }
            HideHistoryPop();
        }

        /// <summary>
        /// Ends the analytics page named "Paint" before loading HomeScene.
        /// </summary>
        public void backToHome()
        {
            Umeng.Analytics.PageEnd("Paint");
            SceneManager.LoadSceneAsync("HomeScene");
            SoundManager.instance.PlayBtnSound();
        }

        private void Update()
        {
            // Escape steps back one level: closes the work popup, else runs showSelectPanel, and
            // on the select panel leaves for the home scene.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (isShowMain)
                {
                    if (isHistoryPopShow)
                    {
                        HideHistoryPop();
                    }
                    else
                    {
                        showSelectPanel();
                    }
                }
                else
                {
                    backToHome();
                }
            }
        }
    }
}
