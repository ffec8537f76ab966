/*
 * Drives the player tank. Keyboard, d-pad and joystick input all go through Move: a press in a new
 * direction only turns the tank, and a press in the direction it already faces tweens it two block
 * sizes, with _canMove false until MoveComplete runs. Space requests shots through _attack and
 * spends NumBullet, which DestroyBullet refills up to MaxNumBullet. Gift pickups change Life,
 * Level, the shield, the protective rocks or the enemies. KillPlayer spends a life, lowers power
 * and may hide the tank until RevivalPlayer. Timers use Invoke by method name, so each
 * CancelInvoke before a re-invoke restarts that timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Cleared while the tank is hidden between KillPlayer and RevivalPlayer, and Fire returns
	/// early while it is false.
	/// </summary>
	public bool CanAttack = true;
    /// <summary>
    /// While true, KillPlayer costs nothing. EnableProtect sets it and DisableProtect clears it
    /// when the timer ends.
    /// </summary>
    public bool IsProtecting = true;
	/// <summary>
	/// Set by the gun gift. While it is set, a death removes the gun and one level instead of
	/// resetting to Level 1 and respawning.
	/// </summary>
	public bool HasGun;
	public int Life = 3;
    /// <summary>
    /// Ranges from 1 to 4. It picks bullet speed and stone breaking in Attack, and the "Tank1-" +
    /// Level animation state.
    /// </summary>
    public int Level = 1;
	public Animator _ani;

	private Rigidbody2D _rigid;
	private Vector2 _velocity = new Vector2 (0, 0);
	private float _speed = 0.1f;
	private bool _canMove = true;
	/// <summary>
	/// Each collider appears once, because TriggerEnter skips duplicates. Each movement coroutine
	/// passes it to ExtentionClass.CheckCount before a step, and KillPlayer walks it to detach
	/// enemies.
	/// </summary>
	public List<Collider2D> _collitions = new List<Collider2D> ();
	public Direct Direct;
	/// <summary>
	/// Indexed 0 Up, 1 Down, 2 Right (-90) and 3 Left (+90) by the movement coroutines, which is
	/// not the order of the Direct cases.
	/// </summary>
	private List<Vector3> _directRotations= new List<Vector3>{new Vector3(0,0,0), new Vector3(0,0,180),new Vector3(0,0,-90),new Vector3(0,0,90)};
	public int _numGiftCollect= 0;
	/// <summary>
	/// Seconds Space has been held since the last Fire or auto-shot. Hold fires once it reaches 2.
	/// </summary>
	private float holdTime;
	/// <summary>
	/// A pending shot request. Attack consumes it at once, or MoveComplete consumes it after the
	/// current step.
	/// </summary>
	private bool _attack;
    public int NumBullet = 1;
	public int MaxNumBullet = 1;
	/// <summary>
	/// DpadDown sets it and DpadUp clears it. While it is set, FixedUpdate repeats Move(_padDirect)
	/// on every physics step.
	/// </summary>
	private bool _isDown;
	private Direct _padDirect;
	/// <summary>
	/// Becomes true once no arrow key is held. MoveComplete stops the engine sound only then, so
	/// continuous movement keeps the sound playing.
	/// </summary>
	private bool _isMoveEnd;
    private Color color = Color.white;
    /// <summary>
    /// BlinkRock state: the flag alternates show and hide, and _count counts the hide steps.
    /// </summary>
    private bool isHideRock=false;
    private int _count;
	void Start () 
	{
		_rigid = GetComponent<Rigidbody2D> ();
        // Every spawn starts with 5 seconds of shield.
        EnableProtect(5);
	}

    private void EnableProtect (int time)
    {
        IsProtecting = true;
        // Cancelling first lets a new shield restart the timer instead of an earlier timer ending
        // it early. For example, a 15 s shield picked up 3 s after spawn lasts the full 15 s.
        CancelInvoke("DisableProtect");
        Invoke("DisableProtect", time);
        transform.FindChild("Protect").gameObject.SetActive(true);
    }
    private void DisableProtect()
    {
        transform.FindChild("Protect").gameObject.SetActive(false);
        IsProtecting = false;
    }
	void FixedUpdate () 
	{
		
		// Arrow keys are checked in the order Up, Down, Left, Right, so only one direction acts
		// per step. With no key held, EndMove pauses the animation.
		if (Input.GetKey (KeyCode.UpArrow)) 
		{
			Move (Direct.Up);
		}
		else if (Input.GetKey (KeyCode.DownArrow)) 
		{
			Move (Direct.Down);
		} 
		else if (Input.GetKey (KeyCode.LeftArrow)) 
		{
			Move (Direct.Left);
		}
		else if (Input.GetKey (KeyCode.RightArrow)) 
		{
			Move (Direct.Right);
		}
		else{
			EndMove ();
		}

		// On the press frame both Fire and Hold run. Fire resets holdTime, so the 2 s auto-repeat
		// counts from the press.
		if (Input.GetKeyDown (KeyCode.Space)) 
		{
			Fire ();
		}
		if (Input.GetKey (KeyCode.Space)) 
		{
			Hold ();
		}
		// This runs after the keyboard branch, so a held d-pad still moves the tank right after
		// EndMove was called for no keys.
		if (_isDown) 
		{
			Move (_padDirect);
		}
	}

	/// <summary>
	/// The front sensor child's EnemyCollition sends these upwards; Move steps only while the list
	/// holds nothing active.
	/// </summary>
	private void TriggerEnter(Collider2D collider)
	{
		// Keeping one entry per collider lets a single TriggerExit remove it completely.
		if (!_collitions.Contains(collider))
		{
			_collitions.Add(collider);
		}
	}
	private void TriggerExit(Collider2D collider)
	{
		_collitions.Remove(collider);
	}

	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.tag == "Gift") 
		{
            // Every gift, whatever its type, shows a 500 score popup at the tank's position.
            ObjectPoolExtensions.Spawn(ManagerController.Instance.ScorePrefab).GetComponent<ScoreView>().SetInfor(transform.position, 500);
			_numGiftCollect++;
			int itype = collider.GetComponent<Gift> ().IdGift;

			switch (itype) 
			{
			case (int)Save.Life:
				Life++;
				ManagerController.Instance.LifeView.text = Life.ToString ();
                SoundController.Intance.PlayerSoundEffect(4);
				break;
			case (int)Save.Level:
                SoundController.Intance.PlayerSoundEffect(7);
				// Level stops at 4. Reaching 4 also raises both bullet counts to 2, so going from
				// 3 to 4 allows two shots at once.
				if (Level < 4) {
					Level++;
					if (Level == 4) {
						MaxNumBullet = 2;
						NumBullet = 2;
					}
					ChangeAnimation ();
				}
				break;
			case (int)Save.Rock:
                SoundController.Intance.PlayerSoundEffect(7);
                EnableRock();
				break;
			case (int)Save.Gun:
                SoundController.Intance.PlayerSoundEffect(7);
				// Jumps straight to Level 4 with two shots, and sets HasGun so the next death
				// costs one level instead of everything.
				Level = 4;
				MaxNumBullet = 2;
				NumBullet = 2;
				ChangeAnimation ();
				HasGun = true;
				break;
            case (int)Save.Protect:
                SoundController.Intance.PlayerSoundEffect(7);
                EnableProtect(15);
                break;
            case (int)Save.Clock:
                SoundController.Intance.PlayerSoundEffect(4);
                // Cancelling the pending resume makes a second clock gift restart the 12 s freeze.
                CancelInvoke("ReActiveEnemy");
                foreach (Enemy em in EnemyManager.Instance.Enemys)
                {
                    // DOPause halts each enemy's DOTween movement, and ReActiveEnemy resumes it
                    // with DOPlay.
                    em.transform.DOPause();
                }
                EnemyManager.Instance.Look = true;
                Invoke("ReActiveEnemy", 12);
                // enemy stop
                break;
            case (int)Save.Fuck:
                // Destroys each enemy with an effect, then empties the list before the level
                // completion check so no destroyed enemy is counted.
                foreach (Enemy em in EnemyManager.Instance.Enemys)
                {

                    SoundController.Intance.PlayerSoundEffect(1);
                    ObjectPoolExtensions.Spawn(ManagerController.Instance.BuzzEffect, em.transform.position);
                    Destroy(em.gameObject);
                }
                EnemyManager.Instance.Enemys.Clear();
                EnemyManager.Instance.CheckLevelComplete();
                break;
				
			}
			// Deactivated after its effect, so it raises no further triggers.
			collider.gameObject.SetActive (false);
		}
	}
    /// <summary>
    /// Ends the clock freeze: resumes the tweens paused by the clock gift and clears Look.
    /// </summary>
    private void ReActiveEnemy()
    {
        foreach (Enemy em in EnemyManager.Instance.Enemys)
        {
            em.transform.DOPlay();
        }
        EnemyManager.Instance.Look = false;
    }

	/// <summary>
	/// Called on every frame Space is down. After 2 accumulated seconds it fires at once if no step
	/// is running, or leaves _attack set for MoveComplete. An immediate shot here does not check or
	/// spend NumBullet.
	/// </summary>
	public void Hold()
	{
		holdTime += Time.deltaTime;
		if (holdTime >= 2) {
			holdTime = 0;
			if (_canMove) 
			{
				_attack = true;
				Attack ();
			}
			else
			{
				_attack = true;
				
			}
		}
	}

	/// <summary>
	/// Ignored while CanAttack is false or GameState is negative. With a bullet left it sets
	/// _attack. During a step the shot waits for MoveComplete, which spends the bullet then, so a
	/// press mid-move is not lost.
	/// </summary>
	public void Fire()
	{
        if (!CanAttack||ManagerController.Instance.GameState<0)
        {
            return;
        }
        holdTime = 0;
		if (NumBullet>0) 
		{
			_attack = true;
			if (_canMove) 
			{
				NumBullet--;
				Attack ();
			}
		}
	}

	/// <summary>
	/// Returns a shot when a bullet ends, capped at MaxNumBullet. For example, 1 of 2 becomes 2,
	/// and 2 of 2 stays 2.
	/// </summary>
	public void DestroyBullet()
	{
		if (NumBullet < MaxNumBullet)
			NumBullet++;
        
	}

	public void DpadUp()
	{
        DPadControl.Instance.Reset();
		_isDown = false;
	}


	/// <summary>
	/// d is cast directly to Direct, so the caller's numbers must match the enum values.
	/// </summary>
	public void DpadDown(int d)
	{
        DPadControl.Instance.Set(d);
		_padDirect =(Direct) d;
		_isDown = true;
	}

	/// <summary>
	/// Starts the engine sound only if it is not playing and OnSound is 0, and resumes the
	/// animation. A coroutine starts only while _canMove, so a call during a tween only affects
	/// sound and animation.
	/// </summary>
	public void Move(Direct direct)
	{
		_isMoveEnd = false;
		if (!GetComponent<AudioSource> ().isPlaying) {
            if (PlayerPrefs.GetInt("OnSound")==0)
			    GetComponent<AudioSource> ().Play ();
		}
		_ani.speed = 1;
        if (_canMove)
        {
            switch (direct)
            {
                case Direct.Up:
                    StartCoroutine(MoveUp());
                    break;
                case Direct.Down:
                    StartCoroutine(MoveDown());
                    break;
                case Direct.Left:
                    StartCoroutine(MoveLeft());
                    break;
                case Direct.Right:
                    StartCoroutine(MoveRight());
                    break;
            }
        }
       
	}

	/// <summary>
	/// Freezes the animation. The sound stops here only when CheckCount returns false; otherwise
	/// MoveComplete stops it, since _isMoveEnd is now true.
	/// </summary>
	private void EndMove()
	{
		
		_isMoveEnd = true;
		_ani.speed = 0;
		if (!ExtentionClass.CheckCount (_collitions)) 
		{
			GetComponent<AudioSource> ().Stop ();
		}
	}

	public void Move(ETCJoystick move)
	{
		StartCoroutine (JoytickMove (move));
	}

	IEnumerator JoytickMove(ETCJoystick move)
	{
		yield return new WaitForFixedUpdate ();
		// The dominant axis wins, and ties go to the vertical axis. Zero counts as Left or Down,
		// so x=0.3, y=-0.3 moves Down.
		if (Mathf.Abs (move.axisX.axisValue) > Mathf.Abs (move.axisY.axisValue)) 
		{
			if (move.axisX.axisValue > 0) 
			{
				Move (Direct.Right);
			} 
			else 
			{
				Move (Direct.Left);
			}
		} 
		else 
		{
			if (move.axisY.axisValue > 0) 
			{
				Move (Direct.Up);
			} 
			else 
			{
				Move (Direct.Down);
			}
		}
	}
	/// <summary>
	/// When the tank already faces Up, it waits a fixed step and, if CheckCount allows, tweens 2 *
	/// BlockSize upward over 0.18 s. When it faces elsewhere, it only turns. MoveDown, MoveLeft and
	/// MoveRight follow the same pattern.
	/// </summary>
	IEnumerator MoveUp()
	{
		if (Direct == Direct.Up) 
		{
			yield return new WaitForFixedUpdate ();
			if (ExtentionClass.CheckCount (_collitions)) 
			{
				_canMove = false;
				transform.DOMoveY (transform.position.y + ManagerController.Instance.BlockSize * 2, 0.18f, false).SetEase (Ease.Linear).OnComplete(MoveComplete);
			} 
			else 
			{
				_canMove = true;
			}
		} 
		else 
		{
			Direct = Direct.Up;
			_velocity.x = 0;
			_velocity.y = 1;
			transform.eulerAngles = _directRotations [0];
		}
	}
	IEnumerator MoveDown()
	{
		if (Direct == Direct.Down) 
		{
			yield return new WaitForFixedUpdate ();
			if (ExtentionClass.CheckCount (_collitions)) 
			{
				_canMove = false;
				transform.DOMoveY (transform.position.y -ManagerController.Instance.BlockSize * 2, 0.18f, false).SetEase (Ease.Linear).OnComplete(MoveComplete);
			} 
			else 
			{
				_canMove = true;
			}
		} 
		else 
		{
			Direct = Direct.Down;
			_velocity.x =0;
			_velocity.y = -1;
			transform.eulerAngles = _directRotations [1];
		}
	}
	IEnumerator MoveLeft()
	{
		if (Direct == Direct.Left) 
		{
			yield return new WaitForFixedUpdate ();
			if (ExtentionClass.CheckCount (_collitions)) 
			{
				_canMove = false;
				transform.DOMoveX (transform.position.x -ManagerController.Instance.BlockSize * 2, 0.18f, false).SetEase (Ease.Linear).OnComplete(MoveComplete);
			} 
			else 
			{
				_canMove = true;
			}
		} 
		else 
		{
			Direct = Direct.Left;
			_velocity.x = -1;
			_velocity.y = 0;
			// Left uses index 3 (+90), because index 2 belongs to Right.
			transform.eulerAngles = _directRotations [3];
		}
	}
	IEnumerator MoveRight()
	{
		if (Direct == Direct.Right) 
		{
			yield return new WaitForFixedUpdate ();
			if (ExtentionClass.CheckCount (_collitions)) 
			{
				_canMove = false;
				transform.DOMoveX (transform.position.x + ManagerController.Instance.BlockSize * 2, 0.18f, false).SetEase (Ease.Linear).OnComplete(MoveComplete);
			} 
			else 
			{
				_canMove = true;
			}
		} 
		else 
		{
			Direct = Direct.Right;
			_velocity.x = 1;
			_velocity.y = 0;
			transform.eulerAngles = _directRotations [2];
		}
	}

	/// <summary>
	/// Runs at the end of each step tween. It unlocks movement and fires a pending _attack if a
	/// bullet is left.
	/// </summary>
	void MoveComplete()
	{
		if (_isMoveEnd) 
		{
			GetComponent<AudioSource> ().Stop ();
		}
		_canMove = true;
		if (NumBullet>0 &&  _attack) 
		{
			NumBullet--;
			Attack ();
		}
	}

	public void ChangeAnimation()
	{
		// Level 3, for example, plays "Tank1-3".
		_ani.Play ("Tank1-"+Level);
	}
	public void Attack()
	{
		_attack = false;
		SoundController.Intance.PlayerSoundEffect(0);
		// Speed by Level: 1 gives 4, 2 and 3 give 8, and 4 gives 8 with stone breaking. Any other
		// Level keeps 1.5.
		float bulletSpeed = 1.5f;
		Bullet bullet = ObjectPoolExtensions.Spawn(ManagerController.Instance.BulletPrefab).GetComponent<Bullet>();
		if (Level==1) 
		{ 
			bulletSpeed = 4;
			bullet.CanDestroyStone = false;
		}
		else if(Level ==2)
		{
			bulletSpeed = 8;
			bullet.CanDestroyStone = false;
		}
		else if(Level ==3)
		{
			bulletSpeed = 8;
			bullet.CanDestroyStone = false;
		}
		else if(Level ==4)
		{
			bulletSpeed = 8;
			bullet.CanDestroyStone = true;
		}
		bullet.transform.position = transform.position;
		if (Direct == Direct.Up) {
			bullet.GetComponent<Rigidbody2D> ().velocity = Vector2.up * bulletSpeed;

		} else if (Direct == Direct.Down) {
			bullet.GetComponent<Rigidbody2D> ().velocity = Vector2.down * bulletSpeed;
		} else if (Direct == Direct.Left) {
			bullet.GetComponent<Rigidbody2D> ().velocity = Vector2.left * bulletSpeed;
		} else if (Direct == Direct.Right) {
			bullet.GetComponent<Rigidbody2D> ().velocity = Vector2.right * bulletSpeed;
		}
		bullet.Direct = Direct;
		bullet.transform.eulerAngles = transform.eulerAngles;
		bullet.SetTag ("PlayerBullet");
		
	}

	/// <summary>
	/// Waits a fixed step, then does nothing while shielded. Otherwise a life is lost, and zero
	/// lives ends the game. With the gun the tank keeps its place and loses the gun and one level.
	/// Without it the tank resets to Level 1, is hidden, and RevivalPlayer brings it back after 1
	/// second.
	/// </summary>
	public IEnumerator KillPlayer()
	{
		yield return new WaitForFixedUpdate ();
        if (!IsProtecting)
        {
            Life--;
            // A Level 4 gun tank going from 3 to 2 lives becomes Level 3 with one shot.
            if (Life < 3)
            {
                MaxNumBullet = 1;
                NumBullet = 1;
            }
            ManagerController.Instance.LifeView.text = Life.ToString();
            if (Life <= 0)
            {
                gameObject.SetActive(false);
                SoundController.Intance.PlayerSoundEffect(2);
                ManagerController.Instance.GameOver();
            }
            else
            {
                if (HasGun)
                {
                    HasGun = false;
                    if (Level > 1)
                        Level--;
                }
                else
                {
                    Level = 1;
                    foreach (Collider2D collider in _collitions)
                    {
                        if (collider.tag == "Enemy")
                        {
                            // Each touching enemy drops this tank's collider from its _colliders,
                            // and _collitions is then cleared, so neither side keeps the other
                            // listed.
                            collider.GetComponent<Enemy>()._colliders.Remove(GetComponent<Collider2D>());
                        }
                    }
                    CanAttack = false;
                    ObjectPoolExtensions.Spawn(ManagerController.Instance.BuzzEffect2, transform.position);
                    SoundController.Intance.PlayerSoundEffect(2);
                    // destroy play
                    gameObject.SetActive(false);
                    _collitions.Clear();
                    
                    ObjectPoolExtensions.Spawn(ManagerController.Instance.InitTankPrefab, ManagerController.Instance.PlayerPos);
                    transform.eulerAngles = _directRotations[0];
                    Invoke("RevivalPlayer", 1);
                }
                ChangeAnimation();
            }
        }
        
        
	}
	/// <summary>
	/// Puts the tank back at PlayerPos, re-enables firing, and gives it a 5 s shield.
	/// </summary>
	public void RevivalPlayer()
	{
        CanAttack = true;
        transform.position = ManagerController.Instance.PlayerPos;
	    gameObject.SetActive(true);
        EnableProtect(5);
	}

    /// <summary>
    /// Repairs stones and shows the protective rocks for 15 s. Cancelling both timers and resetting
    /// the blink state lets a new pickup restart a running cycle from the shown state.
    /// </summary>
    public void EnableRock()
    {
        ManagerController.Instance.RepairStone();
        isHideRock = false;
        _count = 0;
        CancelInvoke("UnableRock");
        CancelInvoke("BlinkRock");
        foreach (Block bl in ManagerController.Instance.RocksProtect)
        {
            bl.gameObject.SetActive(true);
        }
        Invoke("UnableRock",15);
    }
    public void UnableRock()
    {
        color.a = 0;
        InvokeRepeating("BlinkRock", 0.5f, 0.5f);
    }
    /// <summary>
    /// Alternates between showing (repair plus Block.Reset) and hiding every 0.5 s. The 20th call
    /// is the 10th hide, so it stops after about 10 s with the rocks hidden.
    /// </summary>
    public void BlinkRock()
    {
        if (isHideRock)
        {
            foreach (Block bl in ManagerController.Instance.RocksProtect)
            {
                bl.gameObject.SetActive(false);
            }
            _count++;
        }
        else
        {
            ManagerController.Instance.RepairStone();
            foreach (Block bl in ManagerController.Instance.RocksProtect)
            {
                bl.gameObject.SetActive(true);
                bl.Reset();
            }
        }
        if (_count >= 10)
        {
            CancelInvoke("BlinkRock");
        }
        isHideRock = !isHideRock;
    }

}
