/*
 * Cycles a UI Image through a sprite array at frameRate frames per second, driven by accumulated
 * frame time.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlipbookAnimation : MonoBehaviour
{
    public float frameRate = 10f; // Adjust FPS
    public Image targetImage; // The UI Image to update
    public Sprite[] frames;   // All flipbook frames

    private int currentFrame = 0;
    private float timer = 0f;

    void Update()
    {
        if (frames.Length == 0) return;

        timer += Time.deltaTime;
        if (timer >= 1f / frameRate)
        {
            // Subtracting keeps the leftover time, yet at most one frame advances per Update: at
            // 10 fps a 0.25 s hitch advances one frame and carries 0.15 s over.
            timer -= 1f / frameRate;
            currentFrame = (currentFrame + 1) % frames.Length;
            targetImage.sprite = frames[currentFrame];
        }
    }
}
