/*
 * Base class for graph edits that run only when every guard predicate passes. TryExecute checks
 * Conditions in order and stops at the first false, and then nothing runs. Execute can also be
 * called directly, skipping the guards. It saves undo state, lets the subclass Perform change the
 * graph, then has the canvas recalculate tag clustering and reload folders. Subclasses must assign
 * Graphite before executing.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using Graphite.Managers;

#endregion

namespace Graphite.Operations
{
    /// <summary>
    ///   Base class for graph operations that run only when all their conditions hold
    /// </summary>
    public abstract class AbstractOperation
    {

        protected List<Func<bool>> Conditions = new List<Func<bool>>();

        protected OperationParameters parameters;
        public void TryExecute()
        {
            bool allowExecution = true;

            foreach (var condition in this.Conditions)
            {
                if (!condition())
                {
                    allowExecution = false;
                    break;
                }
            }
            if (allowExecution)
                this.Execute();
        }
        public void Execute()
        {
            // The snapshot is taken before Perform, so the saved state is the graph as it was
            // before this change.
            Managers.Singleton<UndoRedoManager>.Instance.SaveState();
            Perform();

            this.Graphite.RecalculateTagClustering();
            this.Graphite.ReloadFolders();
        }

        protected abstract bool Perform();



        GraphCanvas go;
        protected GraphCanvas Graphite
        {
            get { return this.go; }
            set { this.go = value; }
        }


        protected virtual double AddedNodesCount() { return 0; }


        /// <summary>
        /// Adds a predicate that always returns true, so on its own it never blocks TryExecute.
        /// </summary>
        protected void CreateConditions()
        {
            Conditions.Add(() =>
            {
                bool allow = true;             
                return allow;
            });

        }


        protected void AddCondition(Func<bool> func)
        {
            Conditions.Add(func);
        }
    }
}
