/*
 * Home menu handler whose play button loads the scene named State.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HomeMenu : MonoBehaviour {
	
    public void ButtonPlayClick()
    {
        Application.LoadLevel("State");
    }
}
