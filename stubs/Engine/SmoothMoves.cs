// Stand-in for SmoothMoves (bone animation plug-in): BoneAnimation keeps the clip played (what `show` prints) and
// whether it plays; nothing is drawn, but it has a Renderer on its object, as the plug-in's mesh does (a disabled one
// hides the clip from `show`).
using UnityEngine;

namespace SmoothMoves
{
    public class BoneAnimation : MonoBehaviour
    {
        public bool playAutomatically = true;
        string m_strClip = "default";
        bool m_isPlaying;

        public string clip { get { return m_strClip; } }
        public bool isPlaying { get { return m_isPlaying; } }

        public void Play() { m_isPlaying = true; }
        public void Play(string animation) { m_strClip = animation; m_isPlaying = true; }
        public void Stop(string animation) { if (animation == m_strClip) m_isPlaying = false; }
        public void Rewind() { }
        public void Rewind(string animation) { }

        void Awake() { GetComponent<Renderer>(); }
        internal override string Describe() { return m_isPlaying && GetComponent<Renderer>().enabled ? "playing " + m_strClip : null; }
    }
}
