/*
 * Gift that deactivates itself twenty seconds after each enable and takes its sprite from a shared
 * list by type.
 */
using DG.Tweening;
using UnityEngine;

public class Gift : MonoBehaviour
{
    public int IdGift;
    void OnEnable()
    {
        // Cancelling first restarts the twenty-second countdown on each re-enable.
        CancelInvoke("UnActive");
        Invoke("UnActive", 20);
    }
    public void UnActive()
    {
        gameObject.SetActive(false);
    }
    public void SetType(int type)
    {
        IdGift = type;
        GetComponent<SpriteRenderer>().sprite = ManagerController.Instance.ImgsGift[IdGift];
    }
}
