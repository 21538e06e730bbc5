/*
 * Walks a tree forward in depth-first pre-order: it yields the given node, then its later siblings
 * and the later siblings of its ancestors, with each node's children coming right after that node.
 * When visibility is required, the children of collapsed nodes are skipped.
 */
using System.Collections;
using System.Collections.Generic;

namespace PandA.Controls.TreeList
{
    class ForwardNodeEnumerator : IEnumerator<Node>
    {
        private readonly Node m_firstNode;
        private Node m_current;
        private readonly bool m_visible;

        public ForwardNodeEnumerator(Node firstNode, bool mustBeVisible)
        {
            this.m_firstNode = firstNode;
            this.m_visible = mustBeVisible;
        }

        public Node Current
        {
            get { return m_current; }
        }

        public void Dispose()
        {
        }

        object IEnumerator.Current
        {
            get { return this.m_current; }
        }

        public bool MoveNext()
        {
            // No nodes
            if (m_firstNode == null)
            {
                return false;
            }
            else if (m_current == null)
            {
                m_current = m_firstNode;
                return true;
            }

            // Check for children
            if (m_current.HasChildren == true && m_current.Nodes.FirstNode != null && (m_visible == false || m_current.Expanded == true))
            {
                // Children come first. With m_visible set, a collapsed node's children are passed
                // over. For A(B, C) followed by D, with A collapsed, the order is A, D instead of
                // A, B, C, D.
                m_current = m_current.Nodes.FirstNode;
            }
            else if (m_current.NextSibling != null)
            {

                m_current = m_current.NextSibling;
            }
            else
            {
                // With no next sibling, climb until an ancestor has one. Reaching the root without
                // finding one ends the walk.
                while (m_current.Parent != null && m_current.Parent.NextSibling == null)
                {
                    m_current = m_current.Parent;
                }

                if (m_current.Parent != null && m_current.Parent.NextSibling != null)
                {
                    m_current = m_current.Parent.NextSibling;
                }
                else
                {
                    m_current = null;
                    return false;
                }
            }

            return true;
        }

        public void Reset()
        {
            m_current = null;
        }
    }
}
