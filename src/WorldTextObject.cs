/*
 * Spawns a TextMesh at a world point that rises one unit a second, or stays still when rise is
 * false, and removes it after the given number of seconds.
 */
using UnityEngine;

/// <summary>
/// A text shown in the world for a while, rising unless told not to
/// </summary>
public class WorldTextObject : MonoBehaviour
{
    float riseSpeed;

    /// <summary>
    /// Same as the colored overload, with the text in white.
    /// </summary>
    public static void ShowText(string text, Vector3 position, float duration, bool rise = true)
    {
        ShowText(text, position, Color.white, duration, rise);
    }

    public static void ShowText(string text, Vector3 position, Color color, float duration, bool rise = true)
    {
        GameObject go = new GameObject("WorldText");
        go.transform.position = position;
        TextMesh mesh = go.AddComponent<TextMesh>();
        mesh.color = color;
        mesh.text = text;
        go.AddComponent<WorldTextObject>().riseSpeed = rise ? 1.0f : 0.0f;
        Destroy(go, duration);
    }

    void Update()
    {
        transform.position += Vector3.up * riseSpeed * Time.deltaTime;
    }
}
