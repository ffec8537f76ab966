/*
 * Sets up a map tile from an id and grid position, naming it by prefix and coordinates, and can
 * reactivate a 2x2 group of tiles in the shared ManagerController grid.
 */
using UnityEngine;

public class Block : MonoBehaviour {
	
	public  int Id ;
	public  int Row;
	public  int Coll;
	
	public void Init(int id, int row, int coll, string pre)
	{
		this.tag = pre;
		this.Id = id;
		this.Row = row;
		this.Coll = coll;
		this.name =  pre+ "["+row+","+coll+"]";
		// Ids start at 1: id 1 picks ImgsBlock[0].
		this.GetComponent<SpriteRenderer>().sprite = ManagerController.Instance.ImgsBlock[id-1];
	}
	
	public void Reset()
	{
		// Row+1 and Coll+1 must lie inside Blocks, since the square reaches one cell right and one
		// cell down.
		ManagerController.Instance.Blocks[this.Row, this.Coll].gameObject.SetActive(true);
		ManagerController.Instance.Blocks[this.Row, this.Coll+1].gameObject.SetActive(true);
		ManagerController.Instance.Blocks[this.Row+1, this.Coll + 1].gameObject.SetActive(true);
		ManagerController.Instance.Blocks[this.Row+1, this.Coll].gameObject.SetActive(true);
	}
}
