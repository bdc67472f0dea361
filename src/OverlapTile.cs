/*
 * Tracks which objects tagged "Tile" currently overlap this object's 2D trigger, so IsCoveringTile
 * can answer by checking list membership.
 */
using UnityEngine;
using System.Collections.Generic;

public class OverlapTile : MonoBehaviour {
	
	List<GameObject> coveringTiles = new List<GameObject>();
	
	void OnTriggerEnter2D(Collider2D other) {
		if(other.tag == "Tile") {
			// An object that enters twice is added twice, and each exit removes only one entry.
			coveringTiles.Add(other.gameObject);
		}
	}
	
	void OnTriggerExit2D(Collider2D other) {
		if(other.tag == "Tile") {
			coveringTiles.Remove(other.gameObject);
		}
	}
	
	public bool IsCoveringTile(GameObject tile) {
		if(coveringTiles.Contains(tile))
			return true;
		return false;
	}
	
}
