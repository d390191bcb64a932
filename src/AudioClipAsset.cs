/*
 * Asset pairing an audio clip with a playback volume from 0 to 1.
 */
using UnityEngine;

[CreateAssetMenu]
public class AudioClipAsset : ScriptableObject
{
    public AudioClip AudioClip;

    [Range(0,1)]
    public float Volume = 1;
}
