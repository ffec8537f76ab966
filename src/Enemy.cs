/*
 * Drives one grid-walking enemy as a loop of tweens and callbacks. Start chooses a first direction
 * through ChangeDirect and schedules SetAttack, which only raises the _attack flag; the shot is
 * fired at the next direction change or finished step. Each Move starts a coroutine that sets the
 * facing, waits one physics step, and then either tweens two BlockSize units or asks for a new
 * direction. MoveComplete chains the next step. InitEnemy sets the level and animation, and Kill
 * lowers the level, deactivating the enemy and notifying the managers at zero.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Score is both the point multiplier, shown as Score × 100 on death, and a one-based index
    /// into ManagerController.Instance.Scores, so it must be at least 1.
    /// </summary>
    [SerializeField]
    public int Score;
    public float MoveSpeed = 0.21f;
    /// <summary>
    /// The Percent fields are cumulative thresholds read by the Enemy2–Enemy4 overrides of
    /// ChangeDirect; this class never reads them.
    /// </summary>
    public int PercentUp = 10;
    public int PercentRight = 35;
    public int PercentLeft = 60;
    public int PercentDown = 100;
    private bool _isSpecial;
    public string EnemyName;
    public float AttackSpeed = 2;
    public int Level = 1;
    public float BulletSpeed = 1.5f;
    public Direct Direct;
    /// <summary>
    /// Blocking contacts are reported by TriggerEnter and TriggerExit; TriggerEnter keeps
    /// duplicates out, so one Remove clears a contact.
    /// </summary>
    public List<Collider2D> _colliders = new List<Collider2D>();
    /// <summary>
    /// Facing rotations: index 0 up, 1 down, 2 right (-90°), 3 left (90°).
    /// </summary>
    private List<Vector3> _directRotations = new List<Vector3>()
    {new Vector3(0,0,0),new Vector3(0,0,180),new Vector3(0,0,-90),new Vector3(0,0,90)};
    /// <summary>
    /// SetAttack sets this flag and a direction change or finished step clears it, so however many
    /// intervals pass in between, only one shot follows.
    /// </summary>
    private bool _attack;
    private void Start()
    {
        ChangeDirect();
        // With AttackSpeed 2 the flag first rises at 2 s, then at 4 s, 6 s and so on.
        InvokeRepeating("SetAttack", AttackSpeed,
            AttackSpeed);
    }
    private void TriggerEnter(Collider2D collider)
    {
        if (!_colliders.Contains(collider))
        {
            _colliders.Add(collider);
        }
    }
    private void TriggerExit(Collider2D collider)
    {
        _colliders.Remove(collider);
    }
    /// <summary>
    /// Reparents under the game map and plays the state EnemyName-level; for example, Enemy2 at
    /// level 3 plays Enemy2-3, while special enemies always play the -5 state.
    /// </summary>
    public void InitEnemy(int level, bool special)
    {
        transform.SetParent(ManagerController.Instance.GameMap);
        Level = level;
        _isSpecial = special;
        if (_isSpecial)
        {
            if (EnemyName == "Enemy4")
            {
                // A special Enemy4 is forced to Level 4, so it takes four Kill calls to die.
                Level = 4;
            }
            GetComponent<Animator>().Play(EnemyName + "-" + 5);
        }
        else
        {
            GetComponent<Animator>().Play(EnemyName + "-" + level);
        }
    }
    public void Kill()
    {
        // Each hit lowers Level by one; the first hit on a special enemy clears the flag, so only
        // one gift is created.
        Level--;
        if (_isSpecial)
        {
            _isSpecial = false;
            ManagerController.Instance.CreateGift();
        }
        if (Level <= 0)
        {
            ManagerController.Instance.BuzzEffect2.Spawn(transform.position);
            SoundController.Intance.PlayerSoundEffect(2);
            gameObject.SetActive(false);
            // Kills tweens without completing them, so MoveComplete cannot restart movement on the
            // disabled object.
            transform.DOKill(false);
            EnemyManager.Instance.Enemys.Remove(this);
            EnemyManager.Instance.CheckLevelComplete();
            ManagerController.Instance.ScorePrefab.Spawn().GetComponent<ScoreView>().SetInfor(transform.position, Score * 100);
            // Score 2, for example, adds to Scores[1] and shows 200 points.
            ManagerController.Instance.Scores[Score - 1]++;
        }
        else
        {
            // Survived: Level 3 drops to 2 and plays EnemyName-2.
            GetComponent<Animator>().Play(EnemyName + "-" + Level);
            SoundController.Intance.PlayerSoundEffect(3);
        }
    }
    private void Move(Direct direct)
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
    private IEnumerator MoveUp()
    {
        Direct = Direct.Up;
        transform.eulerAngles = _directRotations[0];
        // Waiting a physics step after rotating lets trigger callbacks for the new facing update
        // _colliders before CheckCount runs.
        yield return new WaitForFixedUpdate();
        if (_colliders.CheckCount())
        {
            // One step covers two BlockSize units in MoveSpeed seconds at constant speed, and
            // MoveComplete then chains the next step.
            transform.DOMoveY(transform.position.y + ManagerController.Instance.BlockSize * 2, MoveSpeed).SetEase(Ease.Linear).OnComplete(MoveComplete);
            // While Look is set, the new tween is paused at once and MoveComplete waits until it
            // resumes.
            if (EnemyManager.Instance.Look)
            {
                transform.DOPause();
            }
        }
        else
        {
            ChangeDirect();
        }
    }
    private IEnumerator MoveDown()
    {
        Direct = Direct.Down;
        transform.eulerAngles = _directRotations[1];
        yield return new WaitForFixedUpdate();
        if (_colliders.CheckCount())
        {
            transform.DOMoveY(transform.position.y - ManagerController.Instance.BlockSize * 2, MoveSpeed).SetEase(Ease.Linear).OnComplete(MoveComplete);
            if (EnemyManager.Instance.Look)
            {
                transform.DOPause();
            }
        }
        else
        {
            ChangeDirect();
        }
    }
    private IEnumerator MoveLeft()
    {
        Direct = Direct.Left;
        transform.eulerAngles = _directRotations[3];
        yield return new WaitForFixedUpdate();
        if (_colliders.CheckCount())
        {
            transform.DOMoveX(transform.position.x - ManagerController.Instance.BlockSize * 2, MoveSpeed).SetEase(Ease.Linear).OnComplete(MoveComplete);
            if (EnemyManager.Instance.Look)
            {
                transform.DOPause();
            }
        }
        else
        {
            ChangeDirect();
        }
    }
    private IEnumerator MoveRight()
    {
        Direct = Direct.Right;
        transform.eulerAngles = _directRotations[2];
        yield return new WaitForFixedUpdate();
        if (_colliders.CheckCount())
        {
            transform.DOMoveX(transform.position.x + ManagerController.Instance.BlockSize * 2, MoveSpeed).SetEase(Ease.Linear).OnComplete(MoveComplete);
            if (EnemyManager.Instance.Look)
            {
                transform.DOPause();
            }
        }
        else
        {
            ChangeDirect();
        }
    }
    private void MoveComplete()
    {
        if (_attack)
        {
            _attack = false;
            Attack();
        }
        // Random.Range(0, 200) yields 0–199, so 15 of 200 values, 7.5%, turn the enemy even on an
        // open path.
        if (Random.Range(0, 200) < 15)
        {
            ChangeDirect();
        }
        else if (_colliders.CheckCount())
        {
            Move(Direct);
        }
        else
        {
            ChangeDirect();
        }
    }
    public virtual void ChangeDirect()
    {
       
        if (_attack)
        {
            _attack = false;
            Attack();
        }
        // The base keeps Direct unchanged; overrides assign a new Direct before calling this.
        Move(Direct);
    }
    private void SetAttack()
    {
        _attack = true;
    }
    public void Attack()
    {
        Bullet bullet = ManagerController.Instance.BulletPrefab.Spawn().GetComponent<Bullet>();
        bullet.transform.position = transform.position;
        // Enemy shots cannot break Stone and are tagged EnemyBullet below.
        bullet.CanDestroyStone = false;
        // Velocity follows Direct at BulletSpeed, for example 1.5 units per second upward for
        // Direct.Up.
        if (Direct == Direct.Up)
        {
            bullet.GetComponent<Rigidbody2D>().velocity = Vector2.up * BulletSpeed;
        }
        else if (Direct == Direct.Down)
        {
            bullet.GetComponent<Rigidbody2D>().velocity = Vector2.down * BulletSpeed;
        }
        else if (Direct == Direct.Left)
        {
            bullet.GetComponent<Rigidbody2D>().velocity = Vector2.left * BulletSpeed;
        }
        else if (Direct == Direct.Right)
        {
            bullet.GetComponent<Rigidbody2D>().velocity = Vector2.right * BulletSpeed;
        }
        bullet.transform.eulerAngles = transform.eulerAngles;
        bullet.SetTag("EnemyBullet");
    }
    
}
