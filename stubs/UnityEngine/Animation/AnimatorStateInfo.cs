// Stand-in for the Unity engine's AnimatorStateInfo (UnityEngine): the values of an Animator stand-in's state on a layer.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_Name, m_Tag;
        internal float m_NormalizedTime, m_Length;
        internal bool m_Loop;

        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        public int nameHash { get { return m_FullPath; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public bool loop { get { return m_Loop; } }

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return m_Name != 0 && (h == m_FullPath || h == m_Name);
        }
        public bool IsTag(string tag) { return m_Name != 0 && Animator.StringToHash(tag) == m_Tag; }
    }
}
