/*
 * A pooled physics node of the swirl chain with two hinge joints. m_joint links it to the node
 * spawned after it, and m_sticky glues it to another node it touches. Deactivate unhooks every
 * node that points at it, releases any cone joint, tells its owner line, and rebuilds both joints
 * in a clean disabled state. WeakenJoints lowers break forces once the node is nearly at rest, and
 * a breaking line joint makes the owner line split.
 */
using System;
using UnityEngine;

public class IceSwirlNode : MonoBehaviour, IPoolable
{
    public GameObject m_gameObject;
    public Transform m_transform;
    public Rigidbody2D m_rigidbody2D;

    public HingeJoint2D m_joint;
    public HingeJoint2D m_sticky;
    /// <summary>
    /// These are the nodes whose joint or sticky targets this node. They are used to detach those
    /// nodes when this one is pooled.
    /// </summary>
    public IceSwirlNode m_jointConnectingNode;
    public IceSwirlNode m_stickyConnectingNode;
    public IceSwirlLine m_owner;
    /// <summary>
    /// Set by the manager on alternate links; only joints flagged this way are weakened.
    /// </summary>
    public bool isBreakableJoint = false;
    public bool isJointWeakened = false;
    public bool isStickyWeakened = false;
    public const float jointBreakForceWeakened = 25f;
    /// <summary>
    /// The sticky starts at 320 and drops to 20 when weakened. The line joint keeps Unity's default
    /// break force until it is weakened to 25.
    /// </summary>
    public const float stickyBreakForceInitial = 320f;
    public const float stickyBreakForceWeakened = 20f;
    public FixedJoint2D stickiedConeJoint;

    public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
    {
        m_transform.position = position;
        m_transform.rotation = rotation;
    }

    public void Activate()
    {
        m_rigidbody2D.simulated = true;
        m_gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        m_rigidbody2D.simulated = false;
        isStickyWeakened = false;
        // The other node's joint is rebuilt only if it still points at this body, so a link that
        // has already moved elsewhere is left alone.
        if (m_jointConnectingNode != null && m_jointConnectingNode.m_joint != null && m_jointConnectingNode.m_joint.connectedBody == m_rigidbody2D)
            m_jointConnectingNode.SetupLineJoint();
        if (m_stickyConnectingNode != null && m_stickyConnectingNode.m_sticky != null && m_stickyConnectingNode.m_sticky.connectedBody == m_rigidbody2D)
            m_stickyConnectingNode.SetupStickyJoint();
        if (stickiedConeJoint != null)
        {
            IceCreamCone.instance.ReleaseConeStickie(stickiedConeJoint);
            stickiedConeJoint = null;
        }
        if (m_owner != null)
        {
            // NodeRemoved may return the owner line to the pool when this was its last node.
            m_owner.NodeRemoved(this);
            m_owner = null;
        }
        // The node's own joints are recreated disabled and unconnected, ready for reuse.
        SetupLineJoint();
        SetupStickyJoint();
        m_jointConnectingNode = null;
        m_stickyConnectingNode = null;
        isStickyWeakened = false;

        m_gameObject.SetActive(false);
    }

    public void WeakenJoints()
    {
        if (isBreakableJoint && !isJointWeakened && m_joint != null)
        {
            // Weakens only near rest: squared speed under 0.4, which is speed below about 0.63
            // units per second.
            if (m_rigidbody2D.velocity.sqrMagnitude < 0.4f)
            {
                isJointWeakened = true;
                m_joint.breakForce = jointBreakForceWeakened;
            }
        }
        if (!isStickyWeakened && m_sticky != null)
        {
            if (m_rigidbody2D.velocity.sqrMagnitude < 0.4f)
            {
                isStickyWeakened = true;
                m_sticky.breakForce = stickyBreakForceWeakened;
            }
        }
    }

    /// <summary>
    /// Unity's Destroy removes the old component at frame end, so a fresh joint is added rather
    /// than reusing the old one. The new joint is disabled, swings within ±70 degrees, has no body,
    /// and clears both breakable flags; the manager enables it when linking the next node.
    /// </summary>
    private void SetupLineJoint()
    {
        if (m_joint != null)
        {
            Destroy(m_joint);
        }

        m_joint = m_gameObject.AddComponent<HingeJoint2D>();

        isBreakableJoint = false;
        isJointWeakened = false;
        m_joint.enableCollision = true;
        JointAngleLimits2D limits;
        limits = new JointAngleLimits2D();
        limits.min = -70f;
        limits.max = 70f;
        m_joint.limits = limits;
        m_joint.useLimits = true;
        m_joint.enabled = false;
        m_joint.autoConfigureConnectedAnchor = false;
        m_joint.connectedBody = null;
        m_joint.connectedAnchor = Vector2.zero;
    }

    private void SetupStickyJoint()
    {
        if (m_sticky != null)
        {
            Destroy(m_sticky);
        }

        // A fresh sticky is disabled and unconnected at the initial break force; it is enabled
        // only in OnCollisionEnter2D.
        m_sticky = m_gameObject.AddComponent<HingeJoint2D>();
        m_sticky.enableCollision = true;
        m_sticky.breakForce = stickyBreakForceInitial;
        m_sticky.enabled = false;
        m_sticky.autoConfigureConnectedAnchor = false;
        m_sticky.connectedBody = null;
        m_sticky.connectedAnchor = Vector2.zero;
    }

    /// <summary>
    /// Called by Unity when a joint on this object breaks. A broken sticky is rebuilt so the node
    /// can stick again; a broken line joint asks the owner line to split the chain here.
    /// </summary>
    private void OnJointBreak2D(Joint2D joint)
    {
        if (joint != null)
        {
            if (joint == m_sticky)
            {
                SetupStickyJoint();
            }
            else
            {
                m_owner.LineJointBreak(this, joint);
            }
        }
        else
        {
            Debug.LogError("null joint");
        }
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {

        // A node holds at most one sticky. It is filled only while disabled, and the first allowed
        // contact wins.
        if (m_sticky != null && !m_sticky.enabled)
        {
            for (int i = 0; i < collision.contacts.Length; i++)
            {
                if (collision.contacts[i].otherCollider.CompareTag("IceSwirl"))
                {
                    IceSwirlNode node = collision.collider.GetComponent<IceSwirlNode>();
                   
                    if (IsAllowNodeSticky(node))
                    {
                        m_sticky.autoConfigureConnectedAnchor = true;

                        m_sticky.connectedBody = node.m_rigidbody2D;
                        node.m_stickyConnectingNode = this;
                        m_sticky.enabled = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Nodes on the same line must be at least two places apart, so neighbours already hinged
    /// together don't also stick: indices 5 and 6 are refused, 5 and 7 accepted. Nodes with
    /// different owners may always stick; if neither node has an owner, none is allowed.
    /// </summary>
    public bool IsAllowNodeSticky(IceSwirlNode other)
    {
        bool isAlow = false;
        if ( other != null && !m_sticky.enabled)
        {
            if (m_owner == other.m_owner)
            {
                if (m_owner != null && m_owner.m_iceSwirlNodes != null)
                {
                    int distanceInList = m_owner.m_iceSwirlNodes.IndexOf(this) - m_owner.m_iceSwirlNodes.IndexOf(other);
                    if (distanceInList > 1 || distanceInList < -1)
                    {
                        isAlow = true;
                    }
                }
                else isAlow = false;
            }
            else {
                isAlow = true;
            }
            
        }
        return isAlow;
    }
}
