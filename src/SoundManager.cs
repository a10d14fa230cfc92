using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Holds the game's sound clips, named in the shipped file Resources/sounds; the first eight are
/// the confirm notes a joined flow plays. Made on first use and kept across scene loads.
/// </summary>
public class SoundManager : PriveLio.SingletonMonoBehaviour<SoundManager>
{
    class ClipTable
    {
        public List<string> clips = new List<string>();
    }

    public AudioClip[] clips;

    private AudioSource source;

    void Awake()
    {
        Load();
    }

    private void Load()
    {
        TextAsset asset = Resources.Load<TextAsset>("sounds");
        ClipTable table = (asset == null) ? new ClipTable() : JsonConvert.DeserializeObject<ClipTable>(asset.text);
        clips = new AudioClip[table.clips.Count];
        for (int i = 0; i < clips.Length; i++)
        {
            clips[i] = new AudioClip();
            clips[i].name = table.clips[i];
        }
        source = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// A clip the table does not name is reported and not played.
    /// </summary>
    public void Play(string name, float volume, float pitch, bool loop)
    {
        AudioClip clip = System.Array.Find(clips, c => c.name == name);
        if (clip == null)
        {
            Debug.LogWarning("Sound: no clip named " + name);
            return;
        }

        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.loop = loop;
        source.Play();
    }
}
