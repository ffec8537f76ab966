/*
 * Swaps to the ImgDie sprite and then calls the manager's GameOver.
 */
using UnityEngine;

public class Castle : MonoBehaviour {

	public  Sprite ImgDie;
	
	public  void Gameover()
	{
		this.GetComponent<SpriteRenderer>().sprite = ImgDie;
		ManagerController.Instance.GameOver();
	}
}
