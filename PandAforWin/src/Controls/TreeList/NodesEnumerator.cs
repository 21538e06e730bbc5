/*
 * Yields a node and then each of its following siblings in turn, without descending into children;
 * a null first node yields nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PandA.Controls.TreeList
{
    class NodesEnumerator : IEnumerator<Node>
    {
        private readonly Node m_firstNode;
        private Node m_current;

        public Node Current
        {
            get { return m_current; }
        }

        object IEnumerator.Current
        {
            get { return this.m_current; }
        }

        public NodesEnumerator(Node firstNode)
        {
            this.m_firstNode = firstNode;
        }

        public bool MoveNext()
        {
            if (m_firstNode == null)
            {
                return false;
            }

            // The first call starts at m_firstNode and later calls step to NextSibling; once that
            // is null, MoveNext reports false.
            if (m_current == null)
            {
                m_current = m_firstNode;
            }
            else
            {
                m_current = m_current.NextSibling;
            }

            return (m_current != null);
        }

        public void Reset()
        {
            m_current = null;
        }
        private bool disposed = false;

        /// <summary>
        /// The enumerator holds no resources, so disposing only records that it happened.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
