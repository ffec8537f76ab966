/*
 * Relays trigger contacts to the parent enemy through SendMessageUpwards TriggerEnter and
 * TriggerExit. For the first 0.3 s only Brick, Border, Water and Stone contacts are sent;
 * afterwards Castle, Player and other enemies count too, excluding its own parent. Every exit is
 * sent whatever its tag.
 */
using UnityEngine;

public class EnemyCollition : MonoBehaviour
{

    private bool _isMoveOver=true;

    void Start()
    {
        Invoke("MoveOver", 0.3f);
    }
    void MoveOver()
    {
        _isMoveOver = false;
    }
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (_isMoveOver)
        {
            if (collider.tag == "Brick" || collider.tag == "Border" || collider.tag == "Water" || collider.tag == "Stone")
            {
                SendMessageUpwards("TriggerEnter", collider);
            }
        }
        else
        {
            if (collider.tag == "Brick" || collider.tag == "Border" || collider.tag == "Water" || collider.tag == "Stone" || collider.tag == "Castle" || collider.tag == "Player" ||
                 (collider.tag == "Enemy" && collider.gameObject != transform.parent.gameObject))
            {
                SendMessageUpwards("TriggerEnter", collider);
            }
        }
    }
    void OnTriggerExit2D(Collider2D collider)
    {
        SendMessageUpwards("TriggerExit", collider);
    }
}
