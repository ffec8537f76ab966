/*
 * Restores direction thresholds on enable, then has ChangeDirect roll 0–99 against the cumulative
 * bands Up, Right, Left and Down before the base moves.
 */
using UnityEngine;

public class Enemy4 : Enemy {

    void OnEnable()
    {
        PercentUp = 10;
        PercentRight = 35;
        PercentLeft = 60;
        PercentDown = 100;
    }
    public override void ChangeDirect()
    {

        // For example, a roll of 36 sits just above PercentRight and gives Left, while 61 gives
        // Down.
        int percent = Random.Range(0, 100);
        if (percent >= 0 && percent <= PercentUp)
        {
            Direct = Direct.Up;
        }
        else if (percent > PercentUp && percent <= PercentRight)
        {
            Direct = Direct.Right;
        }
        else if (percent > PercentRight && percent <= PercentLeft)
        {
            Direct = Direct.Left;
        }
        else if (percent > PercentLeft && percent <= PercentDown)
        {
            Direct = Direct.Down;
        }
        base.ChangeDirect();
    }
}
