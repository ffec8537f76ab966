/*
 * Turns to a uniformly random direction by casting 0–3 to Direct.
 */
using UnityEngine;

public class Enemy1 : Enemy
{
    public override void ChangeDirect()
    {
        Direct = (Direct)Random.Range(0, 4);
        base.ChangeDirect();
    }
}
