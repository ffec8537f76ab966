/*
 * Keeps one object from Directs visible at a time through a static Instance set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class DPadControl : MonoBehaviour {

	public static DPadControl Instance;
	public  List<GameObject> Directs;
	public  GameObject Current;
	
	void Awake()
	{
		Instance = this;
	}
	
	public void Set(int index)
	{
		// Current must already reference an object before the first Set or Reset.
		Current.SetActive(false);
		Current = Directs[index];
		Current.gameObject.SetActive(true);
	}
	
	public void Reset()
	{
		Current.SetActive(false);
	}
}
