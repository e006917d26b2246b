using System;
using System.IO;
using ChildPaintGame;
using LitJson;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The engine's part at start: paths, what Resources serves, one builder per scene.
    /// </summary>
    public static class Game
    {
        /// <summary>The repository folder (the one holding src/StreamingAssets), found from the program's folder up.</summary>
        public static string Root
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (dir != null && !Directory.Exists(System.IO.Path.Combine(dir, "src", "StreamingAssets")))
                    dir = System.IO.Path.GetDirectoryName(dir);
                return dir ?? Directory.GetCurrentDirectory();
            }
        }

        /// <summary>Fresh engine state with saves kept in persistentFolder and the remote hosts answered from remoteFolder (null: unreachable).</summary>
        public static void Setup(string persistentFolder, string remoteFolder = null)
        {
            Directory.CreateDirectory(persistentFolder);
            Host.StreamingAssetsFolder = System.IO.Path.Combine(Root, "src", "StreamingAssets");
            Host.PersistentDataFolder = persistentFolder;
            WWW.RemoteRoot = remoteFolder;
            Host.Reset();
            Host.Build(() =>
            {
                RegisterButtonImages("AlbumBtn", "MyWorkBtn");
                // The app ships the images of every album it lists: the bundled ones and those the remote Album.json names.
                string remoteAlbums = remoteFolder == null ? "" : System.IO.Path.Combine(remoteFolder, "paint-assets.example", "Album.json");
                foreach (string file in new[] { System.IO.Path.Combine(Host.StreamingAssetsFolder, "Album.json"), remoteAlbums })
                    if (File.Exists(file))
                        foreach (JsonData album in JsonMapper.ToObject(File.ReadAllText(file)))
                            if (Resources.Load<BtnImagesAsset>("btnImagesAssetFolder/" + album["name"]) == null) RegisterButtonImages(album["name"].ToString());
                HomeScenes.Register();
                MenuScene.Register();
                PaintScene.Register();
                DrawScenes.Register();
                PuzzleScenes.Register();
            });
        }

        /// <summary>The on and off images of buttons, as the btnImagesAssetFolder assets hold them.</summary>
        public static void RegisterButtonImages(params string[] names)
        {
            foreach (string name in names)
            {
                var asset = new BtnImagesAsset();
                asset.name = name;
                asset.btnName = name;
                asset.sprite_on = Kit.Blank(name + "_on");
                asset.sprite_off = Kit.Blank(name + "_off");
                Host.RegisterResource("btnImagesAssetFolder/" + name, asset);
            }
        }
    }
}
