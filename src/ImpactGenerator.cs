using UnityEngine;

/// <summary>
/// Holds the backboard crack textures.
/// </summary>
public class ImpactGenerator : MonoBehaviour
{
    private static ImpactGenerator instance { get; set; }

    public Texture[] _textures;

    void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate(this);
            return;
        }

        instance = this;
    }

    public static Texture GetRandomTexture()
    {
        // This needs an awoken instance and a non-empty _textures. On an empty array Range(0, 0)
        // gives 0, and indexing with it throws.
        return instance._textures[Random.Range(0, instance._textures.Length)];
    }
}
