/*
 * Physics-based aim line. Each Update sphere-casts from goTransform along its forward axis,
 * reflecting off objects named as walls and stopping at the floor or at any other object. It
 * records up to twenty hits with extra precision, or one hit otherwise. Hit points are subdivided
 * into 0.15-unit pieces, fed to the LineRenderer, and the dot texture is tiled along the summed
 * length. The line shows only when a hit was found and TurnOffRay has not been called since the
 * last TurnOnRay. Callers read the origin, direction, collisions and CanFireBall from the latest
 * cast.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (LineRenderer))]
public class MultiRayCast : MonoBehaviour
{	
	
	public LayerMask standardAimMask;
	public LayerMask extraPrecisionAimMask;
	public LayerMask mask;
	public LayerMask mask1;
	public LayerMask RayCastCalulateMask;
	
	public Material[] DotMaterials;
	
	/// <summary>
	/// Both buffers have absoluteMaxReflections slots, which bounds nReflections, and only the
	/// first findedReflections entries are valid.
	/// </summary>
	private Vector3[] findedReflectionPoints = new Vector3[absoluteMaxReflections];
	private MR.CollisionInfo[] findedCollisions = new MR.CollisionInfo[absoluteMaxReflections];
	private static readonly float bubbleSphereRadius = 0.138f;
	private static readonly int absoluteMaxReflections = 20;
	private bool isRayVisible = true;

	public Transform goTransform;
	private Vector3 fireOrigin;
	private Vector3 fireDirection;
	private int findedReflections = 0;
	private List<Vector3> tempPoints = new List<Vector3>();
	private LineRenderer lineRenderer;
	/// <summary>
	/// Static, so every instance shares it, and whichever Start runs last sets it for all.
	/// </summary>
	private static int nReflections;
	private bool canBeVisible = false;
	private static Dictionary<string, int> ct;
	
	private void Awake ()
	{
		lineRenderer = GetComponent<LineRenderer>();
	}
	
	private void Start ()
	{
        if (GamePlayUserData.extraPrecision > 0) {
		    nReflections = absoluteMaxReflections;
		} else {
		    nReflections = 1;
		}
		
		UpdateVisibility();
	}
	
	private void UpdateVisibility ()
	{
		lineRenderer.enabled = canBeVisible && isRayVisible;
	}

	private void RayCastCalulate ()
	{	
		Vector3 origin = goTransform.position;
		Vector3 direction = goTransform.forward;
		// mask is replaced each cast, so only RayCastCalulateMask decides what the sphere can hit.
		mask = RayCastCalulateMask;  //Extra quality for Aim
		
		findedReflections = 0;
		fireOrigin = origin;
		fireDirection = direction;
		
		Ray ray = new Ray(origin, direction);
		RaycastHit hit;
		
		MR.CollisionInfo collision = new MR.CollisionInfo();
		collision.type = MR.CollisionType.Wall;
		float totalLength = 0;
		
		while (findedReflections < nReflections)
		{
			if (Physics.SphereCast(ray, bubbleSphereRadius, out hit, Mathf.Infinity, mask))
			{
				Debug.DrawLine(ray.origin, hit.point, Color.red);
				// dip is the sphere's centre at contact, which is the point drawn. collision.point
				// keeps the surface contact point, and totalLength sums distances to those contact
				// points.
				Vector3 dip = ray.origin + (ray.direction*hit.distance);
				
				Debug.DrawLine(ray.origin, dip, Color.blue);
				
				findedReflectionPoints[findedReflections] = dip;
				findedReflections++;
				
				collision.point = hit.point;
				collision.direction = ray.direction;
				collision.hittedObject = hit.collider.gameObject;
				
				totalLength += (hit.point - ray.origin).magnitude;

                // Any object named neither as the wall nor as the floor ends the trace as a
                // bubble hit.
                if (hit.collider.gameObject.name != BubbleConsts.WALL_NAME && hit.collider.gameObject.name != BubbleConsts.FLOOR_NAME) {
                    collision.type = MR.CollisionType.Bubble;
                    // findedReflections was already incremented, so minus one indexes the hit just
                    // recorded.
                    findedCollisions[findedReflections - 1] = collision;
                    break;
                } else if (hit.collider.gameObject.name == BubbleConsts.FLOOR_NAME) {
                    collision.type = MR.CollisionType.Floor;
                    findedCollisions[findedReflections - 1] = collision;
                    break;
                } else {
                    findedCollisions[findedReflections - 1] = collision;
                }
				
				// The next cast starts at the contact point, with the direction mirrored about the
				// surface normal.
				ray.origin = hit.point;
				ray.direction = Vector3.Reflect(ray.direction, hit.normal);
			}
			else
			{
				break;
				
			}
		}
		
		
		bool hasAim = findedReflections > 0;
							
		if (hasAim) {
		    // TEXTURE TILE
			tempPoints.Clear();
			tempPoints.Add(fireOrigin);
			float ladderSize = 0.15f;
			
			Vector3 prev = fireOrigin;
			for (int i = 0; i < findedReflections; i++) {
				Vector3 current = findedReflectionPoints[i];
			    Vector3 line = current - prev;
				
				// For example, a 0.6-long segment gives c 4, step 0.15 and three inner points.
				// Segments under 0.075 round to 0 and add no inner points.
				float c = (line.magnitude / ladderSize);

                int cInt = Mathf.RoundToInt(c);
                Vector3 ls = line / ((float)cInt);
				for (int j = 1; j < cInt; j++) {
				    tempPoints.Add(prev + (ls * ((float)j)));
				}
                
				// Interior bounces get four vertices: the corner, points 0.001 along the incoming
				// and against the outgoing direction, and the corner again.
				if (i < (findedReflections - 1)) {
                    Vector3 next = findedReflectionPoints[i + 1];
				    tempPoints.Add(current);
				    tempPoints.Add(current + line.normalized * 0.001f);
                    tempPoints.Add(current - (next - current).normalized * 0.001f);
				    tempPoints.Add(current);
				} else {
				    tempPoints.Add(current);
				}
				prev = current;
			}

			lineRenderer.SetVertexCount(tempPoints.Count);
			int pos = 0;
			foreach (var point in tempPoints) {
				lineRenderer.SetPosition(pos++, point);
			}

			// The texture repeats once per 0.15 times aspect of length. For example, length 1.2
			// with a square texture gives 8 repeats.
			float aspect = (float)lineRenderer.material.mainTexture.width / (float)lineRenderer.material.mainTexture.height;
			lineRenderer.material.mainTextureScale = new Vector2(totalLength / (ladderSize * aspect), 1);
		} else {
            // internal error
            Debug.LogWarning("Internal error: can't detect any ray cast hit with walls or bubbles.");
		}

        // With no hit the line hides regardless of isRayVisible.
        canBeVisible = hasAim;
		UpdateVisibility();
	}
	
	private void Update ()
	{
		RayCastCalulate();
	}
	
	/// <summary>
	/// Reflects the cast from the most recent Update.
	/// </summary>
	public bool CanFireBall {
		get {
			return findedReflections > 0;
		}
	}
	
	public Vector3 GetFireOrigin ()
	{
		return fireOrigin;
	}
	
	public Vector3 GetFireDirection ()
	{
		return fireDirection;
	}

    public MR.CollisionInfo[] GetCollisions ()
    {
        // Returns a fresh array of just the valid hits from the last cast.
        MR.CollisionInfo[] result = new MR.CollisionInfo[findedReflections];
        for (int i = 0; i < findedReflections; i++) {
            result[i] = findedCollisions[i];
        }
        return result;
    }

	public float GetBubbleRadiusForCollisionTest ()
	{
		return bubbleSphereRadius;
	}
	
	public void TurnOffRay ()
	{
		isRayVisible = false;
		UpdateVisibility();
	}
	
	public void TurnOnRay ()
	{
		isRayVisible = true;
		UpdateVisibility();
	}

    /// <summary>
    /// Picks a dot material by the name's first three letters, and any other prefix uses slot 6.
    /// DotMaterials therefore needs at least seven entries. A name shorter than three characters
    /// makes Substring throw.
    /// </summary>
    public void SetLineColor (string materialName)
    {
        Debug.Log (materialName);
        
        int index;
        switch (materialName.Substring(0, 3)) {
            case "yel":
                index = 0;
                break;
            case "byb":
            case "red":
                index = 1;
                break;
            case "lig":
                index = 2;
                break;
            case "gre":
                index = 3;
                break;
            case "bub":
            case "blu":
                index = 4;
                break;
            case "ora":
                index = 5;
                break;
            default:
                index = 6;
                break;
        }

        lineRenderer.material = DotMaterials[index];
   }
}
