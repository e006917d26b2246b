/*
 * Draws glowing strokes copied into symmetric patterns around the world origin. Update polls touch
 * or the left mouse button each frame and turns changes in the touch count into begin, move and
 * end calls. TouchBegun picks a random color and clones nPathPerStroke lines from
 * GlowLineTemplate, each with its own material. TouchesMoved feeds each new position through
 * calculatePoints to get one point per copy and extends every line, and TouchesEnded moves the
 * lines into HistoryOperations for ClearAll. UpdateMode cycles the copy count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace ChildPaintGame
{
	public class GlowController : MonoBehaviour
	{
		/// <summary>
		/// 线条模版
		/// </summary>
		public LineRenderer GlowLineTemplate;

		public Camera cameraInCanvas;

		/// <summary>
		/// 存储当前的操作
		/// </summary>
		private LineRenderer[] currentLineRenderers;
		/// <summary>
		/// One Path per copy, index-aligned with currentLineRenderers and with the array from
		/// calculatePoints; set to null when a touch hits a collider, so later moves are ignored.
		/// </summary>
		private Path[] paths;
		private Color currentColor = new Color(0, 0, 1);
		/// <summary>
		/// Sorting order given to every line drawn here.
		/// </summary>
		private int currentOrder = 100;

		/// <summary>
		/// 存储所有的历史操作
		/// </summary>
		private List<GameObject> HistoryOperations = new List<GameObject>();

		/// <summary>
		/// 一次出多少个path
		/// </summary>
		private int nPathPerStroke = 1;
		/// <summary>
		/// Shows the copy count as "x" followed by the number, updated by UpdateMode.
		/// </summary>
		public Text nPathPerStrokeText;
		/// <summary>
		/// Filled in Start; TouchBegun draws its random colors from Config.sharedConfig.ColorDict
		/// instead.
		/// </summary>
		private Dictionary<string, Color> ColorDict;
		/// <summary>
		/// Besides the colors, writes lineWidth 15 and minPointDistance 3 into the shared Config,
		/// which TouchesMoved then uses for spacing. It also sets the template width, which every
		/// clone copies.
		/// </summary>
		void Start()
		{
			
			ColorDict = new Dictionary<string, Color>();
			ColorDict.Add("Vivid Tangerine", new Color(1.0f, 0.6f, 0.5019608f));
			ColorDict.Add("Macaroni and Cheese", new Color(1.0f, 0.7254902f, 0.48235294f));
			ColorDict.Add("Mango Tango", new Color(0.90588236f, 0.44705883f, 0.0f));
			ColorDict.Add("Banana Mania", new Color(0.9843137f, 0.48235294f, 0.69803923f));
			ColorDict.Add("Dandelion", new Color(0.99607843f, 0.84705883f, 0.3647059f));
			ColorDict.Add("Canary", new Color(1.0f, 1.0f, 0.6f));
			ColorDict.Add("Inchworm", new Color(0.6862745f, 0.8901961f, 0.07450981f));
			ColorDict.Add("Shamrock", new Color(0.2f, 0.8f, 0.6f));
			ColorDict.Add("Caribbean Green", new Color(0.0f, 0.8f, 0.6f));
			ColorDict.Add("Bluetiful", new Color(0.23529412f, 0.4117647f, 0.90588236f));
			ColorDict.Add("Wild Blue Yonder", new Color(0.47843137f, 0.5372549f, 0.72156864f));
			ColorDict.Add("Indigo", new Color(0.30980393f, 0.4117647f, 0.7764706f));
			ColorDict.Add("Manatee", new Color(0.5529412f, 0.5647059f, 0.6313726f));
			ColorDict.Add("Blue Bell", new Color(0.6f, 0.6f, 0.8f));
			ColorDict.Add("Purple Heart", new Color(0.39607844f, 0.1764706f, 0.75686276f));
			ColorDict.Add("Royal Purple", new Color(0.41960785f, 0.24705882f, 0.627451f));
			ColorDict.Add("Wisteria", new Color(0.7882353f, 0.627451f, 0.8627451f));
			ColorDict.Add("Purple Mountains Majesty", new Color(0.8392157f, 0.68235296f, 0.8666667f));
			ColorDict.Add("Fuchsia", new Color(0.75686276f, 0.32941177f, 0.75686276f));
			ColorDict.Add("Pink Flamingo", new Color(0.9882353f, 0.45490196f, 0.99215686f));
			ColorDict.Add("Cerise", new Color(0.85490197f, 0.19607843f, 0.5294118f));
			ColorDict.Add("Wild Strawberry", new Color(1.0f, 0.2f, 0.6f));
			ColorDict.Add("Cotton Candy", new Color(1.0f, 0.7176471f, 0.8352941f));
			ColorDict.Add("Razzmatazz", new Color(0.8901961f, 0.043137256f, 0.36078432f));
			ColorDict.Add("Pig Pink", new Color(0.99215686f, 0.84313726f, 0.89411765f));
			ColorDict.Add("Tickle Me Pink", new Color(0.9882353f, 0.5019608f, 0.64705884f));
			ColorDict.Add("Mauvelous", new Color(0.9411765f, 0.5686275f, 0.6627451f));
			ColorDict.Add("Pink Sherbert", new Color(0.96862745f, 0.6392157f, 0.5568628f));
			ColorDict.Add("Tumbleweed", new Color(0.87058824f, 0.6509804f, 0.5058824f));
			ColorDict.Add("Desert Sand", new Color(0.92941177f, 0.7882353f, 0.6862745f));
			ColorDict.Add("Almond", new Color(0.93333334f, 0.8509804f, 0.76862746f));
			ColorDict.Add("Timberwolf", new Color(0.8509804f, 0.8392157f, 0.8117647f));
			ColorDict.Add("Antique Brass", new Color(0.78431374f, 0.5411765f, 0.39607844f));

			Config.sharedConfig.lineWidth = 15;
			Config.sharedConfig.minPointDistance = 3;

			GlowLineTemplate.startWidth = Config.sharedConfig.lineWidth;
			GlowLineTemplate.endWidth = Config.sharedConfig.lineWidth;
		}

		/// <summary>
		/// Touch count from the previous frame; Update compares it with the current count to tell
		/// whether a press is starting, continuing or ending.
		/// </summary>
		private int lastTouchCount;
		private bool lastBackKey;
		private int touchCount;
		/// <summary>
		/// Screen position from the previous frame, used to place the end of a touch because no
		/// position exists once the finger lifts.
		/// </summary>
		private Vector3 lastPoint;
		void Update()
		{
			// A zero vector means no input this frame, so a press at exactly screen position (0,0)
			// reads as no press.
			Vector2 touchStart = new Vector2();
			// Touch input takes priority over the mouse; only the first touch supplies the
			// position, while touchCount records all fingers.
			if (Input.touchCount > 0)
			{
				touchStart = Input.GetTouch(0).position;
				touchCount = Input.touchCount;
			}
			else if (Input.GetMouseButton(0))
			{
				touchStart = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				touchCount = 1;
			}
			else
			{
				touchCount = 0;
			}

			// No input last frame and input now begins a stroke, input on both frames moves it,
			// and input last frame with none now ends it. For example, counts 0, 1, 1, 0 over four
			// frames give begin, move, end.
			if (touchStart != Vector2.zero && lastTouchCount == 0)
			{

				Vector3 worldPosition = Camera.allCameras[0].ScreenToWorldPoint(touchStart);
				TouchBegun(worldPosition);
			}
			else if (touchStart != Vector2.zero && lastTouchCount > 0)
			{
				Vector3 worldPosition = Camera.allCameras[0].ScreenToWorldPoint(touchStart);
				TouchesMoved(worldPosition, worldPosition);
			}
			else if (lastTouchCount > 0 && touchCount == 0)
			{

				Vector3 worldPosition = Camera.allCameras[0].ScreenToWorldPoint(lastPoint);
				// TouchesEnded ignores both positions; they only fill its parameters.
				TouchesEnded(worldPosition, worldPosition);
			}
			else if (touchStart != Vector2.zero)
			{
				Debug.Log("???");
			}

			lastPoint = touchStart;
			lastTouchCount = touchCount;
		}

		///触摸开始
		void TouchBegun(Vector3 pos)
		{
			Debug.Log("点击位置 = " + pos);
			// A zero-direction 2D raycast returns the collider under the point, if any. A touch on
			// a collider counts as a button press and clears the stroke state, so the following
			// moves and end draw nothing.
			RaycastHit2D hit2D = Physics2D.Raycast(pos, Vector2.zero);
			if (hit2D)
			{
				//点击之后清空history.
				paths = null;
				currentLineRenderers = null;
				Debug.Log("我是在点击按钮，不是在画画....");
				return;
			}


			// Puts every line point on z = 0.
			pos.z = 0;

			//随机颜色
			int totalColor = Config.sharedConfig.ColorDict.Count;
			Color randomColor = Color.white;
			int iCounter = 0;
			// Truncating a float in [0, total - 0.01] gives an index from 0 to total - 1; with 5
			// colors, values up to 4.99 map to 0 through 4. If the dictionary is empty, the loop
			// never matches and the line stays white.
			int selectedIndex = (int)Random.Range(0, totalColor - 0.01f);
			foreach (KeyValuePair<string, Color> keyValuePair in Config.sharedConfig.ColorDict)
			{
				if (iCounter == selectedIndex){
					randomColor = keyValuePair.Value;
					break;
				}
				iCounter++;
			}

			// The renderer array is reallocated only when the copy count has changed since the
			// last stroke.
			if (currentLineRenderers == null || currentLineRenderers.Length != nPathPerStroke)
			{
				currentLineRenderers = new LineRenderer[nPathPerStroke];
			}


			for (int i = 0; i < nPathPerStroke; ++i)
			{

				// Each copy is a fresh clone placed under the template's parent, starting with one
				// point.
				GameObject clone = Instantiate(GlowLineTemplate.gameObject);
				clone.transform.parent = GlowLineTemplate.gameObject.transform.parent;
				currentLineRenderers[i] = clone.GetComponent<LineRenderer>();

				// A material copy per line lets _Color differ per stroke without changing the
				// template or earlier lines; ClearAll destroys these copies along with their
				// lines.
				currentLineRenderers[i].material = new Material(GlowLineTemplate.material);
				currentLineRenderers[i].sortingOrder = currentOrder;
				currentLineRenderers[i].positionCount = 1;
				currentLineRenderers[i].SetPositions(new[] { pos });
				currentLineRenderers[i].material.SetColor("_Color", randomColor);
			}


			// pos0 holds the last position that produced points and drives the spacing check in
			// TouchesMoved.
			pos0 = pos;

			paths = new Path[nPathPerStroke];
			// calculatePoints returns one point per copy in renderer order, so paths[i] feeds
			// currentLineRenderers[i].
			Vector3[] points = calculatePoints(pos);
			for (int i = 0; i < paths.Length; ++i)
			{
				paths[i] = new Path();
				paths[i].AddPoint(points[i]);
			}
			Debug.Log("Touch\u3000Begun..." + pos);
		}

		void TouchesBegun2(Vector3 pos1, Vector3 pos2)
		{
		}

		/// 手指按住屏幕移动
		void TouchesMoved(Vector3 pos1, Vector3 pos2)
		{
			// Null before any stroke and after a collider hit, so moves without a drawing stroke
			// do nothing.
			if (paths == null)
			{
				return;
			}

			pos1.z = 0;
			// Positions within minPointDistance of pos0 are ignored. With the value 3 from Start,
			// a move from (0,0) to (2,2) adds nothing, while a move to (3,1) adds a point to every
			// copy.
			if ((pos1 - pos0).magnitude > Config.sharedConfig.minPointDistance)
			{
				Vector3[] points = calculatePoints(pos1);
				for (int i = 0; i < paths.Length; ++i)
				{
					paths[i].AddPoint(points[i]);

					currentLineRenderers[i].positionCount = paths[i].GetPointsCount();
					currentLineRenderers[i].SetPositions(paths[i].GetPositions());
				}
				pos0 = pos1;
			}
		}

		void TouchesEnded(Vector3 pos1, Vector3 pos2)
		{
			// Hands every line of the stroke to the history and nulls the slots; after a collider
			// hit the array is null and nothing is recorded.
			if (currentLineRenderers != null)
			{
				for (int i = 0; i < currentLineRenderers.Length; ++i)
				{
					HistoryOperations.Add(currentLineRenderers[i].gameObject);
					currentLineRenderers[i] = null;
				}
			}
		}

		public void ClearAll()
		{
			Debug.Log("清除所有的线条... 共计" + HistoryOperations.Count);

			// Destroys each recorded line together with its material copy, then empties the list;
			// a stroke still being drawn is not in the list yet.
			foreach (GameObject operationRenderer in HistoryOperations)
			{
				// Each line has its own material, made when it was drawn.
				Destroy(operationRenderer.GetComponent<LineRenderer>().material);
				Destroy(operationRenderer);
			}

			HistoryOperations.Clear();
			currentOrder = 10;
		}

		/**
		 * 更改模式。1, 2, 3...
		 */
		public void UpdateMode()
		{
			// Cycles 1, 2, 3, 4, 5, 6, 8, 12, 16 and back to 1; any other value also resets to 1.
			if (nPathPerStroke == 1)
				nPathPerStroke = 2;
			else if (nPathPerStroke == 2)
				nPathPerStroke = 3;
			else if (nPathPerStroke == 3)
				nPathPerStroke = 4;
			else if (nPathPerStroke == 4)
				nPathPerStroke = 5;
			else if (nPathPerStroke == 5)
				nPathPerStroke = 6;
			else if (nPathPerStroke == 6)
				nPathPerStroke = 8;
			else if (nPathPerStroke == 8)
				nPathPerStroke = 12;
			else if (nPathPerStroke == 12)
				nPathPerStroke = 16;
			else
				nPathPerStroke = 1;

			// For example, a count of 12 shows "x12".
			nPathPerStrokeText.text = "x" + nPathPerStroke;
		}

		Vector3 pos0;
		Vector3 imageScalerPos0;
		float imageScalerScale0;

		/**
		 * 类似用笔刷的方式，画出来多条线，好看的
		 */
		Vector3[] points2Return;
		/// <summary>
		/// Returns one point per copy, each made from pos by reflections and rotations about the
		/// world origin, with index 0 equal to pos for every count UpdateMode produces. The same
		/// array is reused and overwritten on each call, but Vector3 is a value type, so points
		/// already passed to Path.AddPoint keep their values.
		/// </summary>
		public Vector3[] calculatePoints(Vector3 pos)
		{
			// Reallocated only when the copy count changes; the placeholder values are overwritten
			// by the branch for that count.
			if (points2Return == null || points2Return.Length != nPathPerStroke)
			{
				points2Return = new Vector3[nPathPerStroke];
				for (int i = 0; i < nPathPerStroke; ++i)
				{
					points2Return[i] = new Vector3(-1000, -1000, 0);
				}
			}

			if (nPathPerStroke == 1)
			{
				points2Return[0] = pos;

			}
			else if (nPathPerStroke == 2)
			{
				points2Return[0] = pos;
				// Mirror across the vertical axis: (3, 1) gives (-3, 1).
				points2Return[1].Set(-pos.x, pos.y, pos.z);
			}
			else if (nPathPerStroke == 3)
			{
				points2Return[0] = pos;

				// Each pair is the cosine and sine of a rotation about the origin, applied as
				// x·cos − y·sin, x·sin + y·cos. Here the rotations are 120° and 240°, so (1, 0)
				// gives (-0.5, 0.866) and (-0.5, -0.866).
				float[] rotat = { -0.5f, 0.8660254f };
				points2Return[1].Set(pos.x * rotat[0] - pos.y * rotat[1], pos.x * rotat[1] + pos.y * rotat[0], pos.z);
				rotat = new float[] { -0.5f, -0.8660254f };
				points2Return[2].Set(pos.x * rotat[0] - pos.y * rotat[1], pos.x * rotat[1] + pos.y * rotat[0], pos.z);
			}
			else if (nPathPerStroke == 4)
			{
				// The four sign combinations of x and y give one copy per quadrant: (3, 1), (-3,
				// 1), (-3, -1), (3, -1).
				points2Return[0] = pos;
				points2Return[1].Set(-pos.x, pos.y, pos.z);
				points2Return[2].Set(-pos.x, -pos.y, pos.z);
				points2Return[3].Set(pos.x, -pos.y, pos.z);

			}
			else if (nPathPerStroke == 5)
			{
				points2Return[0] = pos;

				// Rotations by 72°, 144°, 216° and 288° spread five copies evenly around the
				// origin.
				float[] rotat = { 0.309017f, 0.9510565f };
				points2Return[1].Set(pos.x * rotat[0] - pos.y * rotat[1], pos.x * rotat[1] + pos.y * rotat[0], pos.z);
				rotat = new float[] { -0.809017f, 0.5877852f };
				points2Return[2].Set(pos.x * rotat[0] - pos.y * rotat[1], pos.x * rotat[1] + pos.y * rotat[0], pos.z);
				rotat = new float[] { -0.809017f, -0.5877852f };
				points2Return[3].Set(pos.x * rotat[0] - pos.y * rotat[1], pos.x * rotat[1] + pos.y * rotat[0], pos.z);
				rotat = new float[] { 0.309017f, -0.9510565f };
				points2Return[4].Set(pos.x * rotat[0] - pos.y * rotat[1], pos.x * rotat[1] + pos.y * rotat[0], pos.z);
			}
			else if (nPathPerStroke == 6)
			{
				points2Return[0] = pos;
				// Rotations by 60°, 120°, 180° (plain negation), 240° and 300° give six evenly
				// spaced copies.
				float[] rotat = { 0.5f, 0.8660254f };
				points2Return[1].Set(pos.x * rotat[0] - pos.y * rotat[1], pos.x * rotat[1] + pos.y * rotat[0], pos.z);
				rotat = new float[] { -0.5f, 0.8660254f };
				points2Return[2].Set(pos.x * rotat[0] - pos.y * rotat[1], pos.x * rotat[1] + pos.y * rotat[0], pos.z);
				points2Return[3].Set(-pos.x, -pos.y, pos.z);
				rotat = new float[] { -0.5f, -0.8660254f };
				points2Return[4].Set(pos.x * rotat[0] - pos.y * rotat[1], pos.x * rotat[1] + pos.y * rotat[0], pos.z);
				rotat = new float[] { 0.5f, -0.8660254f };
				points2Return[5].Set(pos.x * rotat[0] - pos.y * rotat[1], pos.x * rotat[1] + pos.y * rotat[0], pos.z);

			}
			else if (nPathPerStroke == 8)
			{
				// Every sign change of x and y, with and without swapping them: (3, 1) also yields
				// (1, 3), (-3, 1), (-1, 3), (-3, -1), (-1, -3), (3, -1) and (1, -3).
				points2Return[0] = pos;
				points2Return[1].Set(pos.y, pos.x, pos.z);
				points2Return[2].Set(-pos.x, pos.y, pos.z);
				points2Return[3].Set(-pos.y, pos.x, pos.z);
				points2Return[4].Set(-pos.x, -pos.y, pos.z);
				points2Return[5].Set(-pos.y, -pos.x, pos.z);
				points2Return[6].Set(pos.x, -pos.y, pos.z);
				points2Return[7].Set(pos.y, -pos.x, pos.z);

			}
			else if (nPathPerStroke == 12)
			{
				points2Return[0] = pos;
				points2Return[1].Set(-pos.x, pos.y, pos.z);
				points2Return[2].Set(-pos.x, -pos.y, pos.z);
				points2Return[3].Set(pos.x, -pos.y, pos.z);
				// The four reflections are applied to pos and to pos rotated by 120° and by 240°,
				// giving 12 points.
				float[] rotat = new float[] { -0.5f, 0.8660254f };
				float x1 = pos.x * rotat[0] - pos.y * rotat[1];
				float y1 = (pos.x * rotat[1] + pos.y * rotat[0]);
				points2Return[4].Set(x1, y1, pos.z);
				points2Return[5].Set(-x1, y1, pos.z);
				points2Return[6].Set(x1, -y1, pos.z);
				points2Return[7].Set(-x1, -y1, pos.z);
				rotat = new float[] { -0.5f, -0.8660254f };
				x1 = pos.x * rotat[0] - pos.y * rotat[1];
				y1 = (pos.x * rotat[1] + pos.y * rotat[0]);
				points2Return[8].Set(x1, y1, pos.z);
				points2Return[9].Set(-x1, y1, pos.z);
				points2Return[10].Set(x1, -y1, pos.z);
				points2Return[11].Set(-x1, -y1, pos.z);

			}
			else if (nPathPerStroke == 16)
			{
				points2Return[0] = pos;
				points2Return[1].Set(-pos.x, pos.y, pos.z);
				points2Return[2].Set(-pos.x, -pos.y, pos.z);
				points2Return[3].Set(pos.x, -pos.y, pos.z);

				// Rotations by 45°, -45° and 90° (x1 = -y, y1 = x) are each reflected into four
				// quadrants and added to the four reflections of pos, giving 16 points.
				float x = 0.70710677f;
				float y = 0.70710677f;
				float x1 = pos.x * x - pos.y * y;
				float y1 = (pos.x * y + pos.y * x);
				points2Return[4].Set(x1, y1, pos.z);
				points2Return[5].Set(-x1, y1, pos.z);
				points2Return[6].Set(x1, -y1, pos.z);
				points2Return[7].Set(-x1, -y1, pos.z);

				x = 0.70710677f;
				y = -0.70710677f;
				x1 = pos.x * x - pos.y * y;
				y1 = (pos.x * y + pos.y * x);
				points2Return[8].Set(x1, y1, pos.z);
				points2Return[9].Set(-x1, y1, pos.z);
				points2Return[10].Set(x1, -y1, pos.z);
				points2Return[11].Set(-x1, -y1, pos.z);

				x = 0f;
				y = 1f;
				x1 = pos.x * x - pos.y * y;
				y1 = (pos.x * y + pos.y * x);
				points2Return[12].Set(x1, y1, pos.z);
				points2Return[13].Set(-x1, y1, pos.z);
				points2Return[14].Set(x1, -y1, pos.z);
				points2Return[15].Set(-x1, -y1, pos.z);
			}
			return points2Return;
		}

		public void BackToMainMenu()
		{
			// Loads by name, so a scene called "MainMenu" must be in the build settings.
			SceneManager.LoadScene("MainMenu");
		}
	}
}
