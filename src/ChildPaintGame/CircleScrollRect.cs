/*
 * Shows a ring of item buttons as an arc with one item centred at the top and a few neighbours on
 * each side, the rest hidden. Start waits until Config.sharedConfig reports pens and stickers
 * loaded, then links the items into a closed ring, lays them out and wires each tap to an animated
 * move. Every re-layout places one anchor item by angle and walks its preItem and nextItem links
 * outward, spacing each by intervalAngle. Drags turn the anchor directly, and ending a drag snaps
 * the centred item to the top. curId carries the centred item's index between these paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ChildPaintGame
{
    public class CircleScrollRect : UIBehaviour, IDragHandler, IEndDragHandler
    {
        public Transform content;

        /// <summary>
        /// Init gives each entry its list index as id, and curId is used as an index into this
        /// list, so the two always agree.
        /// </summary>
        public List<Item> list_item;
        //颜色按钮的记录
        private int curId;
        //实时更新的按钮数量
        public int updateItemNum = 3;

        /// <summary>
        /// Angles are degrees clockwise from the top: an item at angle a sits at (radius·sin a,
        /// radius·cos a − posOffsetY), so 0 or 360 is the top point and 90 is to the right.
        /// </summary>
        public int radius = 250;

        public int intervalAngle = 30;

        public int posOffsetY = 150;

        public float speed = 20f;

        /// <summary>
        /// Gain from drag pixels to degrees, reset on every OnDrag event.
        /// </summary>
        private int deltaSpeed = 3;

        protected override void Start()
        {
            StartCoroutine(InitItemList());
        }

        private IEnumerator InitItemList()
        {
            yield return new WaitUntil(() => Config.sharedConfig.isPenAndStickerLoaded);

            for (int i = 0; i < list_item.Count; i++)
            {
                // Index arithmetic closes the ring: with 12 items, item 0 links back to 11 and
                // item 11 forward to 0; adding Count keeps the remainder non-negative for i = 0.
                list_item[i].Init(i, list_item[(i - 1 + list_item.Count) % list_item.Count], list_item[(i + 1) % list_item.Count]);
                int angle = (i * intervalAngle) % 360;
                list_item[i].currAngle = angle;
                float x = radius * Mathf.Sin(angle * Mathf.PI / 180);
                // This first layout uses half the radius vertically; UpdateItemPos right after
                // hides all items and re-places only the shown ones on the full circle.
                float y = (radius / 2) * Mathf.Cos(angle * Mathf.PI / 180);
                list_item[i].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y - posOffsetY);
            }
            // Item 0 starts at the top, which also sets curId to 0.
            UpdateItemPos(0);
            // Listeners are added only after Init has assigned the ids they capture.
            foreach (var item in list_item)
            {
                var id = item.id;

                // Copying id into a local gives each lambda its own value; capturing a shared loop
                // variable would not. A tap during a move stops it, so one move runs at a time.
                item.GetComponent<Button>().onClick.AddListener(() => { if (curId == id) return; StopAllCoroutines(); StartCoroutine(MoveItem(id)); });
            }
        }


        /// <summary>
        /// Snaps the indexed item to exactly 360 and hides all others, then shows updateItemNum
        /// neighbours each way; with 3 and spacing 30 the shown angles are 270, 300, 330, 360, 30,
        /// 60, 90.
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

            // UpdateNextItem runs second, so in a ring of fewer than 2·updateItemNum+1 items,
            // where the walks meet, its angles overwrite the earlier ones.
            UpdatePreviousItem(curItem, updateItemNum);
            UpdateNextItem(curItem, updateItemNum);
            foreach (var item in list_item)
            {
                // Centred means within half an interval of 0/360; with intervalAngle 30 that is
                // below 15 or above 345. Integer division makes 15 from 30 but 7 from 15. Hidden
                // items keep stale angles (item 12 of the colours starts at 0), so only shown ones count.
                if (item.gameObject.activeSelf && (item.currAngle < intervalAngle / 2 || (360 - item.currAngle) % 360 < intervalAngle / 2))
                {
                    curId = item.id;
                }
            }
        }

        /// <summary>
        /// 更新前几个数据
        /// </summary>
        /// <param name="item"></param>
        /// <param name="i"></param>
        public void UpdatePreviousItem(Item item,int i = 1)
        {
            // Each step places an item intervalAngle before its nextItem, which is the item placed
            // just before, so from 360 with spacing 30 the chain gives 330, then 300. Adding 360
            // before % keeps the result non-negative, since C# % keeps the left operand's sign.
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
            // Each step places an item intervalAngle after its preItem: from 360 this gives
            // (360+30+360)%360 = 30, then 60.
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
            // The tapped item turns toward the nearer end: above 180 it climbs to 360, otherwise,
            // including exactly 180, it falls to 0.
            if (curId == id) yield break;
            var curAngle = list_item[id].currAngle;
            var centredId = curId;
            // WaitUntil calls this once per frame, so each call is one animation frame of
            // speed·deltaTime degrees; at 20 per second an item tapped at 60 reaches 0 in about
            // three seconds.
            yield return new WaitUntil(() => {
                curAngle += curAngle > 180 ? speed * Time.deltaTime : -speed * Time.deltaTime;
                foreach (var item in list_item)
                {
                    item.gameObject.SetActive(false);
                }

                var curItem = list_item[id];
                curItem.gameObject.SetActive(true);
                // Only the drawn angle is wrapped, so a step to −0.3 is drawn at 359.7 while
                // curAngle stays unwrapped for the stop test.
                curItem.currAngle = curAngle + 360;
                curItem.currAngle %= 360;
                curItem.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(radius * Mathf.Sin(curItem.currAngle * Mathf.PI / 180), radius * Mathf.Cos(curItem.currAngle * Mathf.PI / 180) - posOffsetY);
                curItem.transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, 360f - curItem.currAngle);

                UpdatePreviousItem(curItem, updateItemNum);
                UpdateNextItem(curItem, updateItemNum);

                foreach (var item in list_item)
                {
                    if (item.gameObject.activeSelf && item.id != centredId && (item.currAngle < intervalAngle / 2 || (360 - item.currAngle + 360) % 360 < intervalAngle / 2))
                    {
                        // The sound plays once each time another shown item reaches the centre band.
                        centredId = item.id;
                        SoundManager.instance.PlayBtnSound2();
                    }
                }
                // Set every frame, so tapping the same item mid-move is ignored by its listener
                // and the move carries on.
                curId = curItem.id;
                // Tested after the step, so at least one frame runs and the last step may
                // overshoot slightly before UpdateItemPos snaps the item to 360.
                return (curAngle >= 360f || curAngle <= 0f);
            });

            UpdateItemPos(curId);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Events moving more than 200 pixels use a third of the gain: 50 pixels at 0.016 s
            // gives 50·0.016·3 = 2.4 degrees, 250 pixels gives 250·0.016·1 = 4.
            if (Mathf.Abs(eventData.delta.x) > 200f)
            {
                deltaSpeed = 1;
            }
            else
            {
                deltaSpeed = 3;
            }
            var angle = 0f;
            angle += eventData.delta.x * Time.deltaTime * deltaSpeed;
            foreach (var item in list_item)
            {
                item.gameObject.SetActive(false);
            }

            var curItem = list_item[curId];
            curItem.gameObject.SetActive(true);
            // Dragging right raises the angle and turns the arc clockwise; 5 − 8 + 360 wraps to
            // 357.
            curItem.currAngle += angle + 360;
            curItem.currAngle %= 360;
            curItem.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(radius * Mathf.Sin(curItem.currAngle * Mathf.PI / 180), radius * Mathf.Cos(curItem.currAngle * Mathf.PI / 180) - posOffsetY);
            curItem.transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, 360f - curItem.currAngle);

            UpdatePreviousItem(curItem, updateItemNum);
            UpdateNextItem(curItem, updateItemNum);
            foreach (var item in list_item)
            {
                // curId can change inside this loop, so an item entering the band becomes the
                // anchor for the next drag event.
                if (item.gameObject.activeSelf && item.id != curId && (item.currAngle < intervalAngle / 2 || (360 - item.currAngle) % 360 < intervalAngle / 2))
                {
                    curId = item.id;
                    SoundManager.instance.PlayBtnSound2();
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            UpdateItemPos(curId);
            // Invoking onClick runs every listener on the centred button, so ending a drag acts as
            // a tap on it.
            var item = list_item[curId];
            // Invoking the centred button's click starts no move, because its id already equals
            // curId.
            item.GetComponent<Button>().onClick.Invoke();
        }
    }
}
