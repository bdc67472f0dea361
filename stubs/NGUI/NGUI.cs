// Stand-in for NGUI's two widgets that the game's scripts use: a label's text and a sprite's size.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UISprite : MonoBehaviour
{
	public Vector2 localSize;
}
