/*
 * Tracks nested chromatogram state scopes. BeginScope pushes a state and makes it current;
 * EndScope pops it, checks it matches, and restores the enclosing state or Initialized when no
 * scope remains.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation
{
    internal class ChromatogramStateStack
    {
        private readonly System.Collections.Generic.Stack<ChromatogramState> m_ScopeStack = new System.Collections.Generic.Stack<ChromatogramState>();
        private ChromatogramState m_CurrentState;

        public ChromatogramState CurrentState
        {
            get
            {
                return this.m_CurrentState;
            }
        }

        internal void BeginScope(ChromatogramState state)
        {
            if (state == ChromatogramState.Initialized)
            {
                throw new System.ArgumentException("state must not be 'Initialized'", "state");
            }
            this.m_CurrentState = state;
            this.m_ScopeStack.Push(state);
        }

        /// <summary>
        /// Calling this with no open scope throws InvalidOperationException from Stack.Pop.
        /// </summary>
        internal bool EndScope(ChromatogramState state)
        {
            ChromatogramState popped = this.m_ScopeStack.Pop();
            if (state != popped)
            {
                throw new System.InvalidOperationException("wrong state popped of ChromatogramStateStack");
            }
            if (this.m_ScopeStack.Count > 0)
            {
                this.m_CurrentState = this.m_ScopeStack.Peek();
            }
            else
            {
                this.m_CurrentState = ChromatogramState.Initialized;
            }
            // True only when leaving the outermost Updating scope. For example, ending another
            // state nested inside Updating returns false, while ending that Updating scope
            // afterwards returns true.
            return popped == ChromatogramState.Updating && this.m_CurrentState != ChromatogramState.Updating;
        }
    }
}
