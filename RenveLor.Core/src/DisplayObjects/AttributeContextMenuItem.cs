/*
 * Context menu entry whose check mark comes from a predicate applied to the layer object it
 * currently targets. TargetObject must be set before IsChecked is read.
 */
using System;
using System.Windows.Input;
using TORMENEX.Core.Interface;

namespace RenveLor.Core.DisplayObjects
{
    public class AttributeContextMenuItem: ContextMenuItem
    {
        Func<LayerDisplayObject, bool> getCheckedFunc;

        public AttributeContextMenuItem(string name, ICommand command, Func<LayerDisplayObject, bool> getCheckedFunc) : base(name, command)
        {
            this.getCheckedFunc = getCheckedFunc;
        }

        public LayerDisplayObject TargetObject { get; set; }

        /// <summary>
        /// The entry is unchecked when either the target or the predicate is null, so the predicate
        /// never receives a null layer.
        /// </summary>
        public override bool IsChecked => this.TargetObject != null && this.getCheckedFunc != null && this.getCheckedFunc(this.TargetObject);
    }
}
