/*
 * Every physics step, sizes this object's BoxCollider to its UISprite's local width and height.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class BoxColliderMatchSprite : MonoBehaviour {
	UISprite sprite;
	
	// Use this for initialization
	void Start () {
		sprite = GetComponent<UISprite>();
	}
	
	/// <summary>
	/// Depth is set to zero, leaving the collider flat along z.
	/// </summary>
	void FixedUpdate () {
		((BoxCollider)collider).size = new Vector3(sprite.localSize.x, sprite.localSize.y, 0);
	}
}
