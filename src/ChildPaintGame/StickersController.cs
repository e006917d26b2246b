using UnityEngine;
using UnityEngine.UI;

namespace ChildPaintGame
{
    /// <summary>
    /// Sits on a stickers holder and places the stickers picked from the sticker scroll in it.
    /// </summary>
    public class StickersController : MonoBehaviour
    {
        /// <summary>
        /// Adds a sticker Image with the sprite at the holder's centre, at its own size, above
        /// the stickers already placed.
        /// </summary>
        public void InstantiateSticker(Sprite sprite)
        {
            GameObject sticker = new GameObject("sticker");
            Image image = sticker.AddComponent<Image>();
            image.sprite = sprite;
            sticker.transform.SetParent(transform, false);
            sticker.transform.SetAsLastSibling();
            if (sprite != null)
            {
                image.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }
    }
}
