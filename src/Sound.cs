/// <summary>
/// Plays a sound effect by clip name through the SoundManager.
/// </summary>
public static class Sound
{
    public static void Play(string name, float volume = 1f, float pitch = 1f, bool loop = false)
    {
        SoundManager.Instance.Play(name, volume, pitch, loop);
    }
}
