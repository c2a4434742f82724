/*
 * Builds two static lookups keyed by name from the clips and textures set in the Inspector, so
 * other code can fetch assets by name. OnDestroy empties both.
 */
using UnityEngine;

using System.Collections.Generic;

public class PublicResPool : MonoBehaviour {

    public AudioClip[] totalSounds;
    public Texture2D[] totalTextures;

    public static Dictionary<string, AudioClip> totalSoundsDic = new Dictionary<string, AudioClip>();
    public static Dictionary<string, Texture2D> totalTexture2DsDic = new Dictionary<string, Texture2D>();
    void Awake()
    {
        if (totalSounds.Length > 0)
        {
            for (int i = 0; i < totalSounds.Length; i++)
            {
                // A later asset whose name is already a key is skipped, so the first one wins; a
                // null entry throws.
                if (!totalSoundsDic.ContainsKey(totalSounds[i].name))
                {
                    totalSoundsDic.Add(totalSounds[i].name, totalSounds[i]);
                }
            }
        }

        if (totalTextures.Length > 0)
        {
            for (int i = 0; i < totalTextures.Length; i++)
            {if (!totalTexture2DsDic.ContainsKey(totalTextures[i].name))
                {
                    totalTexture2DsDic.Add(totalTextures[i].name, totalTextures[i]);
                }
            }
        }
    }

    void OnLoadComplete()
    {
        print("totalSoundsDic" + totalSoundsDic.Count);
        print("totalTexture2DsDic" + totalTexture2DsDic.Count);
    }

    void OnDestroy()
    {
        totalSoundsDic.Clear();
        totalTexture2DsDic.Clear();
    }
}
