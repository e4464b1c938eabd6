/*
 * Keeps the material alpha of every renderer in this object's hierarchy equal to the public alpha,
 * in edit mode as well as play mode. Start collects the renderers recursively. LateUpdate writes
 * the alpha only when it differs from the last applied value, and drops destroyed renderers from
 * the cache as it goes.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AlphaPropagator : MonoBehaviour {

    private float orgAlpha;
    public float alpha = 1.0f;

    private List<Renderer> cachedRenderers = new List<Renderer>();

    private void Start ()
    {
        RefreshCache();
    }

    /// <summary>
    /// Depth-first walk that adds this transform's renderer, if it has one, and then those of all
    /// its descendants.
    /// </summary>
    private void RecurentCacheRenderer (Transform transform)
    {
        var renderer = transform.gameObject.GetComponent<Renderer>();
        if (renderer != null) {
            cachedRenderers.Add(renderer);
        }

        foreach (var childOut in transform) {
            var child = (Transform) childOut;
            RecurentCacheRenderer(child);
        }
    }

    private void LateUpdate ()
    {
        if (orgAlpha != alpha) {
            orgAlpha = alpha;
            var i = 0;
            var c = cachedRenderers.Count;
            // Destroyed renderers compare equal to null and are removed in place. The index stays
            // put and the count shrinks, so the next element slides into slot i and is not
            // skipped.
            while (i < c) {
                var r = cachedRenderers[i];
                if (r != null) {
                    i++;
                    var material = r.material;
                    var color = material.color;
                    color.a = alpha;
                    material.color = color;
                } else {
                    c--;
                    cachedRenderers.RemoveAt(i);
                }
            
            }
        }
    }

    private void RefreshCache ()
    {
        // Setting orgAlpha one below alpha guarantees a mismatch, so the next LateUpdate pushes
        // the value to the refreshed cache. For example, alpha 1 gives orgAlpha 0.
        orgAlpha = alpha - 1.0f;
        cachedRenderers.Clear();
        RecurentCacheRenderer(this.transform);
    }
}
