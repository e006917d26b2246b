/*
 * Lets a child draw freehand strokes in one of several pen modes, with undo, clear-all and a color
 * or sticker picker. Awake builds the sticker and color buttons. Pointer events on this object
 * then run each stroke: OnPointerDown clones the LineRenderer template for the mode in
 * Config.sharedConfig.curFreeDrawMode, OnDrag appends points spaced at least minPointDistance
 * apart, and OnPointerUp either discards a single-point tap or records the stroke in
 * HistoryOperations. Strokes are parented under HistoryBack and stacked by a rising sortingOrder,
 * and undo and clear both work off that list and that counter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Umeng;
using UnityEngine.SceneManagement;

namespace ChildPaintGame
{
	public class FreeDrawController : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		/// Applied as both start and end width of every new stroke, in world units, since the line
		/// points are world positions.
		/// </summary>
		public int lineWidth = 20;
		public GameObject HistoryBack;
		public LineRenderer magicLine;
		public LineRenderer colorLine;
		public LineRenderer eraserLine;
		public LineRenderer waterColorLine;

		/// <summary>
		/// Points of the stroke in progress; replaced with a fresh Path on each pointer down so
		/// strokes never share points.
		/// </summary>
		private Path path = new Path();
		private Vector2 onDragPos;
		private Vector2 beginDragPos;
		private LineRenderer currentLineRenderer;
		/// <summary>
		/// Sorting order for the next stroke: raised by one per kept stroke so later strokes draw
		/// over earlier ones, lowered by undo and reset to 10 by ClearAll.
		/// </summary>
		private int currentOrder = 10;

		/// <summary>
		/// Last point added to path, used as the reference for the minimum-distance check in
		/// OnDrag.
		/// </summary>
		private Vector2 pathPos;

		/// <summary>
		/// 存储所有的历史操作
		/// </summary>
		[HideInInspector]
		public List<GameObject> HistoryOperations = new List<GameObject>();

		/// <summary>
		/// Set only once a stroke has started in a drawing mode, so drag and pointer-up still
		/// finish that stroke even if the mode becomes Sticker mid-stroke.
		/// </summary>
		private bool isDrawing;

		/// <summary>
		/// Color按钮模本
		/// </summary>
		public GameObject ColorTemplate;

		public Sprite[] stickerSprites;

		public GameObject colorSelectPanel;

		/// <summary>
		/// 贴纸按钮
		/// </summary>
		public Button stickerBtnPrefab;

		/// <summary>
		/// 带贴纸的颜色模式选择
		/// </summary>
		public GameObject stickSelectPanel;

		/// <summary>
		/// 贴纸prefab挂载的事件
		/// </summary>
		public GameObject stickersHolder;

		private Sprite curStickSprite;

		private GameObject SelectedColorButton;

		/// <summary>
		/// 当前的颜色
		/// </summary>
		private Color32 currentColor;

		/// <summary>
		/// 颜色卷轴
		/// </summary>
		public CircleScrollRect colorCircleScrollRect;

		/// <summary>
		/// 贴纸卷轴
		/// </summary>
		public CircleScrollRect stickCircleScrollRect;

		/// <summary>
		/// 弹窗过渡动画
		/// </summary>
		public Animator popAnimator;

		/// <summary>
		/// 操作手指
		/// </summary>
		public GameObject pointer;

		/// <summary>
		/// 隐藏background
		/// </summary>
		public GameObject magicModeBG;

		/// <summary>
		/// 预加载
		/// </summary>
		public GameObject loading;

		/// <summary>
		/// 是否有弹窗显示中
		/// </summary>
		private bool isShowDeletePopShow;

		void Awake()
		{
			// The loading overlay is shown first and InitPenAndSticker hides it again at its end,
			// so everything between runs synchronously inside this Awake.
			loading.SetActive(true);
			Config.sharedConfig.curFreeDrawMode = FreeDrawMode.Color;
			Config.sharedConfig.isPenAndStickerLoaded = false;
			InitPenAndSticker();
			AdsManager.InitBanner();
		}

		void Update()
		{
			// Escape (the Android back button) closes the delete popup if it is open, otherwise
			// leaves the scene.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (isShowDeletePopShow)
				{
					HideDeletePop();
				}
				else
				{
					BackToMainMenu();
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			beginDragPos = Camera.main.ScreenToWorldPoint(eventData.position);
			// Only pointer 0 starts a stroke, so extra fingers don't open parallel strokes;
			// beginDragPos above is still updated for any pointer.
			if (eventData.pointerId != 0)
				return;

			if (Config.sharedConfig.curFreeDrawMode == FreeDrawMode.Sticker)
				return;


			// At most one of these branches runs, cloning a template under HistoryBack, so
			// ClearAll's sweep of HistoryBack children reaches every stroke.
			if (Config.sharedConfig.curFreeDrawMode == FreeDrawMode.Color)
			{
				GameObject clone = Instantiate(colorLine.gameObject, HistoryBack.transform);
				currentLineRenderer = clone.GetComponent<LineRenderer>();
			}

			if (Config.sharedConfig.curFreeDrawMode == FreeDrawMode.Eraser)
			{
				GameObject clone = Instantiate(eraserLine.gameObject, HistoryBack.transform);
				currentLineRenderer = clone.GetComponent<LineRenderer>();
			}

			if (Config.sharedConfig.curFreeDrawMode == FreeDrawMode.WaterColor)
			{
				GameObject clone = Instantiate(waterColorLine.gameObject, HistoryBack.transform);
				currentLineRenderer = clone.GetComponent<LineRenderer>();
			}

			if (Config.sharedConfig.curFreeDrawMode == FreeDrawMode.Magic)
			{
				GameObject clone = Instantiate(magicLine.gameObject, HistoryBack.transform);
				currentLineRenderer = clone.GetComponent<LineRenderer>();
			}

			// Only Color and WaterColor take the picked color; Eraser and Magic keep whatever
			// color their template carries.
			if (Config.sharedConfig.curFreeDrawMode == FreeDrawMode.Color ||
			    Config.sharedConfig.curFreeDrawMode == FreeDrawMode.WaterColor)
			{
				currentLineRenderer.startColor = currentLineRenderer.endColor = currentColor;

			}

			currentLineRenderer.startWidth = currentLineRenderer.endWidth = lineWidth;
			currentLineRenderer.sortingOrder = currentOrder;
			// The stroke starts as a single point; OnPointerUp uses a count of 1 to recognise a
			// tap that never moved far enough.
			currentLineRenderer.positionCount = 1;
			currentLineRenderer.SetPositions(new[] {(Vector3) beginDragPos});


			path = new Path();
			pathPos = beginDragPos;
			path.AddPoint(beginDragPos);

			isDrawing = true;
		}


		public void OnDrag(PointerEventData eventData)
		{
			onDragPos = Camera.main.ScreenToWorldPoint(eventData.position);
			Debug.Log(onDragPos);
			if (eventData.pointerId != 0)
				return;

			// Sticker mode is blocked only when no stroke is in progress, so a stroke begun in
			// another mode keeps extending.
			if (Config.sharedConfig.curFreeDrawMode == FreeDrawMode.Sticker && !isDrawing)
				return;


			// Points closer than minPointDistance to the last kept point are dropped. With
			// minPointDistance 3 and pathPos (0,0), a drag to (2,2) is about 2.83 away and is
			// skipped, while a drag to (3,1) is about 3.16 away, so it is added and becomes the
			// new pathPos.
			if ((onDragPos - pathPos).magnitude > Config.sharedConfig.minPointDistance)
			{
				path.AddPoint(onDragPos);
				currentLineRenderer.positionCount = path.GetPointsCount();
				// The whole point list is pushed each time, so the renderer always mirrors path
				// exactly.
				currentLineRenderer.SetPositions(path.GetPositions());

				pathPos = onDragPos;
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.pointerId != 0)
				return;

			if (Config.sharedConfig.curFreeDrawMode == FreeDrawMode.Sticker && !isDrawing)
				return;

			// A stroke still holding one point was a tap with no qualifying movement. Its clone is
			// destroyed, and it never enters history or uses up a sorting order.
			if (currentLineRenderer != null && currentLineRenderer.positionCount <= 1)
			{
				Destroy(currentLineRenderer.gameObject);
				currentLineRenderer = null;
				isDrawing = false;
			}
			else
			{
				// Kept strokes go on the history list and bump currentOrder; for example, the
				// first kept stroke draws at 10 and the next at 11.
				HistoryOperations.Add(currentLineRenderer.gameObject);
				currentOrder++;
				currentLineRenderer = null;
				isDrawing = false;
			}
		}

		public void ClearAll()
		{
			Debug.Log("清除所有的线条... 共计" + HistoryOperations.Count);

			// Destroys the recorded strokes first, then every remaining child of HistoryBack,
			// which also catches any stroke still in progress.
			foreach (GameObject operation in HistoryOperations)
			{
				Destroy(operation);
			}

			HistoryOperations.Clear();
			currentOrder = 10;

			for (int i = 0; i < HistoryBack.transform.childCount; i++)
			{
				Transform operation = HistoryBack.transform.GetChild(i);
				Destroy(operation.gameObject);
			}

			// Destroy only takes effect at the end of the frame, so detaching the children empties
			// HistoryBack at once for anything counting its children this frame.
			HistoryBack.transform.DetachChildren();
			// Closes the delete popup and resets its open flag, so a later Escape leaves the scene
			// instead.
			HideDeletePop();
			SoundManager.instance.PlayBtnSound();
		}

		public void ClearLastOne()
		{
			Debug.Log("清除上一条线");
			// Removes the newest stroke and gives back its sorting order; with an empty history
			// only the button sound plays.
			if (HistoryOperations.Count > 0)
			{
				Destroy(HistoryOperations[HistoryOperations.Count - 1]);
				HistoryOperations.Remove(HistoryOperations[HistoryOperations.Count - 1]);
				currentOrder--;
			}

			SoundManager.instance.PlayBtnSound();
		}

		public void BackToMainMenu()
		{
			Analytics.PageEnd("FreeDraw");
			Config.sharedConfig.isPenAndStickerLoaded = false;
			SoundManager.instance.PlayBtnSound();
			SceneManager.LoadScene("HomeScene");
		}


		/// <summary>
		/// 初始化贴纸
		/// </summary>
		public void InitPenAndSticker()
		{
			//初始化贴纸按钮
			if (stickerSprites.Length > 0)
			{
				// One button per sticker sprite, added to the sticker scroll list; each click
				// spawns that sprite through StickersController and plays the click sound.
				for (int i = 0; i < stickerSprites.Length; i++)
				{
					Button newBtn =
						Instantiate(stickerBtnPrefab, stickSelectPanel.transform.GetChild(0));
					Item item = newBtn.GetComponent<Item>();
					stickCircleScrollRect.list_item.Add(item);
					newBtn.transform.Find("sticker").GetComponent<Image>().sprite =
						stickerSprites[i];
					// Declared inside the loop, so each lambda captures its own sprite rather than
					// one shared variable.
					var stickerSprite =
						newBtn.transform.Find("sticker").GetComponent<Image>().sprite;
					newBtn.onClick.AddListener(() =>
					{
						stickersHolder.GetComponent<StickersController>().
							InstantiateSticker(stickerSprite);
						SoundManager.instance.GamePlayCilck();
					});
				}

				curStickSprite = stickerSprites[0];
			}

			//初始化颜色
			int index = 0;
			// The template itself becomes the first color button and the default selection, so the
			// starting color is the first entry enumerated from ColorDict.
			SelectedColorButton = ColorTemplate;
			foreach (KeyValuePair<string, Color> keyValuePair in Config.sharedConfig.ColorDict)
			{
				Color color = keyValuePair.Value;

				// Index 0 reuses ColorTemplate and every later color is a clone under the panel's
				// first child, so n colors yield n buttons with no spare template left over.
				GameObject newColorButton =
					index == 0
						? ColorTemplate
						: Instantiate(ColorTemplate, colorSelectPanel.transform.GetChild(0));
				Button btn = newColorButton.GetComponent<Button>();
				Image img = newColorButton.GetComponent<Image>();
				Item item = newColorButton.GetComponent<Item>();
				colorCircleScrollRect.list_item.Add(item);
				img.color = color;
				newColorButton.transform.localScale = Vector3.one;
				index++;
			}

			currentColor = SelectedColorButton.GetComponent<Image>().color;

			// The startup panel follows the GameMode in Config, while curFreeDrawMode was set to
			// Color in Awake regardless.
			if (Config.sharedConfig.Mode == GameMode.Sticker)
			{
				colorSelectPanel.gameObject.SetActive(false);
				stickSelectPanel.SetActive(true);
			}
			else
			{
				colorSelectPanel.gameObject.SetActive(true);
				stickSelectPanel.SetActive(false);
			}

			Config.sharedConfig.isPenAndStickerLoaded = true;
			loading.SetActive(false);
		}

		/// <summary>
		/// 某种颜色被选中
		/// </summary>
		/// <param name="sender"></param>
		public void OnColorSelected(GameObject sender)
		{
			// The color is read back from the button's Image, which InitPenAndSticker tinted; it
			// applies from the next stroke on.
			currentColor = sender.GetComponent<Image>().color;
			SoundManager.instance.PlayBtnSound();
		}

		/// <summary>
		/// 切换不同模式
		/// </summary>
		/// <param name="gameMode"></param>
		public void OnSelectMode(string gameMode)
		{
			// Enum.Parse throws ArgumentException for a string that is not a FreeDrawMode name, so
			// button arguments must match the enum names exactly, including case.
			Config.sharedConfig.curFreeDrawMode = (FreeDrawMode) System.Enum.Parse(typeof(FreeDrawMode), gameMode);
			switch (Config.sharedConfig.curFreeDrawMode)
			{
				// Sticker shows the sticker picker; Magic and Eraser hide both pickers and show
				// magicModeBG; any other mode, such as Color or WaterColor, shows the color
				// picker.
				case FreeDrawMode.Sticker:
					colorSelectPanel.SetActive(false);
					stickSelectPanel.SetActive(true);
					pointer.SetActive(true);
					magicModeBG.SetActive(false);
					break;
				case FreeDrawMode.Magic:
				case FreeDrawMode.Eraser:
					colorSelectPanel.SetActive(false);
					stickSelectPanel.SetActive(false);
					pointer.SetActive(false);
					magicModeBG.SetActive(true);
					break;
				default:
					colorSelectPanel.SetActive(true);
					stickSelectPanel.SetActive(false);
					pointer.SetActive(true);
					magicModeBG.SetActive(false);
					break;
			}

			SoundManager.instance.PlayBtnSound();
		}

		/// <summary>
		/// 显示提示小弹窗
		/// </summary>
		public void ShowMessagePop()
		{
			SoundManager.instance.PlayPop();
			popAnimator.Play("showMessagePop");
		}


		/// <summary>
		/// 隐藏提示小弹窗
		/// </summary>
		public void HideMessagePop()
		{
			SoundManager.instance.PlayPop();
			popAnimator.Play("hideMessagePop");
		}

		/// <summary>
		/// 显示清除弹窗
		/// </summary>
		public void ShowDeletePop()
		{
			// The delete popup opens only when there is something to clear; isShowDeletePopShow
			// lets Escape close it.
			if (HistoryOperations.Count > 0)
			{
				isShowDeletePopShow = true;
				SoundManager.instance.PlayPop();
				popAnimator.Play("showDeletePop");
			}
		}

		/// <summary>
		/// 隐藏清除弹窗
		/// </summary>
		public void HideDeletePop()
		{
			// Also called from ClearAll, so the hide animation plays there even if ShowDeletePop
			// was never called.
			isShowDeletePopShow = false;
			SoundManager.instance.PlayPop();
			popAnimator.Play("hideDeletePop");
		}
		
	}
}
