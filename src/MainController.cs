/*
 * Runs a number-stone game on a 4-by-5 grid held row by row in listBox, where each stone's tag is
 * its number. A first click starts a round. While the waiting stone sits, Update counts frames and
 * shrinks a 20-cell timer bar. A click on a stone below ten drops the waiting stone onto it;
 * otherwise AutomaticStep drops it on a random column when the count reaches initialSpeed. On
 * landing, setValue adds the two numbers, isTen clears an exact ten for points, and MoreTen spills
 * a sum above ten into the next row, ending the round when there is no next row. Stones above ten
 * can be spent through setActive while activations remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainController : MonoBehaviour
{
	public Vector2 originPointGrid; // Оригинальное место откуда формируется сетка
	public Rect sizeBox; // Размер коробки
	public Vector2 originGeneratedBox; // Начальное положение генерируемой коробки
	public GameObject[] boxes;
	public static int level;
	public static bool showLevel;
	/// <summary>
	/// Score mark of the last activation grant; isTen raises it in steps of 200.
	/// </summary>
	private int lastActiveStep;
	public static int highScore;
	public static bool gameOver;
	/// <summary>
	/// Activations left for setActive; a round starts with 2 and isTen adds one per 200 points.
	/// </summary>
	public static int intActivate;
	public Vector2 originSliderPosition;
	public GameObject sliderL;
	public GameObject sliderR;
	public GameObject sliderCell;
	private GameObject[] slider;
	private int sliderCountCell;
	public GameObject emptyBox;
	private GameObject[] listBox;
	/// <summary>
	/// Frames the waiting stone may sit before it drops by itself; setNewLevel lowers it.
	/// </summary>
	private int initialSpeed;
	/// <summary>
	/// Frames counted while no stone is moving; genBox resets it to 0.
	/// </summary>
	private int delay;
	/// <summary>
	/// Stones generated since the last level change; more than 100 triggers setNewLevel.
	/// </summary>
	private int nextLevel;
	public static int intScore = 0;
	private int maxWidthGrid;
	private int maxHeightGrid;
	GameObject generatedBox;
	bool boxMove;
	/// <summary>
	/// Index in listBox of the cell the stone in flight is headed for.
	/// </summary>
	int position;
	public static bool play;
	public static bool pause;
	public static MainController instance;

	private void Start()
	{
		play = false;
		gameOver = false;
		intScore = 0;
		instance = this;

		Load();
	}

	void startPlay()
	{
		maxHeightGrid = 5;
		maxWidthGrid = 4;
		initialSpeed = 110;
		intActivate = 2;
		// A new game first removes the stones and the bar that the last game left.
		if (listBox != null)
		{
			for (int i = 0; i < listBox.Length; i++)
			{
				Destroy(listBox[i]);
			}
			clearSlider();
		}
		// Index = column + row * 4, so the 20 cells cover 4 columns and 5 rows; only row 0 is
		// filled below, the rest start null.
		listBox = new GameObject[maxWidthGrid * maxHeightGrid];
		sliderCountCell = 20;
		slider = new GameObject[sliderCountCell];
		boxMove = false;
		level = 1;
		showLevel = true;
		StartCoroutine(showLabelLevel());
		lastActiveStep = 0;
		for (int w = 0; w < maxWidthGrid; w++)
		{
			// Integer Random.Range excludes its upper bound, so only boxes 0 to 4 appear.
			GameObject myBox = boxes[UnityEngine.Random.Range(0, 5)];
			listBox[w] = Instantiate(myBox, new Vector2(originPointGrid.x + sizeBox.width * w, originPointGrid.y), Quaternion.identity) as GameObject;
		}
		StartCoroutine(genBox());
	}


	void Update()
	{
		if (gameOver)
		{
			return;
		}
		if (!play)
		{
			if (Input.GetMouseButtonDown(0))
			{
				play = true;
				startPlay();
			}
			return;
		}


		if (!pause)
		{
			if (!boxMove)
			{
				delay++;
				decreaseSlider(initialSpeed, delay);
			}
			if (nextLevel > 100)
			{
				setNewLevel();
			}

			if (boxMove)
			{
				// Cell position from its index by integer division; index 9 is column 1, row 2.
				Vector2 positionBox = new Vector2(originPointGrid.x + sizeBox.width * (position % maxWidthGrid), originPointGrid.y + Mathf.Floor(position / maxWidthGrid) * sizeBox.height);
				float speedBox = 20f;
				Vector2 direction = new Vector2(positionBox.x - generatedBox.transform.position.x, positionBox.y - generatedBox.transform.position.y).normalized;
				generatedBox.transform.Translate(direction * speedBox * Time.deltaTime);
				// One-sided test: the stone counts as arrived when less than 0.1 above the target
				// or anywhere below it.
				if (generatedBox.transform.position.y - positionBox.y < 0.1f)
				{
					boxMove = false;
					// Must run before genBox, which destroys and replaces generatedBox, whose tag
					// setValue reads.
					setValue(position, int.Parse(listBox[position].tag), true);
					StartCoroutine(genBox());
				}
			}
			if (Input.GetMouseButtonDown(0))
			{ //  Проверяет Клик на коробку
				// A zero-length raycast from the pointer's world point returns the collider under
				// it.
				Vector3 touchPosition = Camera.main.ScreenPointToRay(Input.mousePosition).origin;
				if (Physics2D.Raycast(new Vector2(touchPosition.x, touchPosition.y), Vector2.zero))
				{
					RaycastHit2D hit = Physics2D.Raycast(new Vector2(touchPosition.x, touchPosition.y), Vector2.zero);
					int indexBox = IndexOf(listBox, hit.transform.gameObject);
					// A click on a stone below ten starts a drop; a stone above ten is instead
					// spent through setActive while activations remain, unless the stone in flight
					// is headed for the cell above it.
					if (indexBox >= 0 && int.Parse(hit.transform.gameObject.tag) < 10)
					{
						// A drop can be aimed only while the stone waits, not while one is already
						// in flight.
						if (generatedBox && !boxMove)
						{
							position = indexBox;
							boxMove = true;
						}
						else
						{
							Debug.Log("Object not created");
						}
						return;
					}
					else if (indexBox >= 0 && int.Parse(hit.transform.gameObject.tag) > 10 && intActivate > 0 && !(boxMove && position == indexBox + maxWidthGrid))
					{
						setActive(indexBox);
					}
				}
			}
			// With initialSpeed 110 the stone drops on its own after 110 counted frames.
			if (delay >= initialSpeed)
			{
				AutomaticStep();
				delay = 0;
			}
		}
	}

	/// <summary>
	/// Compares by reference; -1 means the object is not in the grid array.
	/// </summary>
	int IndexOf(GameObject[] list, GameObject test)
	{
		for (int i = 0; i < list.Length; i++)
		{
			if (list[i] == test)
			{
				return i;
			}
		}

		return -1;
	}

	IEnumerator showLabelLevel()
	{
		yield return new WaitForSeconds(2f);
		showLevel = false;
	}

	/// <summary>
	/// Lays out a left cap, 18 middle cells and a right cap, 0.11 units apart.
	/// </summary>
	void fullSlideBar()
	{
		for (int i = 0; i < sliderCountCell; i++)
		{
			if (i == 0)
			{
				slider[i] = Instantiate(sliderL, originSliderPosition, Quaternion.identity) as GameObject;
			}
			else if (i == sliderCountCell - 1)
			{
				slider[i] = Instantiate(sliderR, new Vector2(originSliderPosition.x + 0.11f * i, originSliderPosition.y), Quaternion.identity) as GameObject;
			}
			else
			{
				slider[i] = Instantiate(sliderCell, new Vector2(originSliderPosition.x + 0.11f * i, originSliderPosition.y), Quaternion.identity) as GameObject;
			}
		}
	}

	void clearSlider()
	{
		for (int i = 0; i < sliderCountCell; i++)
		{
			// Cells that decreaseSlider already destroyed test false and are skipped.
			if (slider[i])
			{
				Destroy(slider[i]);
			}
		}
	}

	void decreaseSlider(int speed, int delay)
	{
		// With speed 110 and delay 55, countCell is 10, so cells 11 to 19 are removed.
		float countCell = (1 - (float)delay / speed) * sliderCountCell;

		for (int i = 0; i < sliderCountCell; i++)
		{
			if (i > countCell)
			{
				Destroy(slider[i]);
			}
		}
	}

	IEnumerator genBox()
	{
		// Code before the first yield runs at once inside StartCoroutine, so the new stone exists
		// when the caller goes on.
		delay = 0;
		clearSlider();
		Destroy(generatedBox);
		fullSlideBar();
		generatedBox = Instantiate(boxes[UnityEngine.Random.Range(0, 5)], originGeneratedBox, Quaternion.identity) as GameObject;
		nextLevel++;
		yield return new WaitForSeconds(0.01f);

	}

	IEnumerator isTen(int boxPosition)
	{
		GameObject ten = listBox[boxPosition];
		intScore += 10;
		// For example, a score going from 195 to 205 with lastActiveStep 0 grants one activation
		// and moves the mark to 200.
		if (intScore - lastActiveStep >= 200)
		{
			intActivate++;
			lastActiveStep += 200;
		}
		Vector2 place = new Vector2(originPointGrid.x + sizeBox.width * (boxPosition % maxWidthGrid), originPointGrid.y + Mathf.Floor(boxPosition / maxWidthGrid) * sizeBox.height);
		// The grid gets an empty cell at once, while the old ten stays in the scene for 1.2
		// seconds.
		listBox[boxPosition] = Instantiate(emptyBox, place, Quaternion.identity) as GameObject;
		yield return new WaitForSeconds(1.2f);
		Destroy(ten);

	}
	IEnumerator MoreTen(int boxPosition)
	{
		// Indices 16 to 19 are the last row; a spill there clears play, so the next click restarts
		// through startPlay.
		if (boxPosition + maxWidthGrid > (maxWidthGrid * maxHeightGrid) - 1)
		{
			play = false;
		}
		else
		{
			// Same position formula as elsewhere, shifted one row on.
			Vector2 place = new Vector2(originPointGrid.x + sizeBox.width * (boxPosition % maxWidthGrid), originPointGrid.y + sizeBox.height * (1 + Mathf.FloorToInt(boxPosition / maxWidthGrid)));
			listBox[boxPosition + maxWidthGrid] = Instantiate(emptyBox, place, Quaternion.identity) as GameObject;
			yield return new WaitForSeconds(0.01f);
		}

	}

	void setActive(int boxPosition)
	{
		// The stone in the next row (index + 4) must be below ten to be pulled in.
		if (int.Parse(listBox[boxPosition + maxWidthGrid].tag) < 10)
		{
			// The stone two rows on is removed when it exists inside the grid.
			if (boxPosition + 2 * maxWidthGrid < listBox.Length)
			{
				if (listBox[boxPosition + 2 * maxWidthGrid])
				{
					Destroy(listBox[boxPosition + 2 * maxWidthGrid]);
					listBox[boxPosition + 2 * maxWidthGrid] = null;
				}
			}
			int getValue = int.Parse(listBox[boxPosition + maxWidthGrid].tag);
			Destroy(listBox[boxPosition + maxWidthGrid]);
			listBox[boxPosition + maxWidthGrid] = null;
			Vector2 place = new Vector2(originPointGrid.x + sizeBox.width * (boxPosition % maxWidthGrid), originPointGrid.y + Mathf.Floor(boxPosition / maxWidthGrid) * sizeBox.height);
			GameObject myBox = Instantiate(boxes[boxes.Length - 1], place, Quaternion.identity) as GameObject;
			// Units digit minus one: a clicked 13 gives 2, so a 4 in the next row becomes
			// boxes[6].
			int unitsIndex = int.Parse(listBox[boxPosition].tag) % 10 - 1;

			Destroy(listBox[boxPosition]);
			listBox[boxPosition] = null;
			listBox[boxPosition] = Instantiate(boxes[getValue + unitsIndex], place, Quaternion.identity) as GameObject;
			// Index plus one is the new value, following setValue's boxes[sum - 1] rule, so index
			// 9 is a ten.
			if (getValue + unitsIndex + 1 == 10)
			{
				StartCoroutine(isTen(boxPosition));
			}
			if (getValue + unitsIndex > 9)
			{
				StartCoroutine(MoreTen(boxPosition));
			}
			// The last prefab marks the cell for 3 seconds.
			Destroy(myBox, 3f);
			intActivate--;
		}
		else
		{
			Debug.Log("недоступный камень");
		}
	}

	void AutomaticStep()
	{
		// Targets the first cell in the column, lowest index first, that is below ten; if none
		// qualifies, position keeps its previous value.
		int column = UnityEngine.Random.Range(0, maxWidthGrid);
		for (int i = 0; i < maxHeightGrid; i++)
		{
			GameObject gm = listBox[column + i * maxWidthGrid];
			if (gm && int.Parse(gm.tag) < 10)
			{
				position = column + i * maxWidthGrid;
				break;
			}
		}
		boxMove = true;
		clearSlider();
	}

	void setValue(int boxPosition, int value, bool confirm)
	{
		// Each landing adds the falling stone's number to the score.
		intScore += int.Parse(generatedBox.tag);
		// Destroy takes effect at the end of the frame, so the old stone's tag is still readable
		// below.
		Destroy(listBox[position]);
		Vector2 place = new Vector2(originPointGrid.x + sizeBox.width * (boxPosition % maxWidthGrid), originPointGrid.y + Mathf.Floor(boxPosition / maxWidthGrid) * sizeBox.height);
		// A 3 hit by a 4 becomes boxes[6]; the prefab index is the sum minus one.
		listBox[boxPosition] = Instantiate(boxes[int.Parse(listBox[boxPosition].tag) + int.Parse(generatedBox.tag) - 1], place, Quaternion.identity) as GameObject;
		if (int.Parse(listBox[boxPosition].tag) == 10)
		{
			StartCoroutine(isTen(boxPosition));
		}
		// A sum above ten leaves this cell in place and fills the next row through MoreTen.
		if (int.Parse(listBox[boxPosition].tag) > 10)
		{
			if (Mathf.FloorToInt(boxPosition / maxWidthGrid) == maxHeightGrid)
			{

				Debug.Break();
			}
			StartCoroutine(MoreTen(boxPosition));
		}
	}

	void setNewLevel()
	{
		nextLevel = 0;
		level++;
		// At score 1000, log10 gives 3 and |7 - 3| is 4, so 110 frames become 106.
		initialSpeed -= Mathf.FloorToInt(Mathf.Abs(7 - Mathf.Log10(intScore)));
		Debug.Log(initialSpeed);
		showLevel = true;
		StartCoroutine(showLabelLevel());
	}


	/// <summary>
	/// PlayerPrefs.GetInt returns 0 when the key has never been saved.
	/// </summary>
	public static void Load()
	{
		highScore = PlayerPrefs.GetInt("highScore");
	}
	public static void Save()
	{
		PlayerPrefs.SetInt("highScore", highScore);
	}

}
