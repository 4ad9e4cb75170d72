/*
 * Plays a sprite sequence loaded from a Resources folder on this object's SpriteRenderer, moving
 * on one sprite every spritePerFrame frames. Enabling the component restarts it from the first
 * sprite, and disabling resets it to that sprite and stops. After the last sprite it raises
 * OnAnimationCompleted. It then wraps to the start if loop is set, or otherwise holds on the last
 * sprite, and destroys the object if destroyOnEnd is set.
 */
using UnityEngine;

public class SpriteAnimation : MonoBehaviour
{
    public string filePath;
    public Sprite[] sprites;
    public bool destroyOnEnd;

    public int spritePerFrame = 6;
    public bool loop = true;
    public bool isAnimationStopped = true;

    private int index;
    private SpriteRenderer spriteRenderer;
    private int frame;

    public System.Action OnAnimationCompleted;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Replaces any sprites set in the Inspector with everything found under filePath.
        sprites = Resources.LoadAll<Sprite>(filePath);
    }

    private void OnEnable()
    {
        StartAnimation();
    }
    private void OnDisable()
    {
        StopAnimation();
    }

    void Update()
    {
        if (!isAnimationStopped)
        {
            // Once index reaches the end without looping, Update returns here and the last sprite
            // stays shown; an empty sprite list also always returns here.
            if ((!loop && index == sprites.Length) || index == sprites.Length)
                return;

            frame++;
            // Example: with 6 at a steady 60 fps, the sprite changes 10 times a second.
            if (frame < spritePerFrame) return;

            spriteRenderer.sprite = sprites[index];
            frame = 0;
            index++;

            if (index >= sprites.Length)
            {
                OnAnimationCompleted?.Invoke();
                if (loop)
                    index = 0;

                if (destroyOnEnd)
                    Destroy(gameObject);
            }
        }
    }

    public void StartAnimation()
    {
        index = 0;
        frame = 0;
        if (index < sprites.Length)
            spriteRenderer.sprite = sprites[index];
        isAnimationStopped = false;
    }
    public void StopAnimation()
    {
        index = 0;
        frame = 0;
        if (index < sprites.Length)
            spriteRenderer.sprite = sprites[index];
        isAnimationStopped = true;
    }
}
