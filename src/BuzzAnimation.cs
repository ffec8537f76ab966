/*
 * Calls Recycle on its own game object whenever End is invoked.
 */
using UnityEngine;

public class BuzzAnimation : MonoBehaviour {

	public  void End()
	{
		this.gameObject.Recycle();
	}
}
