/*
 * Reacts to what this trigger touches. Bricks are switched off and dropped from Player1's
 * _collitions list, and stones are switched off only by a PlayerBullet whose Bullet has
 * CanDestroyStone set.
 */
using UnityEngine;

public class BulletCollider : MonoBehaviour {

	public  Bullet Bullet;
	
	void OnTriggerEnter2D(Collider2D collider)
	{
		
		if(collider.tag == "Brick" || collider.tag =="Border" || collider.tag == "Stone" || collider.tag =="EnemyBullet" || collider.tag == "Enemy" || collider.tag == "Player")
		{
			if(collider.tag == "Brick")
			{
				collider.gameObject.SetActive(false);
				
				if(ManagerController.Instance.Player1._collitions.Contains(collider))
				{
					ManagerController.Instance.Player1._collitions.Remove(collider);
				}
			}
			
			if(this.tag == "PlayerBullet" && collider.tag == "Stone" && Bullet.CanDestroyStone)
			{
				collider.gameObject.SetActive(false);
			}
		}
	}
}
