using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour
{
	public static SoundController Intance;

	public List<AudioSource> Sounds;

	private void Awake()
	{
		Intance = this;
	}

	/// <summary>
	/// Plays only while PlayerPrefs "OnSound" is 0, the same rule as the tank's engine sound.
	/// </summary>
	public void PlayerSoundEffect(int index)
	{
		if (PlayerPrefs.GetInt("OnSound") == 0)
		{
			Sounds[index].Play();
		}
	}
}
