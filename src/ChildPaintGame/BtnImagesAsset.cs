using UnityEngine;

namespace ChildPaintGame
{
    /// <summary>
    /// The on and off sprites of one button, found by btnName among the assets under
    /// Resources/btnImagesAssetFolder.
    /// </summary>
    public class BtnImagesAsset : ScriptableObject
    {
        public string btnName;
        public Sprite sprite_on;
        public Sprite sprite_off;
    }
}
