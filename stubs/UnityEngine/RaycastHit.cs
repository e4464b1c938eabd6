// Stand-in for UnityEngine.RaycastHit (engine not available here): what Physics reports about a hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }
}
