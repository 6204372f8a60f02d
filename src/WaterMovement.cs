/*
 * Scrolls the texture of a water material and pulses its tint every frame.
 */
using UnityEngine;

public class WaterMovement : MonoBehaviour
{
    Material mat;

    public Vector3 speed;
    Vector3 offset;

    float animAlpha;

    Color defaultCol;
    public Color minColor;

    // Use this for initialization
    void Start()
    {
        // Renderer.material returns this renderer's own instance, so the changes below affect only
        // this object.
        mat = GetComponent<Renderer>().material;
        GetComponent<Renderer>().material = mat;

        defaultCol = mat.color;
    }

    // Update is called once per frame
    void Update()
    {
        mat.SetTextureOffset("_MainTex", offset);

        // The offset advances by a tenth of speed per second. Only x and y reach the texture,
        // while speed.z sets the tint's pulse rate.
        offset += speed * Time.deltaTime * 0.1f;

        // Color.Lerp clamps its factor, so during the negative half of the sine the color stays at
        // its default.
        mat.SetColor("_Color", Color.Lerp(defaultCol, minColor, Mathf.Sin(Time.time * speed.z)));
    }

}
