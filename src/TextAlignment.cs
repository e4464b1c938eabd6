/*
 * Each frame, resets a TextMesh to its starting font size, then shrinks it until the rendered
 * width fits maxWidth, stopping at minFontSize. maxWidth is in local units; Start takes it from a
 * BoxCollider's x size when one exists.
 */
using UnityEngine;

[RequireComponent (typeof(TextMesh))]
[RequireComponent (typeof(Renderer))]
[ExecuteInEditMode]
public class TextAlignment : MonoBehaviour {

	public float maxWidth = 1;

	public int minFontSize = 1;

	static float COLLIDER_OFFSET_X = 0.5f;

	private TextMesh textMesh;
	private int maxFontSize;

	void Start () 
	{
		textMesh = gameObject.GetComponent<TextMesh>();
		maxFontSize = textMesh.fontSize;

		TryGetMaxWidthFromCollider();

		AdjustSize();
	}

	void Update()
	{
		AdjustSize();
	}

	private void AdjustSize()
	{
		textMesh.fontSize = maxFontSize;

		// This converts the local width limit to world units. For example, with a world x scale of
		// 2 and maxWidth 1.5, the limit is 3 world units.
		float maxWidthInWorldCords = transform.localToWorldMatrix.MultiplyVector(new Vector2(maxWidth, 0)).magnitude;

		while(gameObject.renderer.bounds.size.x > maxWidthInWorldCords && textMesh.fontSize > minFontSize)
		{
			textMesh.fontSize--;
		}

		if(textMesh.fontSize < minFontSize)
		{
			textMesh.fontSize = minFontSize;
		}
	}

	private void TryGetMaxWidthFromCollider()
	{
		BoxCollider boxCollider = this.GetComponent<BoxCollider>();
		if(boxCollider != null)
		{
			maxWidth = boxCollider.size.x;
		}
	}
}
