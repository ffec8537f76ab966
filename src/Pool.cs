/*
 * The first instance to start persists across scene loads, and later instances destroy themselves.
 */
using UnityEngine;

public class Pool : MonoBehaviour {

    private static bool isCreate;

    void Start()
    {
        if (!isCreate)
        {
            isCreate = true;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
