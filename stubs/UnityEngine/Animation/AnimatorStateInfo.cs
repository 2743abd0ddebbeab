// Stand-in for the Unity engine's AnimatorStateInfo (UnityEngine): the values of an Animator stand-in's state on a layer.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_Name, m_Tag;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return m_Name != 0 && (h == m_FullPath || h == m_Name);
        }
        public bool IsTag(string tag) { return m_Name != 0 && Animator.StringToHash(tag) == m_Tag; }
    }
}
