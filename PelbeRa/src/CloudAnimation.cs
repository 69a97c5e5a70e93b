/*
 * Slides the cloud material's _CloudTex offset a tiny step left every frame, and sets it back to
 * zero on destroy.
 */
using UnityEngine;

public class CloudAnimation : MonoBehaviour
{
    public Material Clouds;
    private Vector2 Offset;

    // Update is called once per frame
    void Update()
    {
        Offset.x -= 0.000005f;
        Clouds.SetTextureOffset("_CloudTex", Offset);
    }

    void OnDestroy()
    { 
        Offset.x = 0;
        Clouds.SetTextureOffset("_CloudTex", Offset);
    }
}
