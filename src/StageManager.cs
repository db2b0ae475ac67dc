using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StageManager : MonoBehaviour
{
	// Parent object that generated stage pieces are placed under.
	public GameObject stageGameObject;

	// How far ahead to generate the ground, this value could probably
	// be related to how far ahead the player can see.
	public int generationDistance;

	// Initial x position of the stage.
	private int currentX = 0;
	// Initial stage height.
	private float currentHeight = 0;

	// Current upwards move
	private float currentMove = 0;

	private float maxChange = 1.4f;

	// Keep track of pieces so they can be deleted. Probably not the best method,
	// Time taken to access should be relatively high though.
	private Queue<GameObject> pieces = new Queue<GameObject>();

	private Object stagePiece;

	private Object stagePieceDark;

	private Coroutine directionCoroutine;

	private Pool<RingController> rings;

	private Pool<GemController> gems;

	private RingController activeRing;

	private float dir = 0f;

	private float distance = 0f;

	private float holdY = 0f;

	private float dirOld = 0f;

	private float chance = 0f;

	public float startTime;

	public AnimationCurve steepness;

	public AnimationCurve gapMax;

	public AnimationCurve gapMin;

	private int index = 0;

	private int dirAge = 0;

	public bool ringDebug = false;
	private void Awake()
	{
		GameManager.instance.stageManager = this;

		gems = new Pool<GemController>(Resources.Load<GameObject>("Prefabs/Game/Gem").GetComponent<GemController>(), 1);
		rings = new Pool<RingController>(Resources.Load<GameObject>("Prefabs/Game/Ring").GetComponent<RingController>(), 1);
	}

	// Use this for initialization
	void Start()
	{
		if (!stageGameObject)
		{
			Debug.LogError("Stage object not set");
		}

		stagePiece = Resources.Load<GameObject>("Prefabs/Game/StagePiece");
		stagePieceDark = Resources.Load<GameObject>("Prefabs/Game/StagePieceDark");
	}

	// Update is called once per frame
	void Update()
	{
		if (!GameManager.instance.playerController)
		{
			return;
		}

		if (GameManager.instance.playing)
		{
			GameManager.instance.AddToScore();
		}

		GeneratePieces();
		DeletePieces();
	}

	public void StartGame()
	{
		dir = 0;
		distance = 10;
		holdY = currentHeight;
		dirOld = 0;
		chance = 100;
		index = 1;
		startTime = GameManager.instance.debugStart + Time.time;
	}
		
	public void GameOver()
	{
	}

	public void RestartGame()
	{
		gems.Recall();
		rings.Recall();

		currentX = 0;
		currentHeight = 0;
		currentMove = Random.Range(-0.25f, 0.25f);

		// The count is read once because Dequeue shrinks the queue during the loop.
		for (int i = 0, iEnd = pieces.Count; i < iEnd; ++i)
		{
			Destroy(pieces.Dequeue());
		}
	}

	private void GeneratePieces()
	{
		// Round the player's current position to get the whole number they are on.
		int playerXPosition = Mathf.CeilToInt(GameManager.instance.playerController.transform.position.x);
		// Generation only happens a certain distance away from the player.
		int maxX = playerXPosition + generationDistance;

		// Current play time in minutes
		float t = GetPlayTime();

		float gapMinV = gapMin.Evaluate(t)*4;

		float gapMaxV = gapMax.Evaluate(t)*4;

		if (t > 1.75f && dir != 0)
		{
			gapMinV *= 1.25f;
		}

		maxChange = steepness.Evaluate(t);

		// Evaluating at 2 - t reverses the curves, so the per-piece slope range shrinks as play
		// time grows, in contrast to the gap curves.
		float minMove = gapMin.Evaluate(2 - t) / 3;
		float maxMove = gapMax.Evaluate(2 - t) / 3;

		for (int i = currentX; i < maxX; ++i)
		{
			float space = Random.Range(gapMinV, gapMaxV);

			// When the current run ends, the direction drifts by -1, 0 or +1 and wraps within
			// -1..1, so a run of 1 can become -1 directly.
			if ((distance <= 0))
			{
				dir += Random.Range(-1, 2);

				// Each repeat of the same direction lowers chance by 10, making a forced change
				// more likely; for example after three repeats chance is 70, so a roll of 71..100
				// nudges dir.
				if (dirOld == dir)
				{
					if (Random.Range(1, 101) > chance)
					{
						dir += 1;
						dirAge = 0;
					}
					chance -= 10;
				}
				else
				{
					dirOld = dir > 1 ? -1 : (dir < -1 ? 1 : dir);
					chance = 100;
					dirAge = 0;
				}

				if (dir > 1)
				{
					dir = -1;
				}else if (dir < -1)
				{
					dir = 1;
				}

				if (dir == 0)
				{
					holdY = currentHeight;
				}
				distance = Random.Range(10, 20);
			}

			if (dir != 0)
			{
				currentMove += Random.Range(0f, maxChange) * dir;

				if (dir > 0)
				{
					// Uphill moves stay within minMove..maxMove and downhill within the mirrored
					// negative range, so a slope never stalls at zero.
					currentMove = Mathf.Clamp(currentMove, minMove, maxMove);
				}
				else
				{
					currentMove = Mathf.Clamp(currentMove, -maxMove, -minMove);
				}
			}
			else
			{
				currentMove = 0;
			}
			currentHeight += currentMove;

			if (dir == 0)
			{
				// Flat runs may not wander more than 10 units from the height recorded when the
				// run began.
				currentHeight = Mathf.Clamp(currentHeight, holdY - 10, holdY + 10);
			}

			distance -= 1.0f;

			dirAge++;

			GameObject newPiece = GenerateAtPosition(currentX, currentHeight, space);

			pieces.Enqueue(newPiece);

			// Every 15th generated piece is a ring candidate; subtracting 15 when a ring is placed
			// keeps the modulo aligned, while the decrement retries on the next piece.
			if (index++ % 15 == 0 && !ringDebug)
			{
				// Rings are skipped near a slope change, when fewer than three pieces remain in
				// this direction or it has lasted under three pieces.
				if (distance > 2 && dirAge > 2)
				{
					// The ring opening is kept 2.5 under the narrowest gap so the placed ring fits
					// inside the corridor.
					space = gapMinV - 2.5f;
					float minHeight = (-space + currentMove) / 2.75f;
					float maxHeight = (space + currentMove) / 2.75f;

					float h = currentHeight + Random.Range(minHeight, maxHeight);

					activeRing = GenerateRing(currentX, h);
					index -= 15;
				}
				else
				{
					index--;
				}
			}

			currentX++;
		}
	}

	private void DeletePieces()
	{
		// Round the player's current position to get the whole number they are on.
		int playerXPosition = Mathf.CeilToInt(GameManager.instance.playerController.transform.position.x);
		// Deletion only happens a certain distance from the player.
		int minX = playerXPosition - generationDistance;

		// Pieces are queued in increasing x, so removal stops at the first piece still in range.
		for (int i = 0; i < pieces.Count; i++)
		{
			int roundedPosition = Mathf.CeilToInt(pieces.Peek().transform.position.x);

			if (roundedPosition < minX)
			{
				Destroy(pieces.Dequeue());
			}else
			{
				break;
			}
		}

		// A ring is only treated as missed once the player is more than one unit past it without
		// touching it; before the first ring is placed there is none to miss.
		if (activeRing == null) return;
		int ringPosition = Mathf.CeilToInt(activeRing.transform.position.x);
		if ((ringPosition + 1) < playerXPosition && !activeRing.collided)
		{
			GameManager.instance.CancelStreak();

			activeRing.Passed();
		}
	}

	private GameObject GenerateAtPosition(float xpos, float height, float space)
	{
		// Calculate the v3 position for the new piece.
		Vector3 position = new Vector3(xpos, height, 0);

		// Even and odd x alternate the two piece prefabs to stripe the ground.
		Object piece = (xpos % 2) == 0 ? stagePiece : stagePieceDark;

		GameObject newPiece = Instantiate(piece, position, Quaternion.identity, stageGameObject.transform) as GameObject;

		Transform top = newPiece.transform.Find("Top");
		Transform bottom = newPiece.transform.Find("Bottom");

		// Top and bottom halves sit 15 plus half the gap from the piece centre, so the open space
		// between them equals space.
		Vector3 gap = new Vector3(0, 15 + space / 2, 0);

		top.localPosition = gap;
		bottom.localPosition = -gap;

		return newPiece;
	}

	public float GetSteepness()
	{
		return steepness.Evaluate(GetPlayTime());
	}

	public float GetPlayTime()
	{
		// Play time is in minutes, the unit the difficulty curves are evaluated with.
		return (Time.time - startTime) / 60f;
	}

	public float GetPlayTimeSeconds()
	{
		return (Time.time - startTime);
	}

	private RingController GenerateRing(float xpos, float height)
	{
		Vector3 position = new Vector3(xpos, height, 0);

		RingController newRing = rings.Remove();

		newRing.transform.position = position;

		if (dir != 0 && distance > 3)
		{
			// Rings on slopes are tilted in proportion to the current steepness and the slope
			// direction.
			newRing.transform.eulerAngles += Vector3.left * steepness.Evaluate(GetPlayTime()) / 2 * 100 * dir;
		}

		if (GameManager.instance.streak >= 3)
		{
			GemController newGem = gems.Remove();
			newGem.SetPool(gems);

			newGem.transform.position = position;

			newRing.gem = newGem;
		}

		newRing.SetPool(rings);

		return newRing;
	}

	public void Revived()
	{
		gems.Recall();
	}

	private IEnumerator ChangeDirection()
	{
		while(true)
		{
			currentMove += Random.Range(-0.25f, 0.25f);
			currentMove = Mathf.Clamp(currentMove, -2f, 2f);
			yield return new WaitForSeconds(Random.Range(1f, 2f));
		}
	}
}
