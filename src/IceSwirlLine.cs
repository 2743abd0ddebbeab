/*
 * Keeps an ordered chain of pooled swirl nodes and draws it with a LineRenderer whose points
 * follow the node transforms every frame. The manager grows one line through AddToMainLine. When a
 * breakable joint inside the chain snaps, LineJointBreak moves the front part of the list onto a
 * fresh pooled line. Nodes report their own removal through NodeRemoved, and a line that loses its
 * last node returns to the line pool. Deactivate hands all remaining nodes back to the node pool
 * and clears their owner.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class IceSwirlLine : MonoBehaviour, IPoolable
{
    public List<IceSwirlNode> m_iceSwirlNodes = new List<IceSwirlNode>();
    public GameObject m_gameObject;
    public LineRenderer m_lineRenderer;
    public ShaderBuddyRecolorR shaderBuddyRecolorR;
    /// <summary>
    /// Scratch buffer for LineRenderer points. While it is null, Update draws nothing, so Activate
    /// allocates it even at length zero.
    /// </summary>
    private Vector3[] _lineRenderPositions;

    private void Awake()
    {
        m_gameObject = gameObject;
    }

    public void Activate()
    {
        m_iceSwirlNodes.Clear();
        m_gameObject.SetActive(true);
        // The list was just cleared, so this makes an empty but non-null buffer, which switches on
        // the per-frame redraw in Update.
        _lineRenderPositions = new Vector3[m_iceSwirlNodes.Count];
        m_lineRenderer.positionCount = 0;

        // Colours come from the manager's static current level, so a line takes on the colours of
        // whatever level is active when it is activated.
        shaderBuddyRecolorR.color = IceSwirlManager.level.color;
        shaderBuddyRecolorR.shadingColor = IceSwirlManager.level.shadingColor;
        shaderBuddyRecolorR.ManualUpdate();
    }

    public void Deactivate()
    {
        for (int i = 0; i < m_iceSwirlNodes.Count; i++)
        {
            // Clearing the owner first means IceSwirlNode.Deactivate, if it runs for this node,
            // skips NodeRemoved, which would otherwise edit this list during the loop.
            m_iceSwirlNodes[i].m_owner = null;
            IceSwirlManager.instance.m_swirlNodePool.AddObjectToPool(m_iceSwirlNodes[i]);
        }
        m_iceSwirlNodes.Clear();
        m_gameObject.SetActive(false);
    }

  
    public void NodeRemoved(IceSwirlNode removedNode)
    {
        m_iceSwirlNodes.Remove(removedNode);
        // When the last node leaves, the line returns itself to the line pool, but it stays in the
        // manager's _swirlLines list.
        if (m_iceSwirlNodes.Count == 0)
        {
            IceSwirlManager.instance.m_swirlLinePool.AddObjectToPool(this);
        }
    }

    public void AddToMainLine(IceSwirlNode swirlNode)
    {
        swirlNode.m_owner = this;
        m_iceSwirlNodes.Add(swirlNode);
        // The buffer is rebuilt at the new length and filled from the current node positions.
        // Update then sets positionCount and refreshes the points each frame.
        _lineRenderPositions = new Vector3[m_iceSwirlNodes.Count];
        for (int i = 0; i < m_iceSwirlNodes.Count; i++)
        {
            _lineRenderPositions[i] = m_iceSwirlNodes[i].m_transform.position;
        }
        m_lineRenderer.SetPositions(_lineRenderPositions);
    }

    private void Update()
    {
        if (_lineRenderPositions != null)
        {
            // Resizes only when nodes were added or removed elsewhere, for example after
            // LineJointBreak shortened the list.
            if (_lineRenderPositions.Length != m_iceSwirlNodes.Count)
            {
                _lineRenderPositions = new Vector3[m_iceSwirlNodes.Count];
            }
            for (int i = 0; i < m_iceSwirlNodes.Count; i++)
            {
                _lineRenderPositions[i] = m_iceSwirlNodes[i].m_transform.position;
            }
            m_lineRenderer.positionCount = m_iceSwirlNodes.Count;
            m_lineRenderer.SetPositions(_lineRenderPositions);
        }
    }

    public void LineJointBreak(IceSwirlNode breakNode, Joint2D breakingJoint)
    {
        int indexOfBreakNode = m_iceSwirlNodes.IndexOf(breakNode);
        // Splits only for a break strictly inside the chain. There must be at least four nodes,
        // and the index must be at least 1 and at most Count - 3. For 10 nodes, indices 1 to 7
        // qualify; a break at 0, 8 or 9, or in a chain of three, leaves the list whole.
        bool isInDangerZone = m_iceSwirlNodes.Count > 0 && indexOfBreakNode > 0 && m_iceSwirlNodes.Count > 3 && indexOfBreakNode < m_iceSwirlNodes.Count - 2;
        bool isPoolEmpty = IceSwirlManager.instance.m_swirlLinePool.IsEmpty;
        if (isInDangerZone && !isPoolEmpty)
        {
            IceSwirlLine newLine = IceSwirlManager.instance.GetPooledLine();
            int removeCount = 0;
            // Nodes 0 through the break node move to the new line in order. For example, a break
            // at index 4 of 10 moves five nodes and leaves five here. They are added with a plain
            // list Add, so the new line's points refresh in its own Update.
            for(int i = 0; i<=indexOfBreakNode; i++)
            {
                try
                {
                    m_iceSwirlNodes[i].m_owner = newLine;
                    newLine.m_iceSwirlNodes.Add(m_iceSwirlNodes[i]);
                    removeCount++;
                }
                catch(System.ArgumentOutOfRangeException)
                {
                    
                }
            }
            // removeCount equals the number of nodes copied, so only those are dropped from the
            // front.
            if(m_iceSwirlNodes.Count != 0)
                m_iceSwirlNodes.RemoveRange(0,removeCount);
            else
                UnityEngine.Debug.Log("oh dear");
        }
    }

    public int GetSwirlNodeCount()
    {
        return m_iceSwirlNodes.Count;
    }

    /// <summary>
    /// Returns the newest node, which is the one the manager hinges the next spawned node onto, or
    /// null for an empty line.
    /// </summary>
    public IceSwirlNode GetLastSwirlNode()
    {
        if (m_iceSwirlNodes.Count > 0)
            return m_iceSwirlNodes[m_iceSwirlNodes.Count - 1];
        else
            return null;
    }

    /// <summary>
    /// Runs only in builds that define DEBUGZ. Magenta spheres and lines mark active sticky joints
    /// and green ones mark chain joints; each line is drawn to the connected body at the node's
    /// depth.
    /// </summary>
    [Conditional("DEBUGZ")]
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        for (int i = 0; i < m_iceSwirlNodes.Count; i++)
        {
            if (m_iceSwirlNodes[i].isActiveAndEnabled && m_iceSwirlNodes[i].m_sticky != null && m_iceSwirlNodes[i].m_sticky.connectedBody != null)
            {
                Gizmos.DrawSphere(m_iceSwirlNodes[i].m_transform.position, 0.1f);
                Vector2 anchorPosition = m_iceSwirlNodes[i].m_sticky.connectedBody.position;
                Gizmos.DrawLine(m_iceSwirlNodes[i].m_transform.position, new Vector3(anchorPosition.x, anchorPosition.y, m_iceSwirlNodes[i].m_transform.position.z));
            }
        }

        Gizmos.color = Color.green;
        for (int i = 0; i < m_iceSwirlNodes.Count; i++)
        {
            if (m_iceSwirlNodes[i].isActiveAndEnabled)
            {
                Gizmos.DrawSphere(m_iceSwirlNodes[i].m_transform.position, 0.05f);
                if (m_iceSwirlNodes[i].m_joint != null && m_iceSwirlNodes[i].m_joint.connectedBody != null)
                {
                    Vector2 anchorPosition = m_iceSwirlNodes[i].m_joint.connectedBody.position;
                    Gizmos.DrawLine(m_iceSwirlNodes[i].m_transform.position, new Vector3(anchorPosition.x, anchorPosition.y, m_iceSwirlNodes[i].m_transform.position.z));
                }
            }
        }
    }
}
