/*
 * Holds a Tank name, a Level stored as text and an IsSpecial flag.
 */
using UnityEngine;

public class TankInfor
{
    public string Tank;
    public string Level;
    public bool IsSpecial;
}
