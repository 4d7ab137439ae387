/*
 * Shifts this renderer's main texture to a random quarter-step offset on Start and again after
 * each click.
 */
using UnityEngine;

namespace tools.test
{
public class RandMatOffset : MonoBehaviour
{

    private Material _material;
    /// <summary>
    /// Renderer.material gives this renderer its own material instance, so other objects that use
    /// the same asset are not shifted.
    /// </summary>
    private Material Mat => _material ??= GetComponent<Renderer>().material;

    private void Start()
    {
        SetRandOffset();
    }

    private void SetRandOffset()
    {
        const float dampen = 0.25f;
        // Range(0, 4) returns 0 to 3, so each axis gets an offset of 0, 0.25, 0.5 or 0.75.
        Mat.SetTextureOffset("_MainTex", 
            new Vector2(Random.Range(0, 4) * dampen, Random.Range(0, 4) * dampen));
        GetComponent<Renderer>().sharedMaterial = Mat;
    }

    private void OnMouseUp()
    {
        SetRandOffset();
    }
}
}
