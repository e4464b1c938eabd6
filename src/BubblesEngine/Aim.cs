/*
 * Predicts the shot path in the collision manager's local space and draws it as a tiled
 * LineRenderer. Each Update takes the sling's position and up direction into that space and asks
 * CollisionsManager for bubble-radius hits, reflecting off walls and the ceiling. It stops at any
 * other hit, after one segment normally, or after up to twenty with extra precision. The hit
 * points are subdivided into pieces about lineWidth long and mapped back to world space. The
 * texture is tiled along the total length. Other code reads the same start point, direction,
 * collisions and radius that were used for drawing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Vector4 = UnityEngine.Vector4;

namespace BubblesEngine
{
    [RequireComponent(typeof(LineRenderer))]
    public class Aim : MonoBehaviour
    {
        /// <summary>
        /// Copied into materialsCache in Awake; a repeated name makes Dictionary.Add throw.
        /// </summary>
        public NameMaterialPair[] materials;
        public Material defaultMaterial;

        public Transform sling;
        public CollisionsManager collisionManager;

        public float lineWidth;
        
        private LineRenderer lineRenderer;
        private Dictionary<string, Material> materialsCache;
        private float totalLineLength;
        private Transform collisionManagerTransform;
        private float bubbleRadius = BubbleConsts.BUBBLE_RADIUS_DURING_MOVE;

        private Vector2 slinStartPoint = Vector2.zero;
        private Vector2 slinStartDirection = Vector2.zero;
        private List<CollisionInfo> collisions = new List<CollisionInfo>();
        private List<Vector2> collisionPoints = new List<Vector2>();
        private List<Vector2> collisionDirection = new List<Vector2>();
        private List<Vector2> pointsForRenderer = new List<Vector2>();

        private static readonly int ABSOLUTE_MAX_RAYS_COUNT = 20;

        public Vector2 GetStartPoint ()
        {
            return slinStartPoint;
        }

        public Vector2 GetStartDirection ()
        {
            return slinStartDirection;
        }

        public CollisionInfo[] GetPredictedCollisions ()
        {
            // Returns a snapshot of the last Update's prediction, so later frames do not change
            // the caller's array.
            return collisions.ToArray();
        }

        public float GetBubbleRadius ()
        {
            return bubbleRadius;
        }

        private void Awake ()
        {
            collisionManagerTransform = collisionManager.transform;
            lineRenderer = GetComponent<LineRenderer>();
            lineRenderer.material = defaultMaterial;

            materialsCache = new Dictionary<string, Material>();
            foreach (var pair in materials) {
                materialsCache.Add(pair.name, pair.material);
            }

            lineRenderer.material = defaultMaterial;
        }

        private void Update ()
        {
            var global = collisionManagerTransform.worldToLocalMatrix;
            var sp = global.MultiplyPoint(sling.position);
            var sd = global.MultiplyVector(sling.up);
            
            slinStartPoint = new Vector2(sp.x, sp.y);
            slinStartDirection = new Vector2(sd.x, sd.y);
            
            var point = slinStartPoint;
            // The direction is scaled by 1000 before each check, and after every bounce the
            // normalized reflection is scaled the same way.
            var dir = slinStartDirection * 1000f;
            
            collisions.Clear();
            collisionPoints.Clear();
            collisionDirection.Clear();

            CollisionInfo collision;
            var isExtraPrecision = GamePlayUserData.extraPrecision > 0;
            // Without extra precision only the first hit is predicted, whatever it is.
            var maxRaysCount = isExtraPrecision ? ABSOLUTE_MAX_RAYS_COUNT : 1;
            while (collisionPoints.Count < maxRaysCount && collisionManager.CheckBubbleCollision(point, bubbleRadius, dir, isExtraPrecision, out collision)) {
                var cp = collision.point;
                var reflect = Vector2Extension.Reflect(dir, collision.normal).normalized;
                
                // The stored direction is the outgoing one after reflection, not the incoming one.
                collision.direction = reflect;
                collisions.Add(collision);
                collisionPoints.Add(cp);
                collisionDirection.Add(reflect);
                
                // Only walls and the ceiling let the path continue; any other collision type ends
                // it at that point.
                if (collision.type != CollisionType.Wall && collision.type != CollisionType.Ceiling) {
                    break;
                }
                
                point = cp;
                dir = reflect * 1000f;
            }
            
            totalLineLength = 0f;
            
            lineRenderer.enabled = collisionPoints.Count > 0;
            if (lineRenderer.enabled) {
                // TEXTURE TILE
                
                pointsForRenderer.Clear();
                pointsForRenderer.Add(slinStartPoint);
                
                var prev = slinStartPoint;
                for (int i = 0, count = collisionPoints.Count; i < count; i++) {
                    var cur = collisionPoints[i];
                    var line = cur - prev;

                    totalLineLength += line.magnitude;
                    
                    // Splits the segment into cInt equal steps near lineWidth and adds the inner
                    // points. For example, length 1 with lineWidth 0.25 gives cInt 4, step 0.25
                    // and three inner points. A segment shorter than half lineWidth rounds to 0,
                    // and the inner loop then adds nothing.
                    var c = (line.magnitude / lineWidth);
                    
                    var cInt = Mathf.RoundToInt(c);
                    var ls = line / ((float)cInt);
                    for (int j = 1; j < cInt; j++) {
                        pointsForRenderer.Add(prev + (ls * ((float)j)));
                    }
                    
                    // At each bounce this adds cur, a point 0.001 past it along the incoming
                    // direction, a point 0.001 back against the outgoing direction, and cur again.
                    // That is four vertices per corner. Only the final point is added once.
                    if (i < (count - 1)) {
                        var next = collisionPoints[i + 1];
                        pointsForRenderer.Add(cur);
                        pointsForRenderer.Add(cur + line.normalized * 0.001f);
                        pointsForRenderer.Add(cur - (next - cur).normalized * 0.001f);
                        pointsForRenderer.Add(cur);
                    } else {
                        pointsForRenderer.Add(cur);
                    }
                    
                    prev = cur;
                }
                
                // The vertex count must be set before SetPosition, or the indices fall outside the
                // line.
                lineRenderer.SetVertexCount(pointsForRenderer.Count);
                var localToWorld = collisionManagerTransform.localToWorldMatrix;
                for (int i = 0, count = pointsForRenderer.Count; i < count; i++) {
                    var pt = localToWorld.MultiplyPoint((Vector3)pointsForRenderer[i]);
                    pt.z = BubbleConsts.BUBBLE_Z_FOR_AIM_RAY;
                    lineRenderer.SetPosition(i, pt);
                }
                
                // totalLineLength persists after this frame, so a later SetAimColor tiles with the
                // last computed length.
                UpdateMaterialProperties();
            }
        }
        
        public void SetAimColor (string color)
        {
            // An unknown color name falls back to defaultMaterial instead of throwing.
            if (materialsCache.ContainsKey(color)) {
                lineRenderer.material = materialsCache[color];
            } else {
                lineRenderer.material = defaultMaterial;
            }
            
            UpdateMaterialProperties();
        }

        private void UpdateMaterialProperties ()
        {
            var tex = lineRenderer.material.mainTexture;
            // Repeats the texture once per lineWidth times aspect of length. For example, length
            // 3, lineWidth 0.25 and a 64×32 texture (aspect 2) give 3 / 0.5 = 6 repeats.
            var aspect = (float)tex.width / (float)tex.height;
            
            lineRenderer.material.mainTextureScale = new Vector2(totalLineLength / (lineWidth * aspect), 1f);
        }
    }
}
