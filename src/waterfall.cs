/*
 * Scrolls the main texture vertically on each physics step by 0.033 times scrollSpeed, wrapping
 * the offset once it passes 1.
 */
using UnityEngine;

public class waterfall : MonoBehaviour {
    public float scrollSpeed = 1.0f;
    private float offset;
	
	public void FixedUpdate () {
		offset = offset+0.0330f *scrollSpeed ;
		if (offset > 1) offset= offset-1;
		renderer.material.mainTextureOffset = new Vector2(0,offset);
	}

	public void Main(){}
}
