/*
 * Runs one level of a grid-based tank scene: it reads a tile map from a JSON resource, spawns
 * pooled blocks into a 2D grid, places the player, and opens the stage with a door animation.
 * GameState gates play: it starts at -10, becomes 0 when the doors finish opening, and then
 * becomes 1 on level completion or 2 on game over. Pause, sound and control-mode buttons persist
 * their choices in PlayerPrefs. LevelComplete saves the player's life, level and gun, and Start
 * restores them once on the next load.
 */
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ManagerController : MonoBehaviour
{
	public GameObject ImgJoystick;

	/// <summary>
	/// Collider for a single-cell brick: one BlockSize square, centred on the cell.
	/// </summary>
	private Vector2 BoxSize1 = new Vector2(0.12f, 0.12f);

	private Vector2 BoxMargin1 = Vector2.zero;

	/// <summary>
	/// Collider for two-by-two tiles. The offset of half a block right and down moves its centre
	/// from the anchor cell's centre to the middle of the 2x2 area.
	/// </summary>
	private Vector2 BoxSize2 = new Vector2(0.24f, 0.24f);

	private Vector2 BoxMargin2 = new Vector2(0.06f, -0.06f);

	public Sprite JoystickOn;

	public Sprite JoystickOff;

	public Sprite PauseImg;

	public Sprite PlayImg;

	public Sprite SoundOn;

	public Sprite SoundOff;

	public GameObject Joytick;

	public GameObject DPad;

	public GameObject PauseText;

	public GameObject ButtonPause;

	public GameObject ButtonSound;

	public GameObject ButtonSwitch;

	public static ManagerController Instance;

	/// <summary>
	/// Sized from the static row and column counts as they stand when the instance is created,
	/// which is before CreateMap reads the map's own dimensions.
	/// </summary>
	public Block[,] Blocks = new Block[NumRow, NumCol];

	public List<Block> Stones;

	public GameObject BlockPrefab;

	public GameObject GiftPrefab;

	public GameObject ScorePrefab;

	public GameObject WaterPrefab;

	public GameObject InitTankPrefab;

	public GameObject BulletPrefab;

	public GameObject BuzzEffect;

	public GameObject BuzzEffect2;

	public GameObject Background;

	public GameObject GameOverAni;

	public GameObject BoardPause;

	public Transform GameMap;

	public float BlockSize;

	public List<Sprite> ImgsBlock;

	public List<Sprite> ImgsGift;

	public Player Player1;

	public Vector2 PlayerPos;

	public static int NumRow = 56;

	public static int NumCol = 56;

	public int[] Scores = new int[4]
	{
		12,
		10,
		10,
		15
	};

	public GameBoard GameBoard;

	public int GameState;

	[HideInInspector]
	public bool isPause;

	public Text LifeView;

	public Text StateView;

	private Vector2 _pos;

	public Vector2 Margin = Vector2.zero;

	private int _id;

	private BoxCollider2D box;

	/// <summary>
	/// Tile ids that GetBlock chooses from at random when it respawns a brick.
	/// </summary>
	public List<int> arr = new List<int>
	{
		23,
		24,
		9,
		10
	};

	public List<PosInfor> RockPos = new List<PosInfor>();

	public List<Block> RocksProtect;

	/// <summary>
	/// Returns every non-null cell of Blocks to the spawn pool. RocksProtect entries are not stored
	/// in Blocks, so they are not touched here.
	/// </summary>
	public void RecyleAll()
	{
		for (int i = 0; i < NumRow; i++)
		{
			for (int j = 0; j < NumCol; j++)
			{
				if (Blocks[i, j] != null)
				{
					Blocks[i, j].gameObject.Recycle();
				}
			}
		}
	}

	public void Awake()
	{
		// GameState -10 means the intro is still running. Pause, GameOver and LevelComplete all
		// ignore calls until StartGame sets it to 0.
		GameState = -10;
		Time.timeScale = 1f;
		Instance = this;
		BlockSize = 0.12f;
		// Centres the grid on the origin. With 56 cells of 0.12, Margin is (3.36, -3.36) - (0.06,
		// -0.06) = (3.30, -3.30), so cell (0,0) lands at (-3.30, 3.30) and cell (55,55) at (3.30,
		// -3.30).
		Margin = new Vector2(NumCol * BlockSize, -NumRow * BlockSize) / 2f - new Vector2(BlockSize, -BlockSize) / 2f;
		// A missing key reads as 0, so the joystick is the default control. The other branch only
		// swaps the Switch sprite and leaves Joytick and DPad in their scene state.
		if (PlayerPrefs.GetInt("IsJoytick") == 0)
		{
			Joytick.SetActive(true);
			DPad.SetActive(false);
			GameObject.Find("Switch").GetComponent<Image>().sprite = JoystickOn;
			ImgJoystick.SetActive(true);
		}
		else
		{
			ImgJoystick.SetActive(false);
			GameObject.Find("Switch").GetComponent<Image>().sprite = JoystickOff;
		}
	}

	private void StartGame()
	{
		GameObject.Find("Door1").transform.DOMoveY(-6f, 1f).SetEase(Ease.Linear);
		// Both doors take 1 second. Play only begins when the second door's tween completes, which
		// enables enemies and sets GameState to 0.
		GameObject.Find("Door2").transform.DOMoveY(6f, 1f).SetEase(Ease.Linear).OnComplete(delegate
		{
			GameState = 0;
			EnemyManager.Instance.enabled = true;
			Object.Destroy(GameObject.Find("StartText"));
			AdMobAndroid.hideBanner(Visible: true);
		});
	}

	private void Start()
	{
		AdMobAndroid.hideBanner(Visible: false);
		// The Save flag is cleared straight away, so the carried-over stats are applied once, to
		// the level that follows a LevelComplete.
		if (PlayerPrefs.GetInt("Save") == 1)
		{
			PlayerPrefs.SetInt("Save", 0);
			Player1.Life = PlayerPrefs.GetInt("CurrentLift");
			Player1.Level = PlayerPrefs.GetInt("CurrentLevel");
			Player1.HasGun = PlayerPrefs.GetInt("HasGun") == 1;
			Player1.ChangeAnimation();
			// From level 3, the player gets two bullets instead of the prefab's count.
			if (Player1.Level >= 3)
			{
				Player1.MaxNumBullet = 2;
				Player1.NumBullet = 2;
			}
		}
		int state = PlayerPrefs.GetInt("State");
		// A missing State key reads as 0 and is treated as stage 1, which loads Resources
		// "Maps/Map1".
		if (state == 0)
		{
			state = 1;
		}
		GameObject.Find("StartText").GetComponent<Text>().text = "STATE " + state;
		StateView.text = state.ToString();
		LifeView.text = Player1.Life.ToString();
		CreateMap(state);
		// Enemies stay disabled until StartGame finishes. StartGame runs 1.5 s after Start and its
		// doors take 1 s more, so play begins about 2.5 s after Start.
		EnemyManager.Instance.enabled = false;
		Invoke("StartGame", 1.5f);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			AdMobAndroid.hideBanner(Visible: false);
			RecyleAll();
			Application.LoadLevel("State");
		}
	}

	private void CreateMap(int map)
	{
		// Uses NumRow before the map overrides it. With 56 rows this gives (53 * 0.12) / 2 = 3.18.
		Camera.main.orthographicSize = (NumRow - 3) * BlockSize / 2f;
		JSONNode json = JSON.Parse(Resources.Load<TextAsset>("Maps/Map" + map).text);
		NumRow = json["height"].AsInt;
		NumCol = json["width"].AsInt;
		// Only layers named Terrain, Tree or RockProtect are built. Any other layer is skipped.
		foreach (JSONNode layer in json["layers"].AsArray)
		{
			if (layer["name"].Value == "Terrain")
			{
				CreateBrick(layer["data"].AsArray);
			}
			else if (layer["name"].Value == "Tree")
			{
				CreateTree(layer["data"].AsArray);
			}
			else if (layer["name"].Value == "RockProtect")
			{
				CreateStone(layer["data"].AsArray);
			}
		}
		SetPlayerPos();
	}

	public void SetPlayerPos()
	{
		// Puts the player at the corner shared by cells 21-22 and rows 51-52. That is (2.52,
		// -6.12) - (3.30, -3.30) + (0.06, -0.06) = (-0.72, -2.88), midway between those cell
		// centres.
		PlayerPos = new Vector2(21f * BlockSize, -51f * BlockSize) - Margin + new Vector2(BlockSize / 2f, -BlockSize / 2f);
		Player1.transform.position = PlayerPos;
	}

	public Vector2 GetGiftPos()
	{
		// Random.Range with ints excludes the upper bound, so row and column each fall in 4..49
		// before the same cell-to-world mapping the blocks use.
		return new Vector2(Random.Range(4, 50) * BlockSize, -Random.Range(4, 50) * BlockSize) - Margin + new Vector2(BlockSize / 2f, -BlockSize / 2f);
	}

	private void CreateBorder(JSONArray border)
	{
	}

	/// <summary>
	/// Spawns a brick with a random id from arr at the given cell and overwrites whatever reference
	/// Blocks held there.
	/// </summary>
	public void GetBlock(int row, int coll)
	{
		_pos.x = coll * BlockSize;
		_pos.y = -row * BlockSize;
		Block block = BlockPrefab.Spawn().GetComponent<Block>();
		block.transform.position = _pos - Margin;
		block.Init(arr[Random.Range(0, 4)], row, coll, "Brick");
		block.transform.SetParent(GameMap);
		box = block.GetComponent<BoxCollider2D>();
		box.enabled = true;
		box.size = BoxSize1;
		box.offset = BoxMargin1;
		Blocks[row, coll] = block;
	}

	public void RepairStone()
	{
		// Reactivates the first RockPos.Count entries of RocksProtect, the stones that CreateStone
		// spawned hidden.
		for (int i = 0; i < RockPos.Count; i++)
		{
			RocksProtect[i].gameObject.SetActive(true);
		}
	}

	private void CreateBrick(JSONArray brick)
	{
		for (int i = 0; i < NumRow; i++)
		{
			for (int j = 0; j < NumCol; j++)
			{
				// The map data is a flat row-major array, so cell (i, j) is at index i * NumCol +
				// j.
				_id = brick[i * NumCol + j].AsInt;
				if (_id == 24 || _id == 23 || _id == 9 || _id == 10)
				{
					_pos.x = j * BlockSize;
					_pos.y = -i * BlockSize;
					Blocks[i, j] = BlockPrefab.Spawn().GetComponent<Block>();
					Blocks[i, j].transform.position = _pos - Margin;
					Blocks[i, j].Init(_id, i, j, "Brick");
					Blocks[i, j].transform.SetParent(GameMap);
					Blocks[i, j].GetComponent<SpriteRenderer>().sortingOrder = 0;
					box = Blocks[i, j].gameObject.GetComponent<BoxCollider2D>();
					box.enabled = true;
					box.size = BoxSize1;
					box.offset = BoxMargin1;
				}
				else if ((_id == 13 || _id == 14 || _id == 27 || _id == 28 || _id == 55 || _id == 56 || _id == 41 || _id == 42) && i % 2 == 0 && j % 2 == 0)
				{
					_pos.x = j * BlockSize;
					_pos.y = -i * BlockSize;
					Blocks[i, j] = BlockPrefab.Spawn().GetComponent<Block>();
					Blocks[i, j].transform.position = _pos - Margin;
					Blocks[i, j].Init(_id, i, j, "Water");
					Blocks[i, j].transform.SetParent(GameMap);
					Blocks[i, j].GetComponent<SpriteRenderer>().sortingOrder = 0;
					box = Blocks[i, j].gameObject.GetComponent<BoxCollider2D>();
					box.enabled = true;
					box.size = BoxSize2;
					box.offset = BoxMargin2;
				}
				else if ((_id == 11 || _id == 12 || _id == 25 || _id == 26) && i % 2 == 0 && j % 2 == 0)
				{
					_pos.x = j * BlockSize;
					_pos.y = -i * BlockSize;
					Blocks[i, j] = BlockPrefab.Spawn().GetComponent<Block>();
					Blocks[i, j].transform.position = _pos - Margin;
					Blocks[i, j].Init(_id, i, j, "Stone");
					Blocks[i, j].transform.SetParent(GameMap);
					Blocks[i, j].GetComponent<SpriteRenderer>().sortingOrder = 0;
					box = Blocks[i, j].gameObject.GetComponent<BoxCollider2D>();
					box.enabled = true;
					box.size = BoxSize2;
					box.offset = BoxMargin2;
				}
			}
		}
	}

	private void CreateTree(JSONArray tree)
	{
		for (int i = 0; i < NumRow; i++)
		{
			for (int j = 0; j < NumCol; j++)
			{
				_id = tree[i * NumCol + j].AsInt;
				if (_id > 0 && i % 2 == 0 && j % 2 == 0)
				{
					_pos.x = j * BlockSize;
					_pos.y = -i * BlockSize;
					Blocks[i, j] = BlockPrefab.Spawn().GetComponent<Block>();
					Blocks[i, j].transform.position = _pos - Margin;
					Blocks[i, j].Init(_id, i, j, "Tree");
					Blocks[i, j].transform.SetParent(GameMap);
					// Trees sort above the other tiles at order 2 and have no active collider, so
					// things can pass under them.
					Blocks[i, j].GetComponent<SpriteRenderer>().sortingOrder = 2;
					Blocks[i, j].GetComponent<BoxCollider2D>().enabled = false;
				}
			}
		}
	}

	private void CreateStone(JSONArray stone)
	{
		// Cleared first so that reloading a map does not keep stones from an earlier build.
		RocksProtect.Clear();
		for (int i = 0; i < NumRow; i++)
		{
			for (int j = 0; j < NumCol; j++)
			{
				_id = stone[i * NumCol + j].AsInt;
				if (_id > 0 && i % 2 == 0 && j % 2 == 0)
				{
					_pos.x = j * BlockSize;
					_pos.y = -i * BlockSize;
					Block block = BlockPrefab.Spawn().GetComponent<Block>();
					block.transform.position = _pos - Margin;
					block.Init(_id, i, j, "Stone");
					block.transform.SetParent(GameMap);
					// Protect stones start hidden and are not put in Blocks. They only appear when
					// RepairStone runs.
					block.gameObject.SetActive(false);
					block.GetComponent<SpriteRenderer>().sortingOrder = 2;
					RocksProtect.Add(block);
				}
			}
		}
	}

	/// <summary>
	/// Returns false if t is in the list and true if it is not. Null entries are removed along the
	/// way, which works because the loop walks a ToArray copy rather than the list being changed.
	/// </summary>
	public static bool CheckExit(List<Collider2D> list, Collider2D t)
	{
		foreach (Collider2D item in list.ToArray())
		{
			if (item == null)
			{
				list.Remove(item);
			}
			if (item == t)
			{
				return false;
			}
		}
		return true;
	}

	public void Reset()
	{
		Application.LoadLevel("GameScene");
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Resyncs with the OS pause state by reusing the button handler with a null button. Like
		// the button, it only has effect while GameState is 0.
		if (pauseStatus != isPause)
		{
			ButtonPauseClick(null);
		}
	}

	public void Quit()
	{
		Application.Quit();
	}

	public void CreateGift()
	{
		SoundController.Intance.PlayerSoundEffect(4);
		GiftPrefab.SetActive(true);
		GiftPrefab.transform.position = GetGiftPos();
		// Random.Range(0, 630) gives 0..629, and integer division by 100 maps it to types 0..6.
		// Each of types 0 to 5 gets 100 of the 630 values, while type 6 gets only 600..629, that
		// is 30.
		GiftPrefab.GetComponent<Gift>().SetType(Random.Range(0, 630) / 100);
	}

	public void GameOver()
	{
		// GameOver and LevelComplete both require GameState 0, so whichever runs first wins and
		// the other becomes a no-op.
		if (GameState == 0)
		{
			Player1.enabled = false;
			Player1.CanAttack = false;
			GameState = 2;
			GameOverAni.SetActive(true);
			StartCoroutine(GameBoard.Show());
		}
	}

	public void LevelComplete()
	{
		if (GameState == 0)
		{
			// These keys are read back by Start on the next scene load, guarded by the Save flag.
			PlayerPrefs.SetInt("Save", 1);
			PlayerPrefs.SetInt("CurrentLift", Player1.Life);
			PlayerPrefs.SetInt("CurrentLevel", Player1.Level);
			PlayerPrefs.SetInt("HasGun", Player1.HasGun ? 1 : 0);
			GameState = 1;
			StartCoroutine(GameBoard.Show());
		}
	}

	public void ButtonPauseClick(Button button)
	{
		if (GameState == 0)
		{
			SoundController.Intance.PlayerSoundEffect(10);
			if (!isPause)
			{
				AdMobAndroid.hideBanner(Visible: false);
				ButtonPause.GetComponent<Image>().sprite = PlayImg;
				showAdMobFull.ins.Show();
				PauseText.SetActive(true);
				SoundController.Intance.PlayerSoundEffect(11);
				// With timeScale at 0, tweens and physics that use scaled time stop until the
				// resume branch restores it to 1.
				Time.timeScale = 0f;
				BoardPause.SetActive(true);
				// An OnSound value of 0 means sound is on, so the sprite shows the current setting
				// when the pause board opens.
				if (PlayerPrefs.GetInt("OnSound") == 0)
				{
					ButtonSound.GetComponent<Image>().sprite = SoundOn;
				}
				else
				{
					ButtonSound.GetComponent<Image>().sprite = SoundOff;
				}
			}
			else
			{
				AdMobAndroid.hideBanner(Visible: true);
				ButtonPause.GetComponent<Image>().sprite = PauseImg;
				PauseText.SetActive(false);
				Time.timeScale = 1f;
				BoardPause.SetActive(false);
			}
			// Toggled after both branches, so isPause always reflects the branch that just ran.
			isPause = !isPause;
		}
	}

	public void ButtonSoundClick(Button button)
	{
		// Flips the OnSound flag. The click sound is only played when turning sound back on.
		if (PlayerPrefs.GetInt("OnSound") == 0)
		{
			ButtonSound.GetComponent<Image>().sprite = SoundOff;
			PlayerPrefs.SetInt("OnSound", 1);
		}
		else
		{
			ButtonSound.GetComponent<Image>().sprite = SoundOn;
			SoundController.Intance.PlayerSoundEffect(10);
			PlayerPrefs.SetInt("OnSound", 0);
		}
	}

	public void ButtonJoytickClick(Button button)
	{
		SoundController.Intance.PlayerSoundEffect(10);
		// Swaps between joystick and D-pad and stores the choice for Awake. Unlike
		// ButtonPauseClick, this handler reads the sprite from the passed button, so it needs a
		// real button.
		if (PlayerPrefs.GetInt("IsJoytick") == 0)
		{
			PlayerPrefs.SetInt("IsJoytick", 1);
			DPad.SetActive(true);
			Joytick.SetActive(false);
			button.GetComponent<Image>().sprite = JoystickOff;
			ImgJoystick.SetActive(false);
		}
		else
		{
			PlayerPrefs.SetInt("IsJoytick", 0);
			DPad.SetActive(false);
			Joytick.SetActive(true);
			button.GetComponent<Image>().sprite = JoystickOn;
			ImgJoystick.SetActive(true);
		}
	}

	public void ButtonMenuClick(Button button)
	{
		// Blocks go back to the pool and timeScale is reset before leaving, since a paused game
		// would otherwise carry timeScale 0 into the next scene.
		RecyleAll();
		SoundController.Intance.PlayerSoundEffect(10);
		Time.timeScale = 1f;
		AdMobAndroid.hideBanner(Visible: false);
		Application.LoadLevel("State");
	}

	public void StartMove()
	{
		// The joystick hint image is hidden while a move is in progress and shown again by
		// EndMove.
		ImgJoystick.SetActive(false);
	}

	public void EndMove()
	{
		ImgJoystick.SetActive(true);
	}

	/// <summary>
	/// Plain record of a grid cell (row, column) and a tile id. RockPos holds these, and
	/// RepairStone uses its count.
	/// </summary>
	public class PosInfor
	{
		public int Row;

		public int Coll;

		public int Id;

		public PosInfor(int row, int coll, int id)
		{
			Row = row;
			Coll = coll;
			Id = id;
		}
	}
}
