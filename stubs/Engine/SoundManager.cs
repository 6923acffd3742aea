// Stand-in for the game's SoundManager plug-in: plays nothing; keeps the last one-shot and the playing sound's names.
public class SoundManager
{
    static SoundManager s_pSingleton;
    public static SoundManager GetSingleton() { return s_pSingleton ?? (s_pSingleton = new SoundManager()); }

    public string lastShot { get; private set; }
    public string playing { get; private set; }

    public void PlayShot(string name) { lastShot = name; }
    public void Play(string name, bool loop) { playing = name; }
    public void Stop(string name) { if (playing == name) playing = null; }
}
