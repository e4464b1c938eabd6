/*
 * Draws editor gizmos for checking grid geometry. An arrow runs from the origin toward this
 * object's local position, a red sphere marks cell (0, 0), and a green sphere marks the neighbour
 * position GetNeighbourWorldPositionWithVector returns for this object's position. Six blue rays
 * are also drawn. The component runs in edit mode.
 */
using BubblesEngine;

using UnityEngine;

[ExecuteInEditMode]
public class TestComponent : MonoBehaviour
{
    private float angle;
    private void OnDrawGizmos()
    {
        this.CheckBubble();
        Vector3 localPosition = base.transform.localPosition;
        // Atan2 gives an angle from -180 to 180 degrees, and Repeat maps it to 0 to 360; for
        // example, -90 becomes 270.
        this.angle = Mathf.Atan2(localPosition.y, localPosition.x) * Mathf.Rad2Deg;
        float angleRadians = Mathf.Repeat(this.angle, 360f) * Mathf.Deg2Rad;
        float d = 4f;
        GizmosExtension.DrawArrow(Vector3.zero, new Vector3(Mathf.Cos(angleRadians), Mathf.Sin(angleRadians), 0f) * d, 0.1f);
        Vector2 position;
        Bubble.GetWorldPosition(this.bubble.line, this.bubble.column, out position);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(position, 0.25f);
        this.bubble.GetNeighbourWorldPositionWithVector(base.transform.localPosition, out position);
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(position, 0.25f);
        Gizmos.color = Color.blue;
        // rayStep is 60 degrees in radians and rayOffset is 30 degrees, so the six unit rays point
        // at 30, 90, 150, 210, 270 and 330 degrees.
        float rayStep = 1.04719758f;
        float rayOffset = 0.5235988f;
        for (int i = 0; i < 6; i++)
        {
            Gizmos.DrawLine(Vector3.zero, new Vector3(Mathf.Cos(i * rayStep + rayOffset), Mathf.Sin(i * rayStep + rayOffset)));
        }
    }
    private void CheckBubble()
    {
        // The bubble is created on the first gizmo draw and sits at cell (0, 0).
        if (this.bubble == null)
        {
            this.bubble = new Bubble();
            this.bubble.line = 0;
            this.bubble.column = 0;
        }
    }
    private Bubble bubble;
}
