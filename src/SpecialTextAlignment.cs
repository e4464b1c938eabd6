/*
 * Each frame, lowers a TextMesh's font size one step at a time until its rendered width fits
 * textBoundsX and its height fits textBoundsY. It stops at size 1 and skips any bound that is
 * zero. The size is never raised again.
 */
using UnityEngine;

public class SpecialTextAlignment : MonoBehaviour {
	
	public float textBoundsX = 0;
	public float textBoundsY = 0;
	
	private int maxFontSize;
	private TextMesh textMesh;
	
	void Start () {
		textMesh = gameObject.GetComponent<TextMesh>();
		maxFontSize = textMesh.fontSize;
	}
	
	// Update is called once per frame
	void Update () {
		if(textBoundsX == 0 && textBoundsY == 0)
			return;
		if(textBoundsX != 0) {
			while(textMesh.fontSize > 1 && textMesh.renderer.bounds.size.x > textBoundsX) {
				textMesh.fontSize--;
			}
		}
		if(textBoundsY != 0) {
			while(textMesh.fontSize > 1 && textMesh.renderer.bounds.size.y > textBoundsY) {
				textMesh.fontSize--;
			}
		}
	}
}
