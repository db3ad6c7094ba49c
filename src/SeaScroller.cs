/*
 * Scrolls the main texture and the _Detail texture vertically on each physics step, each at its
 * own speed.
 */
using UnityEngine;

public class SeaScroller : MonoBehaviour {
    public float scrollSpeed1 = 1.0f;
    public float scrollSpeed2 = 1.0f;
    private float offset1;
    private float offset2;
	
	public void FixedUpdate () {
		offset1 = offset1+0.0330f *scrollSpeed1 ;
		// At speed 1, about 31 steps push the offset past 1, and subtracting 1 wraps it back.
		if (offset1 > 1) offset1= offset1-1;
		offset2 = offset2+0.0330f *scrollSpeed2 ;
		if (offset2 > 1) offset2= offset2-1;
		renderer.material.mainTextureOffset = new Vector2(0,offset1);
		renderer.material.SetTextureOffset ("_Detail", new Vector2(0,offset2));
	}

	public void Main(){}
}
