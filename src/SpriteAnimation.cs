/*
 * Shows frames of a TPSprite chosen by the float field frame. When looped is set the index wraps;
 * otherwise it is clamped to the last frame. The component also runs in the editor, so changing
 * frame there updates the sprite. The frame count is read only in Refresh, so frames added later
 * are not seen until Refresh runs again.
 */
using UnityEngine;

[RequireComponent(typeof(TPSpriteEx))]
[ExecuteInEditMode]
public class SpriteAnimation : MonoBehaviour
{
    public void Refresh()
    {
        this.framesCount = this.sprite.frames.Count;
        if (this.framesCount > 0)
        {
            // Example: currentFrame 7 with 5 frames wraps to 2, which is then shown. An index
            // already in range is left as it is and not shown again.
            int frameIndex = this.currentFrame % this.framesCount;
            if (frameIndex != this.currentFrame)
            {
                this.currentFrame = frameIndex;
                this.sprite.showFrame(frameIndex);
            }
        }
    }
    private void Awake()
    {
        this.sprite = base.GetComponent<TPSprite>();
        this.Refresh();
    }
    private void Update()
    {
        if (this.framesCount > 0)
        {
            int frameIndex;
            if (this.looped)
            {
                // Example: frame 7.6 with 5 frames gives (int)7.6 = 7, and 7 % 5 = 2.
                frameIndex = (int)this.frame % this.framesCount;
            }
            else
            {
                // Example: frame 7.6 with 5 frames is clamped to index 4.
                frameIndex = Mathf.Clamp((int)this.frame, 0, this.framesCount - 1);
            }
            // showFrame is called only when the index changes.
            if (frameIndex != this.currentFrame)
            {
                this.currentFrame = frameIndex;
                this.sprite.showFrame(frameIndex);
            }
        }
    }

    public float frame;
    public bool looped;
    private TPSprite sprite;
    private int currentFrame;
    private int framesCount;
}
