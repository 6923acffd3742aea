// Stand-in for the game's SoundManager plug-in: plays nothing.
public class SoundManager
{
    static SoundManager s_pSingleton;
    public static SoundManager GetSingleton() { return s_pSingleton ?? (s_pSingleton = new SoundManager()); }

    public void PlayShot(string name) { }
    public void Play(string name, bool loop) { }
    public void Stop(string name) { }
}
