// Stand-in for the object-pool script: Spawn hands out a recycled copy of the prefab, or a new one;
// Recycle hides a copy under a root that survives scene loads, for the next Spawn of its prefab.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolExtensions
{
	private static Dictionary<GameObject, GameObject> _prefabs = new Dictionary<GameObject, GameObject>();

	private static Dictionary<GameObject, Stack<GameObject>> _free = new Dictionary<GameObject, Stack<GameObject>>();

	private static Transform _root;

	public static GameObject Spawn(this GameObject prefab)
	{
		return prefab.Spawn(prefab.transform.position);
	}

	public static GameObject Spawn(this GameObject prefab, Vector3 position)
	{
		GameObject obj = _free.TryGetValue(prefab, out Stack<GameObject> free) && free.Count > 0 ? free.Pop() : Object.Instantiate(prefab);
		_prefabs[obj] = prefab;
		obj.transform.SetParent(null);
		obj.transform.position = position;
		obj.SetActive(true);
		return obj;
	}

	public static void Recycle(this GameObject obj)
	{
		if (_root == null)
		{
			_root = new GameObject("ObjectPool").transform;
			Object.DontDestroyOnLoad(_root.gameObject);
		}
		obj.SetActive(false);
		obj.transform.SetParent(_root);
		if (!_free.ContainsKey(_prefabs[obj]))
		{
			_free[_prefabs[obj]] = new Stack<GameObject>();
		}
		_free[_prefabs[obj]].Push(obj);
	}
}
