/*
 * Handles a projectile's trigger hit. It skips scenery and its own side, damages what it struck,
 * shows Child and an impact effect, stops, and recycles itself about two frames later. OnEnable
 * resets this state so a recycled bullet can fire again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bullet : MonoBehaviour {
	
	public  GameObject Child;
	
	public Direct Direct;
	
	public  int BulletIndex;
	public  bool CanDestroyStone = false;
	private bool _isEffect=false;
	private bool _move = true;
	
	private List<Collider2D>_colliders = new List<Collider2D>();
	
	void Start()
	{
		this.transform.SetParent(ManagerController.Instance.GameMap);
	}
	
	public void SetTag(string t)
	{
		this.tag = t;
		Child.tag = t;
		
	}
	
	void OnEnable()
	{
		_isEffect = false;
		_move = true;
		this.GetComponent<BoxCollider2D>().enabled = true;
		this.Child.gameObject.SetActive(false);
	}
	
	IEnumerator  OnTriggerEnter2D(Collider2D collider)
	{
		// Hits on untagged, Water or Gift objects pass through with no effect.
		if(collider.tag!="Untagged" && collider.tag != "Water" && collider.tag != "Gift" )
		{
			if((this.tag == "PlayerBullet" && collider.tag != "Player" ) || (this.tag == "EnemyBullet" && collider.tag != "Enemy"))
			{
				if(this.tag == "PlayerBullet")
				{
					// Any qualifying hit by a player bullet calls DestroyBullet on Player1,
					// whatever was struck.
					ManagerController.Instance.Player1.DestroyBullet();
					if(collider.tag =="Enemy" )
					{
						collider.GetComponent<Enemy>().Kill();
					}
				}
				else if(this.tag == "EnemyBullet" )
				{
					if(collider.tag =="Player" )
					{
						ManagerController.Instance.BuzzEffect2.Spawn(collider.transform.position);
						StartCoroutine(ManagerController.Instance.Player1.KillPlayer());
					}
					else if(collider.tag == "PlayerBullet")
					{
						collider.gameObject.SetActive(false);
					}
				}
				this.Child.gameObject.SetActive(true);
				ManagerController.Instance.BuzzEffect.Spawn(this.transform.position);
				// The collider is switched off after the first hit so that further overlaps do not
				// repeat the damage.
				this.GetComponent<BoxCollider2D>().enabled = false;
				if(_move)
				{
					_move = false;
					// A stone-breaking bullet is pushed half a block further along its direction
					// before stopping; a BlockSize of 1 moves it 0.5 units.
					if(CanDestroyStone)
					{
						if(this.Direct == Direct.Left)
						{
							
							this.transform.position += new Vector3( -ManagerController.Instance.BlockSize / 2, 0);
						}
						else if(this.Direct == Direct.Right)
						{
							this.transform.position += new Vector3( ManagerController.Instance.BlockSize / 2, 0);
						}
						else if(this.Direct == Direct.Up)
						{
							this.transform.position += new Vector3(0, ManagerController.Instance.BlockSize / 2);
						}
						else if(this.Direct == Direct.Down)
						{
							this.transform.position += new Vector3(0,  -ManagerController.Instance.BlockSize / 2);
						}
					}
					this.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				}
				// Waits twice the current deltaTime so the hit visuals can show before the bullet
				// is recycled.
				yield return new WaitForSeconds(Time.deltaTime * 2);
				this.gameObject.Recycle();
			}
		}
		// This check sits outside the side filter, so a bullet of either tag touching a Castle
		// ends the game once the handling above has finished.
		if(collider.tag == "Castle")
		{
			SoundController.Intance.PlayerSoundEffect(2);
			collider.GetComponent<Castle>().Gameover();
		}
	}
}
