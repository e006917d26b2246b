/*
 * Runs a circular button arc like the colour selector but swaps each button's sprite between on
 * and off versions to mark the item centred at the top. Awake narrows the spacing on wider
 * screens, loads the sprite pairs, links and lays out the ring, and only then wires the taps, all
 * before the first frame. Taps animate the chosen item to the top, drags turn the arc a fixed step
 * per event, and ending a drag snaps and taps the centred item. curId, set wherever an item is
 * found in the centre band, anchors every re-layout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ChildPaintGame
{
    public class ModeCircleScrollRect : UIBehaviour, IDragHandler, IEndDragHandler
    {
        public Transform content;

        public List<Item> list_item;
        //颜色按钮的记录
        private int curId;
        //实时更新的按钮图片资源
        private Dictionary<string, BtnImagesAsset> dict_BtnImagesAsset;
        //实时更新的按钮数量
        public int updateItemNum = 2;

        public int radius = 250;

        public int intervalAngle = 30;

        public int posOffsetY = 150;

        public float speed = 20f;

        private Vector3 selectScale = new Vector3(1.2f, 1.2f, 1.2f);
        protected override void Awake()
        {
            // A height-to-width ratio of at most 1.6 halves the spacing: 2048×1536 gives 1.33 and
            // 15 degrees, 1920×1080 gives 1.78 and keeps 30. At 15 the band half-width is 7 by
            // integer division.
            if((float)Screen.height / Screen.width <= 1.6)
            {
                intervalAngle = 15;
            }
            // Sprites load first because InitItemList ends in UpdateItemPos, which reads
            // dict_BtnImagesAsset; listeners come after it because Init assigns the ids they
            // capture.
            LoadBtnImagesAsset();
            InitItemList();
            foreach (var item in list_item)
            {
                var id = item.id;
                
                // A tap during a move stops it, so one move runs at a time.
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (curId == id) return;
                    StopAllCoroutines();
                    StartCoroutine(MoveItem(id));
                });
            }
        }

        /// <summary>
        /// 导入按钮资源
        /// </summary>
        private void LoadBtnImagesAsset()
        {
             dict_BtnImagesAsset = new Dictionary<string, BtnImagesAsset>();

            // Loads every BtnImagesAsset under a Resources folder of this name; Add throws if two
            // assets share a btnName.
            var btnAssets = Resources.LoadAll<BtnImagesAsset>("btnImagesAssetFolder");

            foreach(var i in btnAssets)
            {
                dict_BtnImagesAsset.Add(i.btnName, i);
            }
        }
        private void InitItemList()
        {
            for (int i = 0; i < list_item.Count; i++)
            {
                list_item[i].Init(i, list_item[(i - 1 + list_item.Count) % list_item.Count], list_item[(i + 1) % list_item.Count]);
                int angle = (i * intervalAngle) % 360;
                list_item[i].currAngle = angle;
                float x = radius * Mathf.Sin(angle * Mathf.PI / 180);
                float y = (radius / 2) * Mathf.Cos(angle * Mathf.PI / 180);
                list_item[i].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y - posOffsetY);
            }
            // Centres item 0, which sets curId to 0 and gives it the on sprite.
            UpdateItemPos(0);
        }

        /// <summary>
        /// Snaps the indexed item to 360 and shows updateItemNum neighbours per side; with 2 and
        /// spacing 30 that is 300, 330, 360, 30, 60.
        /// </summary>
        private void UpdateItemPos(int index)
        {
            foreach (var item in list_item)
            {
                item.gameObject.SetActive(false);
            }

            var curItem = list_item[index];
            curItem.gameObject.SetActive(true);
            curItem.currAngle = 360f;
            curItem.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(radius * Mathf.Sin(curItem.currAngle * Mathf.PI / 180), radius * Mathf.Cos(curItem.currAngle * Mathf.PI / 180) - posOffsetY);
            curItem.transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, 360f - curItem.currAngle);

            UpdatePreviousItem(curItem, updateItemNum);
            UpdateNextItem(curItem, updateItemNum);
            // Each item in the band sets curId, so the last such item in list order wins; every
            // item gets exactly one of its two sprites.
            foreach (var item in list_item)
            {
                if (item.currAngle < intervalAngle / 2 || (360 - item.currAngle) % 360 < intervalAngle / 2)
                {
                    curId = item.id;
                    item.GetComponent<Image>().sprite = dict_BtnImagesAsset[item.gameObject.name].sprite_on;
                }
                else
                {
                    item.GetComponent<Image>().sprite = dict_BtnImagesAsset[item.gameObject.name].sprite_off;
                }
            }
        }

        /// <summary>
        /// 更新前几个数据
        /// </summary>
        /// <param name="item"></param>
        /// <param name="i"></param>
        public void UpdatePreviousItem(Item item, int i = 1)
        {
            // Each step places an item intervalAngle before its nextItem; adding 360 keeps the C#
            // remainder non-negative, so 360 gives 330, then 300.
            var pre = item.preItem;
            for (int a = 1; a <= i; a++)
            {
                pre.gameObject.SetActive(true);
                pre.currAngle = (pre.nextItem.currAngle - intervalAngle + 360) % 360;
                pre.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(radius * Mathf.Sin(pre.currAngle * Mathf.PI / 180), radius * Mathf.Cos(pre.currAngle * Mathf.PI / 180) - posOffsetY);
                pre.transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, 360f - pre.currAngle);

                pre = pre.preItem;
            }
        }

        /// <summary>
        /// 更新后几个数据
        /// </summary>
        /// <param name="item"></param>
        /// <param name="i"></param>
        public void UpdateNextItem(Item item, int i = 1)
        {
            // Each step places an item intervalAngle after its preItem, so 360 gives 30, then 60.
            var next = item.nextItem;
            for (int a = 1; a <= i; a++)
            {
                next.gameObject.SetActive(true);
                next.currAngle = (next.preItem.currAngle + intervalAngle + 360) % 360;
                next.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(radius * Mathf.Sin(next.currAngle * Mathf.PI / 180), radius * Mathf.Cos(next.currAngle * Mathf.PI / 180) - posOffsetY);
                next.transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, 360f - next.currAngle);

                next = next.nextItem;
            }
        }

        /// <summary>
        /// 移动下一个
        /// </summary>
        /// <returns></returns>
        private IEnumerator MoveItem(int id)
        {
            // The tapped item climbs to 360 if its angle is above 180, otherwise falls to 0, at
            // speed degrees per second.
            if (curId == id) yield break;
            var curAngle = list_item[id].currAngle;
            // WaitUntil evaluates this once per frame, so each call is one animation frame; at 20
            // degrees per second an item at 30 reaches 0 in about 1.5 seconds.
            yield return new WaitUntil(() => {
                curAngle += curAngle > 180 ? speed * Time.deltaTime : -speed * Time.deltaTime;
                foreach (var item in list_item)
                {
                    item.gameObject.SetActive(false);
                }

                var curItem = list_item[id];
                curItem.gameObject.SetActive(true);
                // Only the drawn angle is wrapped, so curAngle can pass 0 or 360 and end the wait.
                curItem.currAngle = curAngle + 360;
                curItem.currAngle %= 360;
                curItem.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(radius * Mathf.Sin(curItem.currAngle * Mathf.PI / 180), radius * Mathf.Cos(curItem.currAngle * Mathf.PI / 180) - posOffsetY);
                curItem.transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, 360f - curItem.currAngle);

                UpdatePreviousItem(curItem, updateItemNum);
                UpdateNextItem(curItem, updateItemNum);

                foreach (var item in list_item)
                {
                    // curId follows whichever item sits in the band this frame, not the tapped
                    // one, and the final UpdateItemPos(curId) snaps that item to the top.
                    if (item.currAngle < intervalAngle / 2 || (360 - item.currAngle + 360) % 360 < intervalAngle / 2)
                    {
                        curId = item.id;
                        item.GetComponent<Image>().sprite = dict_BtnImagesAsset[item.gameObject.name].sprite_on;
                    }
                    else
                    {
                        item.GetComponent<Image>().sprite = dict_BtnImagesAsset[item.gameObject.name].sprite_off;
                    }
                }

                // Tested after the step, so at least one frame runs and the last step may
                // overshoot slightly before the snap.
                return (curAngle >= 360f || curAngle <= 0f);
            });

            UpdateItemPos(curId);

        }

        public void OnDrag(PointerEventData eventData)
        {
            // Moves under 4 pixels are ignored; larger ones turn the anchor a fixed
            // speed·deltaTime in the drag's direction, about 0.33 degrees at 60 frames per second,
            // whatever the distance.
            if (Mathf.Abs(eventData.delta.x) < 4f) { return; }
            var angle = 0f;
            angle += eventData.delta.x > 0 ? speed * Time.deltaTime : -speed * Time.deltaTime;
            foreach (var item in list_item)
            {
                item.gameObject.SetActive(false);
            }

            var curItem = list_item[curId];
            curItem.gameObject.SetActive(true);
            // Adding 360 before % keeps a result just below 0 in range: 0.2 − 0.33 + 360 wraps to
            // 359.87.
            curItem.currAngle += angle + 360;
            curItem.currAngle %= 360;
            curItem.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(radius * Mathf.Sin(curItem.currAngle * Mathf.PI / 180), radius * Mathf.Cos(curItem.currAngle * Mathf.PI / 180) - posOffsetY);
            curItem.transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, 360f - curItem.currAngle);

            UpdatePreviousItem(curItem, updateItemNum);
            UpdateNextItem(curItem, updateItemNum);
            // A neighbour entering the band takes curId, so the next drag event turns the arc
            // around that item.
            foreach (var item in list_item)
            {
                if (item.currAngle < intervalAngle / 2 || (360 - item.currAngle) % 360 < intervalAngle / 2)
                {
                    curId = item.id;
                    item.GetComponent<Image>().sprite = dict_BtnImagesAsset[item.gameObject.name].sprite_on;
                }
                else
                {
                    item.GetComponent<Image>().sprite = dict_BtnImagesAsset[item.gameObject.name].sprite_off;
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Snaps the item currently in the band to the top before acting on it.
            UpdateItemPos(curId);
            // Invoking onClick runs every listener on the centred button, so ending a drag behaves
            // like a tap on it.
            var item = list_item[curId];
            // Invoking the centred button's click starts no move, because its id already equals
            // curId.
            item.GetComponent<Button>().onClick.Invoke();
        }
    }
}
