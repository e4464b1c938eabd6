// Stand-in for UnityHelpers.UVMeshSpriteAnimation, a frame animator that an Animation clip drives through `frame`:
// nothing is drawn here, so Update only works out which frame would show (wrapping or holding at the ends).
using UnityEngine;

namespace UnityHelpers
{
    public class UVMeshSpriteAnimation : MonoBehaviour
    {
        public float frame;          // set by the clip or the caller
        public int framesCount = 1;  // frames in the sheet
        public bool looped;
        public int shownFrame;       // the frame Update last showed

        public void Update()
        {
            int n = Mathf.Max(1, framesCount);
            int f = (int)frame;
            shownFrame = looped ? ((f % n) + n) % n : Mathf.Clamp(f, 0, n - 1);
        }
    }
}
