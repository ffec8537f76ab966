using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameBoard : MonoBehaviour
{
	public Text Board;

	/// <summary>
	/// Shows the kills of each enemy kind, their points (kind x 100) and the total, then goes on: to
	/// the next stage after a clear (back to 1 past the last map), to "State" after game over.
	/// </summary>
	public IEnumerator Show()
	{
		gameObject.SetActive(true);
		int total = 0;
		string text = "";
		for (int i = 0; i < ManagerController.Instance.Scores.Length; i++)
		{
			int score = ManagerController.Instance.Scores[i] * (i + 1) * 100;
			total += score;
			text += ManagerController.Instance.Scores[i] + " x " + (i + 1) * 100 + " = " + score + "\n";
		}
		Board.text = text + "TOTAL " + total;
		yield return new WaitForSeconds(3f);
		if (ManagerController.Instance.GameState == 1)
		{
			int next = System.Math.Max(PlayerPrefs.GetInt("State"), 1) + 1;
			PlayerPrefs.SetInt("State", Resources.Load<TextAsset>("Maps/Map" + next) == null ? 1 : next);
			Application.LoadLevel("GameScene");
		}
		else
		{
			Application.LoadLevel("State");
		}
	}
}
