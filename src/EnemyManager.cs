using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brings in the stage's tanks one by one at the three spawn points at the top, at most four alive at
/// once. Disabled by ManagerController until the doors open.
/// </summary>
public class EnemyManager : MonoBehaviour
{
	public static EnemyManager Instance;

	public List<Enemy> Enemys = new List<Enemy>();

	public List<GameObject> Prefabs;

	public List<TankInfor> Tanks = new List<TankInfor>();

	public bool Look;

	private int _coming;

	private int _point;

	private float _time;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		int state = System.Math.Max(PlayerPrefs.GetInt("State"), 1);
		foreach (JSONNode item in JSON.Parse(Resources.Load<TextAsset>("Maps/Map" + state).text)["tanks"].AsArray)
		{
			Tanks.Add(new TankInfor { Tank = item["Tank"].Value, Level = item["Level"].Value, IsSpecial = item["IsSpecial"].AsBool });
		}
	}

	private void Update()
	{
		_time -= Time.deltaTime;
		if (_time <= 0f && Tanks.Count > 0 && Enemys.Count + _coming < 4)
		{
			_time = 2f;
			StartCoroutine(CreateTank(Tanks[0], _point));
			Tanks.RemoveAt(0);
			_point = (_point + 1) % 3;
		}
	}

	/// <summary>
	/// Point 0, 1 or 2 is the spawn point over rows 2 to 5 at columns 2, 26 or 50; the spawn effect
	/// announces the tank there for a second.
	/// </summary>
	private IEnumerator CreateTank(TankInfor infor, int point)
	{
		ManagerController manager = ManagerController.Instance;
		Vector2 pos = new Vector2((3 + point * 24) * manager.BlockSize, -3f * manager.BlockSize) - manager.Margin + new Vector2(manager.BlockSize / 2f, -manager.BlockSize / 2f);
		_coming++;
		manager.InitTankPrefab.Spawn(pos);
		yield return new WaitForSeconds(1f);
		_coming--;
		Enemy enemy = Prefabs.Find(p => p.name == infor.Tank).Spawn(pos).GetComponent<Enemy>();
		enemy.InitEnemy(int.Parse(infor.Level), infor.IsSpecial);
		Enemys.Add(enemy);
	}

	public void CheckLevelComplete()
	{
		if (Tanks.Count == 0 && _coming == 0 && Enemys.Count == 0)
		{
			ManagerController.Instance.LevelComplete();
		}
	}
}
