/*
 * These tests cover MainMenu's MianController. The album list comes from a remote Album.json, or
 * from the shipped StreamingAssets albums when the remote cannot be reached. Opening an album
 * builds tiles with lock overlays, caches each line picture into Play.Data and records it in
 * cacheToLocal. Tapping a tile either fills in Config and loads PaintGamePage, or asks for a
 * rewarded video. My Work lists saved pictures from HistoryImages that have a file. Open waits
 * half a second for the menu to load, and Remote builds a temporary host folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChildPaintGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Path = System.IO.Path;

namespace Tests
{
    /// <summary>MainMenu: album list, album pictures and locks, navigation, My Work.</summary>
    public class MenuTests
    {
        static Config C => Config.sharedConfig;
        static MianController Menu => Object.FindObjectOfType<MianController>();
        /// <summary>
        /// This is the shipped assets folder that Remote copies from.
        /// </summary>
        static string Shipped => Path.Combine(Example.Game.Root, "src", "StreamingAssets");

        static void Open(string scene = "MainMenu", string remote = null)
        {
            Play.Start(scene, remote);
            Play.Run("wait 0.5");
        }

        static void OpenAlbum(int i)
        {
            if (Menu.mianPanel.activeSelf) Play.Run("click mianPanel/back", "wait 0.2"); // showSelectPanel
            EventSystemClick(Menu.albumItemParent.GetChild(i).gameObject);
            Play.Run("wait 0.5");
        }

        static void EventSystemClick(GameObject go)
        {
            // HostClick is followed by one frame so the click handlers run.
            UnityEngine.EventSystems.EventSystem.HostClick(go);
            Host.Frame();
        }

        static GameObject Tile(int i) => Menu.textureItemList[i].item;
        /// <summary>
        /// A tile's lock overlay is its second child; while it is active the picture is locked.
        /// </summary>
        static bool Locked(int i) => Tile(i).transform.GetChild(1).gameObject.activeSelf;
        static Texture Line(GameObject tile) => tile.transform.Find("mask/line").GetComponent<RawImage>().texture;

        static void Png(string path, int size)
        {
            // A blank texture of a given size; its width tells the tests which file was loaded.
            var t = new Texture2D(size, size);
            File.WriteAllBytes(path, t.EncodeToPNG());
        }

        /// <summary>A remote folder whose Album.json lists the shipped zwfolder and "small": a missing picture and zw02 marked islock false.</summary>
        static string Remote()
        {
            // Each call uses a unique temp root, and the host folder's parent is returned as that
            // root.
            string host = Path.Combine(Path.GetTempPath(), "menu-remote-" + System.Guid.NewGuid().ToString("N"), "paint-assets.example");
            Directory.CreateDirectory(Path.Combine(host, "small"));
            File.WriteAllText(Path.Combine(host, "Album.json"), "[{\"name\":\"zwfolder\",\"folder\":\"zwfolder\"},{\"name\":\"small\",\"folder\":\"small\"}]");
            CopyDir(Path.Combine(Shipped, "zwfolder"), Path.Combine(host, "zwfolder"));
            // The "small" album lists "gone", which has no files, and zw02 marked unlocked; only
            // zw02's line picture is copied.
            File.WriteAllText(Path.Combine(host, "small", "images.json"), "{\"TextureName\":[{\"name\":\"gone\"},{\"name\":\"zw02\",\"islock\":false}]}");
            File.Copy(Path.Combine(Shipped, "zwfolder", "zw02_line.png"), Path.Combine(host, "small", "zw02_line.png"));
            return Path.GetDirectoryName(host);
        }

        static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            // Only files are copied, not subfolders.
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        }

        [Fact]
        public void AlbumListFallsBackToShippedAlbumsWhenRemoteUnreachable()
        {
            Open();
            // The assets path falls back to streamingAssetsPath.
            Assert.Equal(Application.streamingAssetsPath, C.assetsPath);
            var btn = Menu.albumItemParent.GetChild(0).GetComponent<Button>();
            Assert.Equal(1, Menu.albumItemParent.childCount);
            // Albums in the list show their folder name plus "_off"; an open album's title uses
            // "_on".
            Assert.Equal("zwfolder_off", btn.image.sprite.name);
            Assert.Equal("AlbumBtn_on", Menu.albumBtn.image.sprite.name);
            Assert.Equal("MyWorkBtn_off", Menu.myWorkBtn.image.sprite.name);
            Assert.True(Menu.selectPanel.activeSelf && !Menu.mianPanel.activeSelf && !Menu.loading.activeSelf);
            // With no saves, the no-work image is shown.
            Assert.True(Menu.noWorkImage.activeSelf);
        }

        [Fact]
        public void AlbumListComesFromRemoteHostFirst()
        {
            Open(remote: Remote());
            Assert.Equal("https://paint-assets.example/", C.assetsPath);
            // The buttons follow the order in Album.json.
            Assert.Equal(new[] { "zwfolder_off", "small_off" }, Menu.albumItemParent.Cast<Transform>().Select(t => t.GetComponent<Image>().sprite.name));
        }

        [Fact]
        public void OpeningAlbumShowsTilesWithLocksAndCachesLines()
        {
            Open();
            OpenAlbum(0);
            Assert.True(Menu.mianPanel.activeSelf && !Menu.selectPanel.activeSelf && !Menu.loading.activeSelf);
            Assert.Equal("zwfolder_on", Menu.albumPanel.transform.Find("title").GetComponent<Image>().sprite.name);
            Assert.Equal(new[] { "zwfolder_zw01", "zwfolder_zw02" }, Menu.textureItemList.Select(t => t.name));
            Assert.Equal("zw01_line", Line(Tile(0)).name);
            Assert.False(Locked(0));
            // zw02 is locked by default in the shipped album.
            Assert.True(Locked(1));
            // Line pictures are cached as folder_picture_line.
            Assert.Equal(new[] { "zwfolder_zw01_line", "zwfolder_zw02_line" }, C.cacheToLocal);
            // The next opening reads the cached copy: replace it with a 3x3 picture.
            Png(Path.Combine(Play.Data, "zwfolder_zw01_line.png"), 3);
            OpenAlbum(0);
            // A width of 3 shows the cached file was read, and the list is not added to again.
            Assert.Equal(3, Line(Tile(0)).width);
            Assert.Equal(2, C.cacheToLocal.Count);
        }

        [Fact]
        public void SwitchingToAlbumWithFewerPicturesReusesTilesAndDropsTheRest()
        {
            Open(remote: Remote());
            OpenAlbum(0);
            GameObject first = Tile(0), second = Tile(1);
            OpenAlbum(1);
            // The first tile object is reused; the extra one is destroyed, which Unity's null
            // check reports as null.
            Assert.Same(first, Tile(0));
            Assert.Single(Menu.textureItemList);
            Assert.True(second == null); // destroyed
            // "gone" gets no tile, so zw02 is the only one.
            Assert.Equal("small_zw02", Menu.textureItemList[0].name);
            Assert.False(Locked(0)); // "islock": false
            Assert.Equal("small_on", Menu.albumPanel.transform.Find("title").GetComponent<Image>().sprite.name);
            Assert.Contains("small_zw02_line", C.cacheToLocal);
        }

        [Fact]
        public void OpeningUnlockedPictureSetsConfigAndOpensPaintScene()
        {
            Open();
            OpenAlbum(0);
            C.SetHistoryIndex("zwfolder_zw01", 3);
            EventSystemClick(Tile(0));
            Assert.Equal("PaintGamePage", Host.ActiveScene);
            // A new picture opens at the stored index plus one, here 3+1 = 4, with isNewTexture
            // set.
            Assert.Equal(("zwfolder", "zw01", true, 4), (C.albumFolder, C.textureName, C.isNewTexture, C.historyIndex));
            // The URLs are the assets path, the folder and the picture name with its suffix.
            Assert.Equal(Application.streamingAssetsPath + "/zwfolder/zw01_color.png", C.ImageUrl);
            Assert.Equal(Application.streamingAssetsPath + "/zwfolder/zw01_svg.svg", C.svgUrl);
        }

        [Fact]
        public void LockedPictureAsksForVideoAndStaysLockedWithoutReward()
        {
            Open();
            OpenAlbum(0);
            EventSystemClick(Tile(1));
            // A locked tile asks for a video, and without a reward nothing is unlocked.
            Assert.Contains("WatchVideo(1)", AdsManager.Calls);
            Assert.Equal("MainMenu", Host.ActiveScene);
            Assert.True(Locked(1));
            Assert.Empty(C.UnLock);
        }

        [Fact]
        public void RewardedVideoUnlocksPictureForLaterVisits()
        {
            Open();
            OpenAlbum(0);
            AdsManager.TestRewardsVideos = true;
            // No frame runs after the click, so the unlock can be seen before the scene changes.
            UnityEngine.EventSystems.EventSystem.HostClick(Tile(1));
            Assert.Equal(new[] { "zwfolder_zw02" }, C.UnLock);
            Assert.False(Locked(1));
            Host.Frame();
            Assert.Equal("PaintGamePage", Host.ActiveScene);
            // Back from the paint scene (PaintController.Awake sets the flag): the last album reopens, unlocked.
            C.isBackFromGamePlay = true;
            Host.LoadScene("MainMenu");
            Play.Run("wait 0.5");
            Assert.True(Menu.mianPanel.activeSelf);
            // The album reopens on its own with both tiles, and zw02 is no longer locked.
            Assert.Equal(2, Menu.textureItemList.Count);
            Assert.False(Locked(1));
        }

        [Fact]
        public void UnLockAllShowsNoLocks()
        {
            Open();
            // UnLockAll removes the locks even though UnLock is empty.
            C.UnLockAll = true;
            OpenAlbum(0);
            Assert.False(Locked(1));
        }

        /// <summary>Saves as the paint scene writes them: zw01 index 1 and zw02 index 2 with files, zw01 index 3 without; zw01's line cached.</summary>
        static void Saves()
        {
            // Saves are named folder_picture_index, with files named
            // folder_picture_history_index.png.
            C.HistoryImages = new List<string> { "zwfolder_zw01_1", "zwfolder_zw02_2", "zwfolder_zw01_3" };
            Png(Path.Combine(Play.Data, "zwfolder_zw01_history_1.png"), 5);
            Png(Path.Combine(Play.Data, "zwfolder_zw02_history_2.png"), 6);
            Png(Path.Combine(Play.Data, "zwfolder_zw01_line.png"), 7);
            Host.LoadScene("MainMenu");
            Play.Run("wait 0.5");
        }

        static GameObject History(int i) => Menu.historyItemList[i].item;
        static Texture Pic(GameObject tile, string path) => tile.transform.Find(path).GetComponent<RawImage>().texture;

        [Fact]
        public void MyWorkListsSavesNewestFirst()
        {
            Open();
            Saves();
            // The newest save comes first, and zw01_3 has no file so it is left out.
            Assert.Equal(new[] { "zwfolder_zw02_2", "zwfolder_zw01_1" }, Menu.historyItemList.Select(h => h.name));
            Assert.Equal(6, Pic(History(0), "mask/history").width);
            // zw02 has no cached line, so its line image is null; zw01's cached line has width 7.
            Assert.Null(Pic(History(0), "mask/line"));
            Assert.Equal(5, Pic(History(1), "mask/history").width);
            Assert.Equal(7, Pic(History(1), "mask/line").width);
            Assert.False(Menu.noWorkImage.activeSelf);
        }

        [Fact]
        public void HistoryTileOpensPopAndContinueOpensPaintScene()
        {
            Open();
            Saves();
            OpenAlbum(0);
            EventSystemClick(Menu.myWorkBtn.gameObject);
            EventSystemClick(History(1));
            // History(1) is zw01_1, which opens as a saved picture at index 1.
            Assert.Equal(("zwfolder", "zw01", false, 1), (C.albumFolder, C.textureName, C.isNewTexture, C.historyIndex));
            Assert.Equal(Application.streamingAssetsPath + "/zwfolder/zw01_color.png", C.ImageUrl);
            Assert.Equal("showHistoryPop", Menu.popAnim.HostStateName);
            // The pop shows the saved picture with its line on top.
            Assert.Equal(5, Pic(Menu.popAnim.gameObject, "HistoryPop/bg/history").width);
            Assert.Equal(7, Pic(Menu.popAnim.gameObject, "HistoryPop/bg/history/line").width);
            Play.Run("click HistoryPop/bg/continue");
            Assert.Equal("PaintGamePage", Host.ActiveScene);
        }

        [Fact]
        public void DeleteRemovesSaveFileAndTileThenShowsNoWork()
        {
            Open();
            Saves();
            OpenAlbum(0);
            EventSystemClick(Menu.myWorkBtn.gameObject);
            foreach (int left in new[] { 1, 0 })
            {
                GameObject tile = History(0);
                EventSystemClick(tile);
                // The name splits into folder, picture and index, and the file name is rebuilt
                // from those parts.
                string[] name = Menu.historyItemList[0].name.Split('_');
                Play.Run("click HistoryPop/bg/delete");
                Assert.DoesNotContain(string.Join("_", name), C.HistoryImages);
                Assert.False(File.Exists(Path.Combine(Play.Data, $"{name[0]}_{name[1]}_history_{name[2]}.png")));
                Assert.True(tile == null);
                Assert.Equal(left, Menu.historyItemList.Count);
                Assert.Equal(left == 0, Menu.noWorkImage.activeSelf);
                Assert.Equal("hideHistoryPop", Menu.popAnim.HostStateName);
            }
            Assert.Equal(new[] { "zwfolder_zw01_3" }, C.HistoryImages); // the save without a file stays listed
        }

        [Fact]
        public void TabsBackAndEscapeNavigate()
        {
            Open();
            Saves();
            OpenAlbum(0);
            EventSystemClick(Menu.myWorkBtn.gameObject);
            Assert.True(Menu.myWorkPanel.activeSelf && !Menu.albumPanel.activeSelf);
            Assert.Equal(("AlbumBtn_off", "MyWorkBtn_on"), (Menu.albumBtn.image.sprite.name, Menu.myWorkBtn.image.sprite.name));
            EventSystemClick(History(0));
            // Escape closes the history pop before it does any navigation.
            Play.Run("key Escape");
            Assert.Equal("hideHistoryPop", Menu.popAnim.HostStateName);
            Play.Run("key Escape"); // My Work -> Album tab
            Assert.True(Menu.albumPanel.activeSelf && !Menu.myWorkPanel.activeSelf && Menu.mianPanel.activeSelf);
            Assert.Equal(("AlbumBtn_on", "MyWorkBtn_off"), (Menu.albumBtn.image.sprite.name, Menu.myWorkBtn.image.sprite.name));
            Play.Run("key Escape"); // album -> album list
            Assert.True(Menu.selectPanel.activeSelf && !Menu.mianPanel.activeSelf);
            Play.Run("key Escape"); // album list -> home
            // Leaving for home ends the Paint page in analytics.
            Assert.Contains("PageEnd(Paint)", Umeng.Analytics.Calls);
            Assert.Equal("HomeScene", Host.ActiveScene);
        }
    }
}
