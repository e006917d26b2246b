using UnityEngine;

namespace JigsawPro
{
    /// <summary>
    /// Plays one board that GamePage built. Classic: the parts under "Parts" are scattered off
    /// their homes; a part dragged and dropped near its home snaps there and takes no more drags.
    /// ColorBlock: this is the coloured copy; a tap on a shown dark part of GamePage's overlay shows
    /// the coloured part beneath and the next hidden dark part. Each done part raises GamePage's
    /// isPartFish at its position, the last one isFinish.
    /// </summary>
    public class PuzzleModule : MonoBehaviour
    {
        /// <summary>
        /// Set in Start, so the overlay copy, disabled before its Start, never becomes Instance.
        /// </summary>
        public static PuzzleModule Instance;

        /// <summary>
        /// A part dropped this close to its home (in board pixels) snaps there.
        /// </summary>
        public float snapDistance = 40;

        private bool isClassic;
        private Transform[] parts;
        private Vector3[] homes;
        private bool[] done;
        private int nDone;
        private int topOrder = 20;
        private Transform dragged;
        private Vector3 dragOffset;
        private SpriteRenderer[] colorParts;
        private SpriteRenderer[] darkParts;
        private int nextDark;
        private bool wasDown;

        void Start()
        {
            Instance = this;
        }

        public void InitPartsClassicBlock()
        {
            isClassic = true;
            Transform holder = transform.Find("Parts");
            parts = new Transform[holder.childCount];
            homes = new Vector3[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = holder.GetChild(i);
                homes[i] = parts[i].localPosition;
            }
            Scatter();
        }

        public void InitPartsColorBlock()
        {
            isClassic = false;
            colorParts = GetComponentsInChildren<SpriteRenderer>();
            darkParts = GamePage.instance.blackParts;
            foreach (SpriteRenderer part in colorParts)
            {
                // The overlay lies on top, so only its colliders may take the taps.
                Collider2D c = part.GetComponent<Collider2D>();
                if (c != null)
                {
                    c.enabled = false;
                }
            }
            StartColoring();
        }

        public void Retry()
        {
            if (isClassic)
            {
                Scatter();
            }
            else if (colorParts != null)
            {
                StartColoring();
            }
        }

        void Scatter()
        {
            done = new bool[parts.Length];
            nDone = 0;
            dragged = null;
            for (int i = 0; i < parts.Length; i++)
            {
                Sprite sprite = parts[i].GetComponent<SpriteRenderer>().sprite;
                float w = sprite.rect.width / sprite.pixelsPerUnit * parts[i].localScale.x;
                float h = sprite.rect.height / sprite.pixelsPerUnit * parts[i].localScale.y;
                Vector3 p = homes[i];
                // Somewhere on the 512-pixel board, but well away from home.
                for (int k = 0; k < 30 && Vector2.Distance(p, homes[i]) < snapDistance * 2; k++)
                {
                    p = new Vector3(Random.Range(-256f, Mathf.Max(-256f, 256f - w)), Random.Range(-256f, Mathf.Max(-256f, 256f - h)), homes[i].z);
                }
                if (Vector2.Distance(p, homes[i]) < snapDistance * 2)
                {
                    p = homes[i] + new Vector3(0, -snapDistance * 3, 0);
                }
                parts[i].localPosition = p;
                parts[i].GetComponent<Collider2D>().enabled = true;
                parts[i].GetComponent<SpriteRenderer>().sortingOrder = ++topOrder;
            }
        }

        void StartColoring()
        {
            nDone = 0;
            nextDark = Mathf.Min(2, darkParts.Length);
            foreach (SpriteRenderer part in colorParts)
            {
                part.enabled = false;
            }
            for (int i = 0; i < darkParts.Length; i++)
            {
                ShowDark(i, i < nextDark);
            }
        }

        void ShowDark(int i, bool show)
        {
            darkParts[i].enabled = show;
            darkParts[i].GetComponent<Collider2D>().enabled = show;
        }

        /// <summary>
        /// Joins touch and mouse into one press, move and release stream, as GlowController does.
        /// </summary>
        void Update()
        {
            if (parts == null && colorParts == null)
            {
                return;
            }
            // A touch in its Ended (or Canceled) frame is already up.
            bool down = Input.touchCount > 0 ? Input.GetTouch(0).phase != TouchPhase.Ended && Input.GetTouch(0).phase != TouchPhase.Canceled : Input.GetMouseButton(0);
            Vector2 point = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
            if (down && !wasDown)
            {
                PointerDown(Camera.main.ScreenToWorldPoint(point));
            }
            else if (down && dragged != null)
            {
                Vector3 world = Camera.main.ScreenToWorldPoint(point);
                dragged.position = new Vector3(world.x + dragOffset.x, world.y + dragOffset.y, dragged.position.z);
            }
            else if (!down && wasDown && dragged != null)
            {
                Drop();
            }
            wasDown = down;
        }

        void PointerDown(Vector3 world)
        {
            RaycastHit2D hit = Physics2D.Raycast(world, Vector2.zero);
            if (hit.collider == null)
            {
                return;
            }
            GameObject target = hit.collider.gameObject;
            if (isClassic)
            {
                int i = System.Array.IndexOf(parts, target.transform);
                if (i < 0 || done[i])
                {
                    return;
                }
                dragged = parts[i];
                dragOffset = dragged.position - world;
                dragged.GetComponent<SpriteRenderer>().sortingOrder = ++topOrder;
            }
            else
            {
                int i = System.Array.FindIndex(darkParts, p => p.gameObject == target);
                if (i < 0 || !darkParts[i].enabled)
                {
                    return;
                }
                ShowDark(i, false);
                colorParts[i].enabled = true;
                if (nextDark < darkParts.Length)
                {
                    ShowDark(nextDark++, true);
                }
                PartDone(colorParts[i].transform, colorParts.Length);
            }
        }

        void Drop()
        {
            int i = System.Array.IndexOf(parts, dragged);
            Transform part = dragged;
            dragged = null;
            if (Vector2.Distance(part.localPosition, homes[i]) > snapDistance)
            {
                return;
            }
            part.localPosition = homes[i];
            part.GetComponent<Collider2D>().enabled = false;
            part.GetComponent<SpriteRenderer>().sortingOrder = 20;
            done[i] = true;
            PartDone(part, parts.Length);
        }

        void PartDone(Transform part, int nParts)
        {
            nDone++;
            GamePage.instance.position = part.position;
            GamePage.instance.isPartFish = true;
            if (nDone == nParts)
            {
                GamePage.instance.isFinish = true;
            }
        }
    }
}
