/*
 * Gives time, Facebook avatar and rendering helpers. The two timestamp methods measure the current
 * UTC time from 1970-01-01. The public material and shader setters hand the object's transform to
 * private recursive walkers, which update the renderer on that transform and on every descendant,
 * depth first.
 */
using System;
using UnityEngine;

namespace GarraVel
{
    public static class GameUtils
    {
		/// <summary>
		/// Built with an unspecified DateTimeKind. Subtract ignores Kind, so the difference from
		/// DateTime.UtcNow is UTC time since 1970.
		/// </summary>
		private static DateTime unixEpochBegin = new DateTime(1970, 1, 1);

        public static String GetFacebookAvatarURL(string FBID) {
            return "https://graph.facebook.com/"+FBID+"/picture";
        }

        /// <summary>
        /// The result is fractional, so for example 1.5 means one and a half seconds past a whole
        /// second.
        /// </summary>
        public static double GetTimestampInSeconds() {
            return (DateTime.UtcNow.Subtract(unixEpochBegin)).TotalSeconds;
        }

        public static double GetTimestampInMiliSeconds() {
            return (DateTime.UtcNow.Subtract(unixEpochBegin)).TotalMilliseconds;
        }

        public static void SetMaterialForGameObject(GameObject gameObject, Material material)
        {
            SetMaterialForGameObjectUsingTransform(gameObject.transform, material);
        }

        public static void SetShaderForGameObject(GameObject gameObject, Shader shader) {
            SetShaderForGameObjectUsingTransform(gameObject.transform, shader);

        }

        private static void SetMaterialForGameObjectUsingTransform(Transform transform, Material material) {

            // Transforms without a renderer are skipped, but the walk still continues into their
            // children.
            var matRenderer = transform.renderer;
            if (matRenderer != null) {
                matRenderer.material = material;
            }

            foreach (Transform child in transform) {
                SetMaterialForGameObjectUsingTransform(child, material);
            }

        }

        private static void SetShaderForGameObjectUsingTransform(Transform transform, Shader shader) {

            var shaderRenderer = transform.renderer;
            // Reading Renderer.material gives a renderer-owned instance, so the new shader affects
            // only this renderer and not others sharing the original material.
            if (shaderRenderer != null && shaderRenderer.material != null) {
                shaderRenderer.material.shader = shader;
            }

            foreach (Transform child in transform) {
                SetShaderForGameObjectUsingTransform(child, shader);
            }
        }

    }



}
