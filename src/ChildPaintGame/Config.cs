/*
 * Holds shared settings and session state in one instance reached through the static sharedConfig.
 * Its constructor fills a named colour table, and the other fields hold file paths, drawing
 * parameters and flags that other code reads and sets. Three list properties keep string lists in
 * PlayerPrefs by joining entries with a newline on write and splitting on read, so each get
 * returns a fresh list parsed from storage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace ChildPaintGame
{
    public class Config
    {
        /// <summary>
        /// Built when the instance is created; it repeats the default albumFolder and textureName
        /// values but is not derived from them, so changing those fields leaves this path as it is.
        /// </summary>
        public string ImageUrl = Application.streamingAssetsPath + "/zwfolder/zw01_color.png";

        public string svgUrl = Application.streamingAssetsPath + "/zwfolder/zw01_svg.svg";

        public int Width = 1024;
        public int Height = 1024;

        public string albumFolder = "zwfolder";

        public string textureName = "zw01";

        public float lineWidth = 15;



        /// <summary>
        /// 与多少距离中间插值
        /// </summary>
        public float minPointDistance = 4;

        /// <summary>
        /// 多少个像素值做一排插值
        /// </summary>
        public int maxFillPerImage = 16;

        /// <summary>
        /// max=200 40倍插值效果最好
        /// </summary>
        public int InterpolationRatio = 4;

        /// <summary>
        /// Written after every entry, the last included, and dropped on read; an entry that itself
        /// contains a newline would come back split in two.
        /// </summary>
        private string s_listSeparator = "\n";

        private string s_historyImages = "history_images";

        private string s_cacheToLocal = "cacheToLocal";

        /// <summary>
        /// 颜色表
        /// </summary>
        public Dictionary<string, Color> ColorDict;

        public GameMode Mode = GameMode.Fill;

        /// <summary>
        /// Opaque blue by default; Color32 channels are bytes from 0 to 255.
        /// </summary>
        public Color32 currentColor = new Color32(0, 0, 255, 255);

        public FreeDrawMode curFreeDrawMode;

        public string assetsPath;
        public string lastAlbum;
        public string lastAssetsPath;

        public bool isBackFromGamePlay;

        public bool isSaveNewTexture;

        public bool isNewTexture;


        public bool UnLockAll;

        public int historyIndex;

        public BrushType brushType;

        /// <summary>
        /// Created by the static initializer; every caller shares this one instance and its fields.
        /// </summary>
        public static Config sharedConfig = new Config();


        /// <summary>
        /// CircleScrollRect checks this each frame and builds its ring only once it is true.
        /// </summary>
        public bool isPenAndStickerLoaded;

        public Config()
        {
            // Each channel is a 0–255 value divided by 255 to reach Unity's 0–1 range; the
            // three-argument Color constructor sets alpha to 1.
            ColorDict = new Dictionary<string, Color>();
            ColorDict.Add("Scarlet", new Color(1f * 253f / 255f, 1f * 14f / 255f, 1f * 50 / 255f));
            ColorDict.Add("Sunset Orange", new Color(1f * 254f / 255f, 1f * 76f / 255f, 1f * 64f / 255f));
            ColorDict.Add("Vivid Tangerine", new Color(1f * 255f / 255f, 1f * 153f / 255f, 1f * 128f / 255f));
            ColorDict.Add("Macaroni and Cheese", new Color(1f * 255f / 255f, 1f * 185f / 255f, 1f * 123f / 255f));
            ColorDict.Add("Mango Tango", new Color(1f * 231f / 255f, 1f * 114f / 255f, 1f * 0f / 255f));
            ColorDict.Add("Banana Mania", new Color(1f * 251f / 255f, 1f * 231f / 255f, 1f * 178f / 255f));
            ColorDict.Add("Dandelion", new Color(1f * 254f / 255f, 1f * 216f / 255f, 1f * 93f / 255f));
            ColorDict.Add("Canary", new Color(1f * 255f / 255f, 1f * 255f / 255f, 1f * 153f / 255f));
            ColorDict.Add("Inchworm", new Color(1f * 175f / 255f, 1f * 227f / 255f, 1f * 19f / 255f));
            ColorDict.Add("Asparagus", new Color(1f * 0f / 255f, 1f * 0f / 255f, 1f * 0f / 255f));
            ColorDict.Add("Granny Smith Apple", new Color(1f * 0f / 255f, 1f * 224f / 255f, 1f * 147f / 255f));
            ColorDict.Add("Fern", new Color(1f * 99f / 255f, 1f * 183f / 255f, 1f * 108f / 255f));
            ColorDict.Add("Shamrock", new Color(1f * 51f / 255f, 1f * 204f / 255f, 1f * 153f / 255f));
            ColorDict.Add("Mountain Meadow", new Color(1f * 26f / 255f, 1f * 179f / 255f, 1f * 133f / 255f));
            ColorDict.Add("Jungle Green", new Color(1f * 41f / 255f, 1f * 171f / 255f, 1f * 135f / 255f));
            ColorDict.Add("Caribbean Green", new Color(1f * 0f / 255f, 1f * 204f / 255f, 1f * 153f / 255f));
            ColorDict.Add("Tropical Rain Forest", new Color(1f * 0f / 255f, 1f * 117f / 255f, 1f * 94f / 255f));
            ColorDict.Add("Robin's Egg Blue", new Color(1f * 0f / 255f, 1f * 204f / 255f, 1f * 204f / 255f));
            ColorDict.Add("Teal Blue", new Color(1f * 0f / 255f, 1f * 128f / 255f, 1f * 128f / 255f));
            ColorDict.Add("Outer Space", new Color(1f * 45f / 255f, 1f * 56f / 255f, 1f * 58f / 255f));
            ColorDict.Add("Pacific Blue", new Color(1f * 0f / 255f, 1f * 157f / 255f, 1f * 196 / 255f));
            ColorDict.Add("Cerulean", new Color(1f * 2f / 255f, 1f * 164f / 255f, 1f * 211f / 255f));
            ColorDict.Add("Denim", new Color(1f * 21f / 255f, 1f * 96f / 255f, 1f * 189f / 255f));
            ColorDict.Add("Bluetiful", new Color(1f * 60f / 255f, 1f * 105f / 255f, 1f * 231f / 255f));
            ColorDict.Add("Wild Blue Yonder", new Color(1f * 122f / 255f, 1f * 137f / 255f, 1f * 184f / 255f));
            ColorDict.Add("Indigo", new Color(1f * 79f / 255f, 1f * 105f / 255f, 1f * 198f / 255f));
            ColorDict.Add("Manatee", new Color(1f * 141f / 255f, 1f * 144f / 255f, 1f * 161f / 255f));
            ColorDict.Add("Blue Bell", new Color(1f * 153f / 255f, 1f * 153f / 255f, 1f * 204f / 255f));
            ColorDict.Add("Purple Heart", new Color(1f * 101f / 255f, 1f * 45f / 255f, 1f * 193f / 255f));
            ColorDict.Add("Royal Purple", new Color(1f * 107f / 255f, 1f * 63f / 255f, 1f * 160f / 255f));
            ColorDict.Add("Wisteria", new Color(1f * 201f / 255f, 1f * 160f / 255f, 1f * 220f / 255f));
            ColorDict.Add("Vivid Violet", new Color(1f * 128f / 255f, 1f * 55f / 255f, 1f * 144f / 255f));
            ColorDict.Add("Purple Mountains Majesty", new Color(1f * 214f / 255f, 1f * 174f / 255f, 1f * 221f / 255f));
            ColorDict.Add("Fuchsia", new Color(1f * 193f / 255f, 1f * 84f / 255f, 1f * 193f / 255f));
            ColorDict.Add("Pink Flamingo", new Color(1f * 252f / 255f, 1f * 116f / 255f, 1f * 253f / 255f));
            ColorDict.Add("Jazzberry Jam", new Color(1f * 165f / 255f, 1f * 11f / 255f, 1f * 94f / 255f));
            ColorDict.Add("Eggplant", new Color(1f * 97f / 255f, 1f * 64f / 255f, 1f * 81f / 255f));
            ColorDict.Add("Cerise", new Color(1f * 218f / 255f, 1f * 50f / 255f, 1f * 135f / 255f));
            ColorDict.Add("Wild Strawberry", new Color(1f * 255f / 255f, 1f * 51f / 255f, 1f * 153f / 255f));
            ColorDict.Add("Cotton Candy", new Color(1f * 255f / 255f, 1f * 183f / 255f, 1f * 213f / 255f));
            ColorDict.Add("Razzmatazz", new Color(1f * 227f / 255f, 1f * 11f / 255f, 1f * 92 / 255f));
            ColorDict.Add("Pig Pink", new Color(1f * 253f / 255f, 1f * 215f / 255f, 1f * 228 / 255f));
            ColorDict.Add("Blush", new Color(1f * 219f / 255f, 1f * 80f / 255f, 1f * 121f / 255f));
            ColorDict.Add("Tickle Me Pink", new Color(1f * 252f / 255f, 1f * 128f / 255f, 1f * 165f / 255f));
            ColorDict.Add("Mauvelous", new Color(1f * 240f / 255f, 1f * 145f / 255f, 1f * 169f / 255f));
            ColorDict.Add("Pink Sherbert", new Color(1f * 247f / 255f, 1f * 163f / 255f, 1f * 142f / 255f));
            ColorDict.Add("Fuzzy Wuzzy", new Color(1f * 135f / 255f, 1f * 66f / 255f, 1f * 31f / 255f));
            ColorDict.Add("Beaver", new Color(1f * 146f / 255f, 1f * 111f / 255f, 1f * 91f / 255f));
            ColorDict.Add("Tumbleweed", new Color(1f * 222f / 255f, 1f * 166f / 255f, 1f * 129f / 255f));
            ColorDict.Add("Desert Sand", new Color(1f * 237f / 255f, 1f * 201f / 255f, 1f * 175f / 255f));
            ColorDict.Add("Almond", new Color(1f * 238f / 255f, 1f * 217f / 255f, 1f * 196f / 255f));
            ColorDict.Add("Shadow", new Color(1f * 131f / 255f, 1f * 112f / 255f, 1f * 80f / 255f));
            ColorDict.Add("Timberwolf", new Color(1f * 217f / 255f, 1f * 214f / 255f, 1f * 207f / 255f));
            ColorDict.Add("Antique Brass", new Color(1f * 200f / 255f, 1f * 138f / 255f, 1f * 101f / 255f));
            ColorDict.Add("White", new Color(1f * 255f / 255f, 1f * 255f / 255f, 1f * 255f / 255f));
        }

        /// <summary>
        /// 清除被缓存的本地图片
        /// </summary>
        public void DeleteLocalData()
        {
            // Removes only the cacheToLocal list; the unlock and history lists stay.
            PlayerPrefs.DeleteKey(s_cacheToLocal);
        }

        /// <summary>
        /// The getter returns a new list parsed from PlayerPrefs, so adding to it stores nothing;
        /// assign the changed list back through the setter to persist it.
        /// </summary>
        public List<string> cacheToLocal
        {
            get
            {
                return GetStringList(s_cacheToLocal);
            }
            set
            {
                SetStringList(s_cacheToLocal, value);
            }
        }

        /// <summary>
        /// Same storage pattern, under its own fixed key.
        /// </summary>
        public List<string> UnLock
        {
            get
            {
                return GetStringList("UnLockItem");
            }
            set
            {
                SetStringList("UnLockItem", value);
            }
        }
        /// <summary>
        /// Same pattern again, keyed by s_historyImages.
        /// </summary>
        public List<string> HistoryImages
        {
            get
            {
                return GetStringList(s_historyImages);
            }
            set
            {
                SetStringList(s_historyImages, value);
            }
        }

        /// <summary>
        /// A missing or empty key gives an empty list; otherwise the string is split and empty
        /// pieces dropped, so "a\nb\n" gives ["a", "b"] and "\n\n" gives an empty list.
        /// </summary>
        public List<string> GetStringList(string key)
        {
            string str = GetString(key);
            if (string.IsNullOrEmpty(str))
            {
                return new List<string>();
            }
            return (from s in str.Split(new string[] { s_listSeparator }, System.StringSplitOptions.RemoveEmptyEntries) select s).ToList<string>();
        }

        /// <summary>
        /// A null list is ignored and leaves the stored value unchanged, while an empty list stores
        /// an empty string that reads back as an empty list; ["a", "b"] is stored as "a\nb\n".
        /// </summary>
        public void SetStringList(string key, List<string> list)
        {
            if (list != null)
            {
                StringBuilder str = new StringBuilder();
                for (int i = 0; i < list.Count; i++)
                {
                    str.Append(list[i]).Append(s_listSeparator);
                }
                SetString(key, str.ToString());
            }
        }

        public string GetString(string key)
        {
            // Missing keys read as an empty string.
            return PlayerPrefs.GetString(key, string.Empty);
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        /// <summary>
        /// Reads a caller-named PlayerPrefs int, 0 when missing; it neither reads nor sets the
        /// historyIndex field.
        /// </summary>
        public int GetHistoryIndex(string key)
        {
            return PlayerPrefs.GetInt(key, 0);
        }

        /// <summary>
        /// Stores under the caller's key; the historyIndex field is left unchanged.
        /// </summary>
        public void SetHistoryIndex(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

    }
}
