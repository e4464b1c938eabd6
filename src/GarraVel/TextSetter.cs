using UnityEngine;

namespace GarraVel
{
    /// <summary>
    /// Sets one text on every TextMesh of this object and below it (a label and its shadow copies).
    /// </summary>
    public class TextSetter : MonoBehaviour
    {
        public string Text
        {
            set
            {
                foreach (TextMesh textMesh in GetComponentsInChildren<TextMesh>(true))
                {
                    textMesh.text = value;
                }
            }
        }
    }
}
