// Stand-in for IxroNix's UIGenericRootStateMachine (a root UI singleton that shows the panels registered for its current state).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxroNix
{
    public abstract class UIGenericRootStateMachine<TRoot, TState> : PrefabSingletonBehaviour<TRoot>
        where TRoot : UIGenericRootStateMachine<TRoot, TState>
        where TState : struct, Enum
    {
        private List<UIGenericPanel> panels = new List<UIGenericPanel>();
        private Dictionary<UIGenericPanel, HashSet<TState>> panelStates = new Dictionary<UIGenericPanel, HashSet<TState>>();

        public TState CurrentState { get; private set; }

        protected override void Init()
        {
            base.Init();
            // Fresh tables, so a copy made from a prefab never shares the prefab's.
            panels = new List<UIGenericPanel>();
            panelStates = new Dictionary<UIGenericPanel, HashSet<TState>>();
        }

        /// <summary>Ties a panel to the states it shows in; the panel is hidden at once.</summary>
        protected void RegisterState(UIGenericPanel panel, params TState[] states)
        {
            if (panel == null)
            {
                Debug.LogWarning(GetType().Name + ": RegisterState was given no panel");
                return;
            }
            if (!panelStates.TryGetValue(panel, out HashSet<TState> set))
            {
                set = new HashSet<TState>();
                panelStates.Add(panel, set);
                panels.Add(panel);
            }
            set.UnionWith(states);
            panel.SetActiveInstant(false);
        }

        /// <summary>Hides the registered panels not tied to the state, shows those that are, then calls EnterState.</summary>
        public void SetState(TState state)
        {
            foreach (UIGenericPanel panel in panels)
            {
                if (panel != null && !panelStates[panel].Contains(state))
                {
                    panel.SetActive(false);
                }
            }
            foreach (UIGenericPanel panel in panels)
            {
                if (panel != null && panelStates[panel].Contains(state))
                {
                    panel.SetActive(true);
                }
            }
            CurrentState = state;
            EnterState(state);
        }

        protected virtual void EnterState(TState state)
        {
        }
    }
}
