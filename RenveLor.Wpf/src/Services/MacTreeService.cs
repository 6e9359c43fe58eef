/*
 * Implements IMacTreeService with empty members: every add-child, add-sibling and remove call, for
 * one object or a list, returns without changing anything or raising an error.
 */
using TORMENEX.Core.Model;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Services;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace RenveLor.Wpf.Services
{
    public class MacTreeService : IMacTreeService
    {
        public void AddChild(LayerDisplayObject addedObject, LayerDisplayObject targetContainer, ItemInsertionPoint itemInsertionPoint)
        {
        }

        public void AddSibling(LayerDisplayObject addedObject, LayerDisplayObject target, ItemInsertionPosition isInsertAfter)
        {
        }

        public void Remove(LayerDisplayObject removedObject)
        {
        }

        public void AddChildren(IList<LayerDisplayObject> addedObjects, LayerDisplayObject targetContainer, ItemInsertionPoint itemInsertionPoint)
        {
        }

        public void AddSiblings(IList<LayerDisplayObject> addedObjects, LayerDisplayObject target, ItemInsertionPosition isInsertAfter)
        {
        }

        public void Remove(IList<LayerDisplayObject> removedObjects)
        {
        }
    }
}
