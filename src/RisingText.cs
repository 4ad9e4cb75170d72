/*
 * Floats a TextMeshPro label upward while fading the alpha of its face and outline, then
 * deactivates it so Setup can show it again.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshPro))]
public class RisingText : MonoBehaviour
{
    /// <summary>
    /// Alpha counts down on the 0–255 byte scale, not 0–1.
    /// </summary>
    float alpha;
    float duration;
    float speed;

    /// <summary>
    /// The fade starts from the colour's own alpha byte, so a colour with alpha 128 fades out in
    /// about half the time of one with alpha 255.
    /// </summary>
    public void Setup(string text, float duration, float speed, Color32 color)
    {
        gameObject.GetComponent<TextMeshPro>().faceColor = color;
        this.alpha = color.a;
        this.duration = duration;
        this.speed = speed;
        gameObject.SetActive(true);
        this.gameObject.GetComponent<TextMeshPro>().text = text;
    }

    private void Awake()
    {
        alpha = 255;
        duration = 5f;
        speed = 6f;
    }

    void Update()
    {
        Vector3 pos = transform.position;
        // Rises at speed/10 units per second; the default of 6 gives 0.6 units per second.
        pos.y += (speed / 10f) * Time.deltaTime;
        transform.position = pos;
        // Alpha falls by 1000/duration each second; with the defaults, 255 drops at 200 per second
        // and reaches zero after about 1.3 s.
        alpha -= (1000f * Time.deltaTime) / duration;
        Color32 faceColor = GetComponent<TextMeshPro>().faceColor;
        faceColor.a = (byte)alpha;
        gameObject.GetComponent<TextMeshPro>().faceColor = faceColor;

        Color32 outlineColor = GetComponent<TextMeshPro>().outlineColor;
        outlineColor.a = (byte)alpha;
        gameObject.GetComponent<TextMeshPro>().outlineColor = outlineColor;

        if (alpha <= 0f)
        {
            gameObject.SetActive(false);
        }
    }

    public void DisableGameObject()
    {
        gameObject.SetActive(false);
    }
}
