// Stand-in for the Unity engine's 2D contact data (UnityEngine): Collision2D, ContactPoint2D and RaycastHit2D, built
// by the stand-in's queries and by Physics2D.SendCollision*2D (stand-in only).
namespace UnityEngine
{
    public class Collision2D
    {
        internal Collider2D m_Collider, m_OtherCollider;
        internal Vector2 m_RelativeVelocity;
        internal ContactPoint2D[] m_Contacts = new ContactPoint2D[0];

        public Collider2D collider { get { return m_Collider; } }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public GameObject gameObject { get { Rigidbody2D rb = rigidbody; return rb != null ? rb.gameObject : m_Collider?.gameObject; } }
        public Transform transform { get { return gameObject?.transform; } }
        public ContactPoint2D[] contacts { get { return (ContactPoint2D[])m_Contacts.Clone(); } }
    }

    public struct ContactPoint2D
    {
        internal Vector2 m_Point, m_Normal, m_RelativeVelocity;
        internal Collider2D m_Collider, m_OtherCollider;

        public Vector2 normal { get { return m_Normal; } }
        public Collider2D collider { get { return m_Collider; } }
        public Collider2D otherCollider { get { return m_OtherCollider; } }
    }

    public struct RaycastHit2D
    {
        internal Vector2 m_Point, m_Normal;
        internal float m_Distance;
        internal Collider2D m_Collider;

        public Vector2 point { get { return m_Point; } set { m_Point = value; } }
        public Collider2D collider { get { return m_Collider; } }
    }
}
