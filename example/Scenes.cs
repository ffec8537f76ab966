/*
 * Builds the objects of each scene for the console host, which calls Load from its frame loop
 * after the previous scene's objects are gone. Prefabs are made inactive and kept across loads, so
 * Spawn hands out copies and wakes them, while the game scene itself is rebuilt on every load.
 * While Load runs, the host holds back Awake and OnEnable until it returns, so every field set
 * here after AddComponent is already in place when the scripts wake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds each scene as the editor would hold it. "State", the stage screen, has
/// no script in the project, so it goes straight on to "GameScene". Sprites are blank placeholders.
/// Prefabs are made once and kept, as assets are.
/// </summary>
public static class Scenes
{
	private static readonly Sprite Blank = new Sprite();

	/// <summary>
	/// Made on the first GameScene load and reused on later ones, since kept objects survive the
	/// scene swap.
	/// </summary>
	private static GameObject _block, _bullet, _buzz, _buzz2, _score, _initTank;

	private static List<GameObject> _tanks;

	public static void Load(string name)
	{
		if (name == "Home")
		{
			Make("StartUp").AddComponent<StartUp>();
			Make("Pool").AddComponent<Pool>();
			Make("HomeMenu").AddComponent<HomeMenu>();
		}
		else if (name == "State")
		{
			// Only queues the load: GameScene is built at the end of the next frame.
			Application.LoadLevel("GameScene");
		}
		else if (name == "GameScene")
		{
			if (_block == null)
			{
				MakePrefabs();
			}
			BuildGame();
		}
	}

	/// <summary>
	/// x and y are a world position, applied after parenting.
	/// </summary>
	private static GameObject Make(string name, string tag = "Untagged", Transform parent = null, float x = 0, float y = 0)
	{
		var obj = new GameObject(name) { tag = tag };
		obj.transform.SetParent(parent);
		obj.transform.position = new Vector2(x, y);
		return obj;
	}

	private static BoxCollider2D Box(GameObject obj, float width, float height, float x = 0, float y = 0)
	{
		BoxCollider2D box = obj.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.offset = new Vector2(x, y);
		return box;
	}

	/// <summary>
	/// A tank's front sensor: the two cells ahead, across its width; it turns with the tank.
	/// </summary>
	private static void Sensor(GameObject tank)
	{
		GameObject sensor = Make("Sensor", parent: tank.transform);
		// The sensor sits on the tank's centre, as both are made at the origin; the 0.36 offset
		// puts its box ahead of the tank, and the host turns that offset with the tank's angle.
		Box(sensor, 0.44f, 0.2f, 0f, 0.36f);
		sensor.AddComponent<EnemyCollition>();
	}

	private static GameObject Prefab(string name, string tag = "Untagged")
	{
		GameObject obj = Make(name, tag);
		// Inactive, so its behaviours neither wake nor update; a spawned copy is woken when it is
		// shown.
		obj.SetActive(false);
		Object.DontDestroyOnLoad(obj);
		return obj;
	}

	private static void MakePrefabs()
	{
		_block = Prefab("Block");
		_block.AddComponent<SpriteRenderer>();
		Box(_block, 0.24f, 0.24f, 0.06f, -0.06f);
		_block.AddComponent<Block>();
		_bullet = Prefab("Bullet");
		_bullet.AddComponent<Rigidbody2D>();
		Box(_bullet, 0.06f, 0.06f);
		// The child's wider box has no body of its own, so the host counts it as part of the
		// bullet's body and never pairs it with the bullet's own box.
		GameObject child = Make("BulletCollider", parent: _bullet.transform);
		Box(child, 0.22f, 0.06f);
		_bullet.AddComponent<Bullet>().Child = child;
		child.AddComponent<BulletCollider>().Bullet = _bullet.GetComponent<Bullet>();
		_buzz = Prefab("Buzz");
		_buzz.AddComponent<BuzzAnimation>();
		_buzz2 = Prefab("Buzz2");
		_buzz2.AddComponent<BuzzAnimation>();
		_score = Prefab("Score");
		_score.AddComponent<TextMesh>();
		_score.AddComponent<MeshRenderer>();
		_score.AddComponent<ScoreView>();
		_initTank = Prefab("InitTank");
		_initTank.AddComponent<InitTank>();
		// Each name, "Enemy" plus its score, is what EnemyManager matches a map entry's Tank value
		// against; the scores run from 1 to 4.
		_tanks = new List<GameObject> { Tank<Enemy1>(1), Tank<Enemy2>(2), Tank<Enemy3>(3), Tank<Enemy4>(4) };
	}

	private static GameObject Tank<T>(int score) where T : Enemy, new()
	{
		GameObject tank = Prefab("Enemy" + score, "Enemy");
		tank.AddComponent<Rigidbody2D>();
		Box(tank, 0.46f, 0.46f);
		tank.AddComponent<Animator>();
		T enemy = tank.AddComponent<T>();
		enemy.EnemyName = tank.name;
		enemy.Score = score;
		Sensor(tank);
		return tank;
	}

	private static void BuildGame()
	{
		Make("Main Camera").AddComponent<Camera>();
		ManagerController manager = Make("ManagerController").AddComponent<ManagerController>();
		manager.GameMap = Make("GameMap").transform;
		manager.BlockPrefab = _block;
		manager.BulletPrefab = _bullet;
		manager.BuzzEffect = _buzz;
		manager.BuzzEffect2 = _buzz2;
		manager.ScorePrefab = _score;
		manager.InitTankPrefab = _initTank;
		manager.ImgsBlock = Enumerable.Repeat(Blank, 56).ToList();
		// Seven gift images, one for each Save kind.
		manager.ImgsGift = Enumerable.Repeat(Blank, 7).ToList();
		manager.RocksProtect = new List<Block>();
		manager.JoystickOn = manager.JoystickOff = manager.PauseImg = manager.PlayImg = manager.SoundOn = manager.SoundOff = Blank;
		manager.ButtonSwitch = Make("Switch");
		manager.ButtonSwitch.AddComponent<Image>();
		manager.ButtonSwitch.AddComponent<Button>();
		Make("Door1");
		Make("Door2");
		Make("StartText").AddComponent<Text>();
		manager.LifeView = Make("LifeView").AddComponent<Text>();
		manager.StateView = Make("StateView").AddComponent<Text>();
		manager.ButtonPause = Make("ButtonPause");
		manager.ButtonPause.AddComponent<Image>();
		manager.ButtonSound = Make("ButtonSound");
		manager.ButtonSound.AddComponent<Image>();
		manager.PauseText = Make("PauseText");
		manager.BoardPause = Make("BoardPause");
		manager.GameOverAni = Make("GameOverAni");
		manager.PauseText.SetActive(false);
		manager.BoardPause.SetActive(false);
		manager.GameOverAni.SetActive(false);
		manager.ImgJoystick = Make("ImgJoystick");
		manager.Joytick = Make("Joytick");
		manager.Joytick.AddComponent<ETCJoystick>();
		// The joystick starts hidden and the D-pad shown, so Program's "stick" command is refused
		// until something shows the joystick.
		manager.Joytick.SetActive(false);
		manager.DPad = Make("DPad");
		DPadControl pad = manager.DPad.AddComponent<DPadControl>();
		pad.Directs = new[] { "Up", "Down", "Left", "Right" }.Select(d => Make(d, parent: manager.DPad.transform)).ToList();
		pad.Current = pad.Directs[0];

		GameObject tank = Make("Player", "Player");
		tank.AddComponent<Rigidbody2D>();
		Box(tank, 0.46f, 0.46f);
		tank.AddComponent<AudioSource>();
		Make("Protect", parent: tank.transform).SetActive(false);
		Sensor(tank);
		manager.Player1 = tank.AddComponent<Player>();
		manager.Player1._ani = tank.AddComponent<Animator>();

		// The castle sits near the bottom border; the four borders are 1 wide and centred 3.62
		// from the middle, so their inner faces lie at ±3.12.
		GameObject castle = Make("Castle", "Castle", null, 0f, -2.88f);
		castle.AddComponent<SpriteRenderer>();
		Box(castle, 0.46f, 0.46f);
		castle.AddComponent<Castle>().ImgDie = new Sprite();
		Box(Make("Border", "Border", null, -3.62f), 1f, 8f);
		Box(Make("Border", "Border", null, 3.62f), 1f, 8f);
		Box(Make("Border", "Border", null, 0f, 3.62f), 8f, 1f);
		Box(Make("Border", "Border", null, 0f, -3.62f), 8f, 1f);

		// Unlike the kept prefabs, the gift template belongs to the scene and is rebuilt with it.
		manager.GiftPrefab = Make("Gift", "Gift");
		manager.GiftPrefab.AddComponent<SpriteRenderer>();
		Box(manager.GiftPrefab, 0.24f, 0.24f);
		manager.GiftPrefab.AddComponent<Gift>();
		manager.GiftPrefab.SetActive(false);

		Make("EnemyManager").AddComponent<EnemyManager>().Prefabs = _tanks;
		GameObject sound = Make("SoundController");
		// Twelve audio sources, so SoundController accepts indexes 0 to 11.
		sound.AddComponent<SoundController>().Sounds = Enumerable.Range(0, 12).Select(i => sound.AddComponent<AudioSource>()).ToList();
		manager.GameBoard = Make("GameBoard").AddComponent<GameBoard>();
		manager.GameBoard.Board = manager.GameBoard.gameObject.AddComponent<Text>();
		// Hidden until GameBoard.Show activates it; Program prints the board only while it is
		// active.
		manager.GameBoard.gameObject.SetActive(false);
	}
}
