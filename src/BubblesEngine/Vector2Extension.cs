using UnityEngine;

namespace BubblesEngine
{
    /// <summary>
    /// 2D helpers for the sweep tests: a circle moving along a unit direction against an infinite
    /// line or another circle. The contact point is the moving circle's centre at contact, the
    /// normal is a unit vector facing the mover, and a circle moving away (or parallel) never hits.
    /// </summary>
    public static class Vector2Extension
    {
        public static Vector2 Reflect(this Vector2 v, Vector2 normal)
        {
            return v - 2f * Vector2.Dot(v, normal) * normal;
        }

        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            float rad = degrees * Mathf.Deg2Rad;
            float cos = Mathf.Cos(rad);
            float sin = Mathf.Sin(rad);
            return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
        }

        public static bool CircleLineCollision(Vector2 circlePos, float radius, Vector2 moveDir, Vector2 linePos, Vector2 lineDir, out Vector2 collPoint, out Vector2 collNormal)
        {
            collNormal = new Vector2(-lineDir.y, lineDir.x).normalized;
            float distance = Vector2.Dot(circlePos - linePos, collNormal);
            if (distance < 0)
            {
                collNormal = -collNormal;
                distance = -distance;
            }
            float approach = -Vector2.Dot(moveDir, collNormal);
            if (approach <= 0)
            {
                collPoint = Vector2.zero;
                return false;
            }
            collPoint = circlePos + moveDir * Mathf.Max(0f, (distance - radius) / approach);
            return true;
        }

        public static bool CircleCircleCollison(Vector2 circlePos, float radius, Vector2 moveDir, Vector2 otherPos, float otherRadius, out Vector2 collPoint, out Vector2 collNormal)
        {
            Vector2 d = circlePos - otherPos;
            float b = Vector2.Dot(d, moveDir);
            float r = radius + otherRadius;
            float disc = b * b - (d.sqrMagnitude - r * r);
            if (b >= 0 || disc < 0)
            {
                collPoint = Vector2.zero;
                collNormal = Vector2.zero;
                return false;
            }
            collPoint = circlePos + moveDir * Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            collNormal = (collPoint - otherPos).normalized;
            return true;
        }
    }
}
