/*
 * Scrolls the first material's base and emissive maps diagonally in opposite directions each frame
 * while pulsing their tiling.
 */
using UnityEngine;

public class Flow : MonoBehaviour
{
    void Update()
    {
        // Offset advances 1/6000 per frame (one tile per 6000 frames), so the speed follows the
        // frame rate.
        GetComponent<MeshRenderer>().materials[0].SetTextureOffset("_BaseColorMap", new Vector2(Time.frameCount / 6000f, Time.frameCount / 6000f));
        // Sine plus 2 keeps the tiling between 1 and 3.
        GetComponent<MeshRenderer>().materials[0].SetTextureScale("_BaseColorMap", new Vector2(Mathf.Sin(Time.frameCount / 600f) + 2, Mathf.Sin(Time.frameCount / 600f) + 2));
        
        GetComponent<MeshRenderer>().materials[0].SetTextureOffset("_EmissiveColorMap", new Vector2(-Time.frameCount / 6000f, -Time.frameCount / 6000f));
        GetComponent<MeshRenderer>().materials[0].SetTextureScale("_EmissiveColorMap", new Vector2(Mathf.Cos(Time.frameCount / 600f) + 2f, Mathf.Cos(Time.frameCount / 600f) + 2f));
    }
}
