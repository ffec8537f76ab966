/*
 * Drives the game end to end through Host's frame loop. Each test loads a scene with Load or Play,
 * advances game time with Host.Step, gives input through Host.Press and Host.Release or by calling
 * game methods directly, and then checks the ManagerController, Player and EnemyManager
 * singletons. The helpers build on each other: Play calls Load, Fire calls Hold, and Catch uses
 * StepUntil. Manager, Tank and Enemies are read again on every access, so they follow the newest
 * scene load, and tests detect a scene change by comparing instances. The static constructor must
 * set Host.Loader before any scene loads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each part of the game, then the rules the parts rest on, all through the example's
/// scene loader and the engine stand-in's frame loop. They share the engine's static state, so they
/// stay in one class, which runs them one at a time, each from a fresh scene load and fresh
/// PlayerPrefs.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Read again on every access, so after a scene load it names the new scene's manager and not
	/// the one that was replaced.
	/// </summary>
	private static ManagerController Manager => ManagerController.Instance;

	private static Player Tank => Manager.Player1;

	private static EnemyManager Enemies => EnemyManager.Instance;

	/// <summary>
	/// Runs once before any test. Application.LoadLevel in Load goes through Host.Loader, so
	/// without this line no scene could be built.
	/// </summary>
	static GameTests()
	{
		Host.Loader = Scenes.Load;
	}

	/// <summary>
	/// Zeroes the four saved keys so a test never inherits stage, save, sound or control settings
	/// from an earlier test. It then steps 0.04 s so the new scene has run its first updates before
	/// any assert.
	/// </summary>
	private static void Load(string scene)
	{
		foreach (string key in new[] { "State", "Save", "OnSound", "IsJoytick" })
		{
			PlayerPrefs.SetInt(key, 0);
		}
		Application.LoadLevel(scene);
		Host.Step(0.04f);
	}

	/// <summary>
	/// Stage 1 with its doors open.
	/// </summary>
	private static void Play()
	{
		Load("GameScene");
		// Together with the 0.04 s from Load, this gets past the stage start: after 2.5 s the
		// enemy manager is enabled and the doors are open.
		Host.Step(2.6f);
	}

	/// <summary>
	/// Presses before stepping and releases after, so the key reads as held for every frame in the
	/// span. A 0.02 s hold is a single step.
	/// </summary>
	private static void Hold(KeyCode key, float seconds)
	{
		Host.Press(key);
		Host.Step(seconds);
		Host.Release(key);
	}

	private static void StepUntil(System.Func<bool> done, float seconds)
	{
		// Checks done before each 0.02 s step and stops at the first true, so a budget of 3 s
		// allows at most 150 steps. Running out of time does not fail here; the caller's asserts
		// catch that.
		for (int i = 0; i < seconds / 0.02f && !done(); i++)
		{
			Host.Step(0.02f);
		}
	}

	/// <summary>
	/// Waits for the next tank and puts it at (x, y) disabled, as it arrived: it never starts to roam
	/// or shoot. No more tanks come.
	/// </summary>
	private static Enemy Catch(float x, float y)
	{
		StepUntil(() => Enemies.Enemys.Count > 0, 3f);
		// Disabling the manager stops further spawns, and disabling the enemy stops its own
		// updates, so it stays where it is placed.
		Enemies.enabled = false;
		Enemy enemy = Enemies.Enemys[0];
		enemy.enabled = false;
		enemy.transform.position = new Vector2(x, y);
		return enemy;
	}

	/// <summary>
	/// Sets the gift's type and places it on the tank, so the pickup goes through the game's own
	/// contact handling during the step.
	/// </summary>
	private static void Gift(Save kind)
	{
		Manager.GiftPrefab.SetActive(true);
		Manager.GiftPrefab.GetComponent<Gift>().SetType((int)kind);
		Manager.GiftPrefab.transform.position = Tank.transform.position;
		Host.Step(0.04f);
	}

	private static void Fire(float seconds)
	{
		// A one-step tap of Space fires one shot, and the extra seconds let it fly and land.
		Hold(KeyCode.Space, 0.02f);
		Host.Step(seconds);
	}

	/// <summary>
	/// A block counts as broken once its object is inactive. The row and column index
	/// Manager.Blocks.
	/// </summary>
	private static bool Broken(int row, int coll)
	{
		return !Manager.Blocks[row, coll].gameObject.activeSelf;
	}

	[Fact]
	public void HomeLeadsThroughStateIntoTheStage()
	{
		Load("Home");
		Assert.Equal("YOUR_APPSFLYER_DEV_KEY_HERE", AppsFlyer.DevKey);
		GameObject.Find("HomeMenu").GetComponent<HomeMenu>().ButtonPlayClick();
		Host.Step(0.02f);
		Assert.Equal("State", Host.Scene);
		Host.Step(0.04f);
		Assert.Equal("GameScene", Host.Scene);
		Assert.Equal("1", Manager.StateView.text);
		Assert.NotNull(GameObject.Find("Pool"));
	}

	[Fact]
	public void StageStartBuildsTheMapThenOpensTheDoors()
	{
		Load("GameScene");
		Assert.Equal("STATE 1", GameObject.Find("StartText").GetComponent<Text>().text);
		// Cast flattens the 2D grid and null cells are skipped, so only the tags of real blocks
		// are compared.
		Assert.Equal(new[] { "Brick", "Stone", "Tree", "Water" }, Manager.Blocks.Cast<Block>().Where(b => b != null).Select(b => b.tag).Distinct().OrderBy(t => t));
		Assert.Equal(8, Manager.RocksProtect.Count(b => !b.gameObject.activeSelf));
		Assert.Equal(-0.72f, Tank.transform.position.x, 3);
		Assert.Equal(-2.88f, Tank.transform.position.y, 3);
		Assert.False(Enemies.enabled);
		Host.Step(2.5f);
		Assert.Equal(0, Manager.GameState);
		Assert.True(Enemies.enabled);
		Assert.Null(GameObject.Find("StartText"));
		Assert.Equal(-6f, GameObject.Find("Door1").transform.position.y, 3);
	}

	[Fact]
	public void KeysPadAndStickTurnThenStepAndWallsStop()
	{
		Load("GameScene");
		// The first press only turns the tank to face right, so x stays at -0.72.
		Hold(KeyCode.RightArrow, 0.5f);
		Assert.Equal(Direct.Right, Tank.Direct);
		Assert.Equal(-0.72f, Tank.transform.position.x, 3);
		Hold(KeyCode.LeftArrow, 0.02f);
		Assert.Equal(Direct.Left, Tank.Direct);
		Assert.Equal(-0.72f, Tank.transform.position.x, 3);
		// A second press in the direction already faced starts a step: 0.3 s later the tank has
		// moved one 0.24 cell, from -0.72 to -0.96.
		Hold(KeyCode.LeftArrow, 0.02f);
		Host.Step(0.3f);
		Assert.Equal(-0.96f, Tank.transform.position.x, 3);
		ETCJoystick stick = Manager.Joytick.GetComponent<ETCJoystick>();
		// A mostly upward stick, fed through Move for three frames, moves the tank one cell up,
		// from -2.88 to -2.64.
		stick.axisX.axisValue = 0.1f;
		stick.axisY.axisValue = 0.9f;
		for (int i = 0; i < 3; i++)
		{
			Tank.Move(stick);
			Host.Step(0.02f);
		}
		Host.Step(0.3f);
		Assert.Equal(-2.64f, Tank.transform.position.y, 3);
		// After the switch to the d-pad, DpadDown turns the tank down and steps it back to -2.88.
		Manager.ButtonJoytickClick(Manager.ButtonSwitch.GetComponent<Button>());
		Tank.DpadDown((int)Direct.Down);
		Host.Step(0.04f);
		Tank.DpadUp();
		Host.Step(0.3f);
		Assert.Equal(Direct.Down, Tank.Direct);
		Assert.Equal(-2.88f, Tank.transform.position.y, 3);
	}

	[Fact]
	public void ShotsBreakBricksOneAtATimeAndStoneOnlyAtLevel4()
	{
		Play();
		Hold(KeyCode.Space, 0.02f);
		// A second Fire while the first bullet is in flight leaves NumBullet at 0, so a level 1
		// tank has one bullet.
		Tank.Fire();
		Assert.Equal(0, Tank.NumBullet);
		Host.Step(0.4f);
		Assert.Equal(1, Tank.NumBullet);
		// A single shot breaks two side-by-side bricks in row 45 and leaves row 44 behind them
		// standing.
		Assert.True(Broken(45, 21) && Broken(45, 22));
		Assert.False(Broken(44, 21));
		Hold(KeyCode.Space, 2.1f);
		Host.Step(0.4f);
		Assert.True(Broken(43, 21) && Broken(43, 22) && !Broken(42, 21));
		Hold(KeyCode.DownArrow, 0.02f);
		Fire(0.3f);
		Assert.Equal(1, Tank.NumBullet);
		Hold(KeyCode.LeftArrow, 0.02f);
		Fire(0.6f);
		// The stone blocks at [50,12] and [52,12] survive shots until the Gun gift below, which
		// breaks both and gives two bullets.
		Assert.True(Manager.Blocks[50, 12].gameObject.activeSelf && Manager.Blocks[52, 12].gameObject.activeSelf);
		Gift(Save.Gun);
		Fire(0);
		Tank.Fire();
		Assert.Equal(0, Tank.NumBullet);
		Host.Step(0.6f);
		Assert.True(Broken(50, 12) && Broken(52, 12));
		Assert.Equal(2, Tank.NumBullet);
	}

	[Fact]
	public void EnemiesComeFromTheListLoseArmourAndDie()
	{
		Play();
		// Places the enemy straight above the tank at x -0.72, so an upward shot hits it.
		Enemy enemy = Catch(-0.72f, -2.16f);
		Assert.Equal("Enemy2", enemy.EnemyName);
		Assert.Equal(5, Enemies.Tanks.Count);
		Fire(0.3f);
		// The first hit lowers the enemy's armour and its animator state. The second hit kills it,
		// raises Scores[1] and shows a 200 score.
		Assert.Equal(1, enemy.Level);
		Assert.Equal("Enemy2-1", enemy.GetComponent<Animator>().state);
		int kills = Manager.Scores[1];
		Fire(0.3f);
		Assert.False(enemy.gameObject.activeSelf);
		Assert.Empty(Enemies.Enemys);
		Assert.Equal(kills + 1, Manager.Scores[1]);
		Assert.Equal("200", GameObject.Find("Score").GetComponent<TextMesh>().text);
		Assert.NotNull(GameObject.Find("Buzz2"));
		Assert.Equal(0, Manager.GameState);
		// With spawning back on, the next tank is left enabled and moves within 3 s.
		Enemies.enabled = true;
		StepUntil(() => Enemies.Enemys.Count > 0, 3f);
		Vector2 start = Enemies.Enemys[0].transform.position;
		Host.Step(3f);
		Assert.NotEqual(start, (Vector2)Enemies.Enemys[0].transform.position);
	}

	[Fact]
	public void GiftsDropExpireAndEachDoesItsPart()
	{
		Play();
		Enemy enemy = Catch(2.88f, 2.88f);
		enemy.Kill();
		Assert.True(Manager.GiftPrefab.activeSelf);
		// An unpicked gift disappears within about 20 s.
		Host.Step(20.1f);
		Assert.False(Manager.GiftPrefab.activeSelf);
		// Clears a brick by the base. After the Rock gift ends, this brick is back and the
		// protecting rocks are hidden again.
		Manager.Blocks[48, 24].gameObject.SetActive(false);
		Gift(Save.Rock);
		Assert.All(Manager.RocksProtect, b => Assert.True(b.gameObject.activeSelf));
		Gift(Save.Life);
		Assert.Equal("4", Manager.LifeView.text);
		Gift(Save.Level);
		Assert.Equal(2, Tank.Level);
		Gift(Save.Gun);
		Gift(Save.Level);
		Assert.Equal(4, Tank.Level);
		Assert.True(Tank.HasGun);
		Gift(Save.Clock);
		Gift(Save.Protect);
		Assert.True(Enemies.Look);
		// The Clock freeze ends by 12 s, while the Protect shield is still on at that point.
		Host.Step(12.1f);
		Assert.False(Enemies.Look);
		Assert.True(Tank.IsProtecting);
		Host.Step(14f);
		Assert.False(Broken(48, 24));
		Assert.All(Manager.RocksProtect, b => Assert.False(b.gameObject.activeSelf));
		Gift(Save.Fuck);
		Assert.Empty(Enemies.Enemys);
		Assert.False(enemy.gameObject.activeInHierarchy);
		Assert.Equal(0, Manager.GameState);
		// A second Rock gift taken 16.2 s after the first still has the rocks up 1 s later, so it
		// restarts their time.
		Gift(Save.Rock);
		Host.Step(16.2f);
		Gift(Save.Rock);
		Host.Step(1f);
		Assert.All(Manager.RocksProtect, b => Assert.True(b.gameObject.activeSelf));
	}

	[Fact]
	public void HitsCostShieldThenLifeThenGunThenTheGame()
	{
		Play();
		Enemy enemy = Catch(-1.44f, -2.88f);
		// The enemy sits one 0.72 gap to the left and faces right, so Attack hits the tank. The
		// first hit only takes the stage-start shield, and Life stays 3.
		enemy.Direct = Direct.Right;
		enemy.Attack();
		Host.Step(0.5f);
		Assert.Equal(3, Tank.Life);
		Host.Step(2f);
		enemy.Attack();
		Host.Step(0.5f);
		Assert.Equal(2, Tank.Life);
		Assert.False(Tank.gameObject.activeSelf);
		// After a lost life the tank is hidden for about 1 s and comes back shielded. The extra
		// 5.2 s lets that shield run out.
		Host.Step(1f);
		Assert.True(Tank.gameObject.activeSelf && Tank.IsProtecting);
		Host.Step(5.2f);
		Gift(Save.Gun);
		// A hit with the gun still costs a life, but it also takes the gun and one level, leaving
		// the tank at level 3 with one bullet.
		enemy.Attack();
		Host.Step(0.5f);
		Assert.Equal(1, Tank.Life);
		Assert.Equal(3, Tank.Level);
		Assert.False(Tank.HasGun);
		Assert.True(Tank.gameObject.activeSelf);
		Assert.Equal(1, Tank.MaxNumBullet);
		// A hit on the last life sets GameState to 2 and shows the game-over animation.
		enemy.Attack();
		Host.Step(0.5f);
		Assert.Equal(2, Manager.GameState);
		Assert.True(Manager.GameOverAni.activeSelf);
	}

	[Fact]
	public void AShotOnTheBaseEndsTheGame()
	{
		Play();
		Hold(KeyCode.RightArrow, 0.02f);
		// Stops firing as soon as GameState leaves 0, after at most five shots.
		for (int i = 0; i < 5 && Manager.GameState == 0; i++)
		{
			Fire(0.5f);
		}
		Castle castle = GameObject.Find("Castle").GetComponent<Castle>();
		Assert.Equal(2, Manager.GameState);
		Assert.Same(castle.ImgDie, castle.GetComponent<SpriteRenderer>().sprite);
		Assert.Contains("TOTAL", Manager.GameBoard.Board.text);
		StepUntil(() => Host.Scene != "GameScene", 4f);
		Assert.Equal("State", Host.Scene);
	}

	[Fact]
	public void ClearedStagesLeadOnWithSavedLivesAndLevelThenBackToStage1()
	{
		Play();
		// Set before clearing so the next stage can show that lives and level carry over.
		Tank.Life = 5;
		Tank.Level = 3;
		// Two passes: clearing stage 1 leads to stage 2, and clearing stage 2 shows 1 again.
		for (int stage = 2; stage >= 1; stage--)
		{
			ManagerController cleared = Manager;
			StepUntil(() =>
			{
				// Uses ToArray because Kill can remove enemies from Enemys, and repeats Kill
				// because an armoured tank takes more than one.
				foreach (Enemy enemy in Enemies.Enemys.ToArray())
				{
					while (enemy.gameObject.activeSelf)
					{
						enemy.Kill();
					}
				}
				return Manager.GameState == 1;
			}, 30f);
			Assert.Equal(1, PlayerPrefs.GetInt("Save"));
			Assert.Contains("TOTAL", Manager.GameBoard.Board.text);
			// The next stage is seen as a new manager instance. After it appears, 2.6 s gets past
			// its start.
			StepUntil(() => Manager != cleared, 4f);
			Host.Step(2.6f);
			Assert.Equal(stage.ToString(), Manager.StateView.text);
			Assert.Equal(5, Tank.Life);
			Assert.Equal(3, Tank.Level);
			Assert.Equal(2, Tank.MaxNumBullet);
			Assert.False(Tank.HasGun);
		}
	}

	[Fact]
	public void PauseSoundSwitchMenuEscapeRestartAndQuit()
	{
		Play();
		// With timeScale at 0, a held key leaves the tank where it was.
		Manager.ButtonPauseClick(null);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Manager.BoardPause.activeSelf);
		Hold(KeyCode.UpArrow, 0.5f);
		Assert.Equal(-2.88f, Tank.transform.position.y, 3);
		Manager.ButtonPauseClick(null);
		Assert.Equal(1f, Time.timeScale);
		// Host.Send calls OnApplicationPause directly, which shows PauseText. The next click
		// resumes play.
		Host.Send(Manager.gameObject, "OnApplicationPause", true);
		Assert.True(Manager.PauseText.activeSelf);
		Manager.ButtonPauseClick(null);
		Manager.ButtonSoundClick(null);
		Fire(0.5f);
		Assert.False(SoundController.Intance.Sounds[0].isPlaying);
		Manager.ButtonSoundClick(null);
		Fire(0.5f);
		Assert.True(SoundController.Intance.Sounds[0].isPlaying);
		Manager.ButtonJoytickClick(Manager.ButtonSwitch.GetComponent<Button>());
		Assert.True(Manager.DPad.activeSelf && !Manager.Joytick.activeSelf);
		ManagerController old = Manager;
		// Menu, Escape and Reset each load a fresh scene, seen as a new manager instance. The
		// d-pad choice carries over.
		Manager.ButtonMenuClick(null);
		Host.Step(0.06f);
		Assert.NotSame(old, Manager);
		Assert.True(Manager.DPad.activeSelf);
		old = Manager;
		Hold(KeyCode.Escape, 0.02f);
		Host.Step(0.04f);
		Assert.NotSame(old, Manager);
		old = Manager;
		Manager.Reset();
		Host.Step(0.02f);
		Assert.NotSame(old, Manager);
		Manager.Quit();
		Assert.True(Host.Quit);
	}

	[Fact]
	public void TanksInFrontBlockUntilTheyDieAndNewTanksIgnoreTanksAtFirst()
	{
		Play();
		Enemy enemy = Catch(-0.72f, -2.4f);
		// Turns the captured tank to face down onto the player. Its empty _colliders shows that a
		// new tank does not yet count the player, even though the player is blocked by it.
		enemy.transform.eulerAngles = new Vector3(0, 0, 180);
		Host.Step(0.04f);
		Assert.Empty(enemy._colliders);
		Hold(KeyCode.UpArrow, 0.5f);
		Assert.Equal(-2.88f, Tank.transform.position.y, 3);
		enemy.transform.position = new Vector2(1.44f, 0f);
		Host.Step(0.3f);
		// After moving away and back, the enemy now lists the tank's collider. Two Kill calls
		// remove it, and the tank can then step up to -2.64.
		enemy.transform.position = new Vector2(-0.72f, -2.4f);
		Host.Step(0.04f);
		Assert.Contains(Tank.GetComponent<Collider2D>(), enemy._colliders);
		enemy.Kill();
		enemy.Kill();
		Hold(KeyCode.UpArrow, 0.04f);
		Host.Step(0.3f);
		Assert.Equal(-2.64f, Tank.transform.position.y, 3);
	}
}
