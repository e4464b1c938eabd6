// Stand-in for UnityHelpers.UVMeshSpriteAnimation, a frame animator that an Animation clip drives through `frame`:
// nothing is drawn here, so Update does nothing.
using UnityEngine;

namespace UnityHelpers
{
    public class UVMeshSpriteAnimation : MonoBehaviour
    {
        public float frame;          // set by the clip or the caller

        public void Update() { }
    }
}
