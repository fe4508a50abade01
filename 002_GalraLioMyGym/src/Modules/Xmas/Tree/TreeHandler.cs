/*
 * Base class for the tree's state handlers. Each subclass defines the tap action, the overhead
 * icon and whether the tree jumps. TreeView fills in the view, logic, window signal and icon after
 * the handler is created.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.Modules.Xmas.Logic;

namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    public abstract class TreeHandler : IEquatable<TreeHandler>
    {
        public TreeView TreeView { get; set; }

        public OverheadUIIcon Icon { get; set; }

        public WindowWithOptionsRequest WindowRequestSignal { get; set; }

        public abstract void TapOnTree();

        public virtual bool TreeShouldJump => false;
        public abstract XmasTreeIcon OverheadIconType { get; }

        public IXmasLogic XmasLogic { get; set; }

        #region Equtible boilerplate

        /// <summary>
        /// Equality depends on the concrete type alone, so two instances of the same handler class
        /// are equal. TreeView relies on this to skip rebuilding when the state hasn't changed.
        /// </summary>
        public bool Equals(TreeHandler other)
        {
            return other != null && other.GetType() == GetType();
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((TreeHandler)obj);
        }

        /// <summary>
        /// Hashing by type keeps GetHashCode consistent with that type-only equality.
        /// </summary>
        public override int GetHashCode()
        {
            return GetType().GetHashCode();
        }

        #endregion
    }
}
