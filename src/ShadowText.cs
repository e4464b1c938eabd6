/*
 * Gives a TextMesh a shadow or outline by creating one child copy per enabled direction, offset by
 * shift and drawn in color. The copies are built once in Start. After that, Update only checks
 * whether the original's text changed and pushes the new text to each copy, so later edits to the
 * flags, shift or color have no effect.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class ShadowText : MonoBehaviour {
    public Color			color = new Color(0, 0, 0);
    public float			shift = 0.1f;
    public bool				up, down, right, left;
    
    private TextMesh		textMesh;
    private TextMesh		rightText, leftText, upText, downText; 
    private string          saveOrginalText;

	// Use this for initialization
	void Start () 
    {
		textMesh = GetComponent<TextMesh>();
        saveOrginalText = textMesh.text;
        createAllText();
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Only the text is mirrored; later changes to the original's font, size or color reach no
        // copy.
        if(saveOrginalText != textMesh.text)
        {
            saveOrginalText = textMesh.text;
            if(upText)
            {
                upText.text = saveOrginalText;
            }

            if(downText)
            {
                downText.text = saveOrginalText;
            }

            if(leftText)
            {
                leftText.text = saveOrginalText;
            }

            if(rightText)
            {
                rightText.text = saveOrginalText;
            }
        }

	}

    private void createAllText ()
    {
        TextMesh text;
        // Fetched as a component; when the object has none, the copies get none either.
        TextAlignment textAlignment = GetComponent<TextAlignment>();
        if(up)
        {
            text = createText("Up", textAlignment);
            // Each copy is also moved 0.01 along local z, so it does not share the original's
            // plane.
            text.transform.localPosition = new Vector3(0, shift, 0.01f);
            upText = text;
        }
        if(down)
        {
            text = createText("Down", textAlignment);
            text.transform.localPosition = new Vector3(0, -shift, 0.01f);
            downText = text;
        }
        if(right)
        {
            text = createText("Right", textAlignment);
            text.transform.localPosition = new Vector3(shift, 0, 0.01f);
            rightText = text;
        }
        if(left)
        {
            text = createText("Left", textAlignment);
            text.transform.localPosition = new Vector3(-shift, 0, 0.01f);
            leftText = text;
        }
    }

    private TextMesh createText(string posfix, TextAlignment textAlignment)
    {
        textMesh = GetComponent<TextMesh>();
        // The copy is named after the original plus "Shadow" and the direction, and it is parented
        // to the original. It shares the material, font, size, style, anchor and alignment so it
        // lines up exactly; only the color differs. Its position is reset here and offset by the
        // caller.
        GameObject go = new GameObject(textMesh.name + "Shadow" + posfix);
        go.transform.parent = textMesh.transform;
        go.AddComponent<MeshRenderer>();
        go.GetComponent<MeshRenderer>().material = textMesh.GetComponent<MeshRenderer>().material;
        go.AddComponent<TextMesh>();                
        
        TextMesh createdText = go.GetComponent<TextMesh>();
        createdText.text = textMesh.text;
        createdText.alignment = textMesh.alignment;
        createdText.anchor = textMesh.anchor;
        createdText.fontSize = textMesh.fontSize;
        createdText.fontStyle = textMesh.fontStyle;
        createdText.font = textMesh.font;
        
        createdText.color = color;
        
        go.transform.localPosition = new Vector3(0, 0, 0f);
        go.transform.localScale = new Vector3(1, 1, 1);
        
        if(textAlignment != null)
        {
            // The copy gets its own TextAlignment with the same maxWidth and minFontSize, so it is
            // sized the same way as the original.
            TextAlignment alignment = go.AddComponent<TextAlignment>();
            alignment.maxWidth = textAlignment.maxWidth;
            alignment.minFontSize = textAlignment.minFontSize;
        }

        return createdText;
    }

}
