/*
 * Reorders figure views inside the main canvas view to match the manager's object order. The
 * manager's objects are collected into a list, reversed when TopIsLast is false, and each figure's
 * view is added to the main view in that order. The object meant to be on top is added last. When
 * the main view is missing, nothing happens, and objects without an SCUIElement figure or a figure
 * view are skipped.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Group;
using ScanCanvas.SCUIElements;
using System;
using System.Collections.Generic;

namespace ScanCanvas.Figure
{
    public class FigureZIndexSetter : IFigureZIndexSetter
    {
        public FigureZIndexSetter() { }

        public void SetAllObjects(IManager manager)
        {
            SCLMainView mainView = GetMainView(manager);
            if (mainView == null)
            {
                return;
            }
            foreach (IScanCanvasObject obj in GetAllObjects(manager))
            {
                SCUIElement element = obj?.GetFigure() as SCUIElement;
                if (element == null)
                {
                    continue;
                }
                var figView = element.FigureView;
                if (figView != null)
                {
                    mainView.AddSubview(figView);
                }
            }
        }

        List<IScanCanvasObject> GetAllObjects(IManager manager)
        {
            var list = new List<IScanCanvasObject>();
            manager.GetAllObjects(obj =>
            {
                list.Add(obj);
            });
            if (!manager.TopIsLast)   /// Note: Mac is reversed
            {
                list.Reverse();
            }
            return list;
        }

        SCLMainView GetMainView(IManager manager)
        {
            if (manager == null)
            {
                return null;
            }
            return manager.CanvasManager?.CanvasView?.GetContainer<SCLMainView>();
        }
    }
}
