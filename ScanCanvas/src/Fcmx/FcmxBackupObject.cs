/*
 * Snapshots the angle and geometry of a set of canvas objects, including every member of nested
 * groups, keyed by object Id, and later writes those values back. The constructor has to run
 * before the objects change; Restore then walks the original selection, and each backup entry is
 * removed once applied, so an object reached twice, as a group member and as a selected item, is
 * restored only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;

namespace ScanCanvas.Fcmx
{
    public class RestoreData : IRestoreData
    {
        public PathSegmentCollections Figures { get; }
        public Tuple<double, double, double, double, double, double> Matrix { get; }

        public RestoreData(PathSegmentCollections figures, Tuple<double, double, double, double, double, double> matrix)
        {
            Figures = figures;
            Matrix = matrix;
        }
    }

    public class FcmxBackupFreeForm
    {
        public double Angle { get; }
        public RestoreData RestoreData { get; }
        public FcmxBackupFreeForm(IFreeForm freeForm)
        {
            Angle = freeForm.Angle;
            // Captures the figures through Clone together with the matrix values so
            // ChangeAngleAndFigures can later reapply both.
            RestoreData = new RestoreData(freeForm.Figure.Figures.Clone(), freeForm.Figure.GetMatrixValue());
        }
    }

    public class FcmxBackupGroup
    {
        public double Angle { get; }
        public IEnumerable<int> childrenId { get; }
        public FcmxBackupGroup(IGroup group)
        {
            Angle = group.Angle;
            // Select is deferred, so the Ids are read from the group's items when enumerated, not
            // at construction.
            childrenId = group.Items.Items.Select(obj => obj.Id);
        }
    }

    public class FcmxBackupObject
    {
        private Dictionary<int, FcmxBackupFreeForm> freeForms = new Dictionary<int, FcmxBackupFreeForm>();
        private Dictionary<int, FcmxBackupGroup> groups = new Dictionary<int, FcmxBackupGroup>();

        private List<IScanCanvasObject> selectedObjects = new List<IScanCanvasObject>();

        public FcmxBackupObject(ICollection<IScanCanvasObject> objects)
        {
            foreach (var obj in objects)
            {
                Add(obj);
            }
        }

        /// <summary>
        /// Recursion appends group members to selectedObjects too; an Id seen twice makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        private void Add(IScanCanvasObject obj)
        {
            selectedObjects.Add(obj);
            if (obj is IFreeForm freeForm)
            {
                freeForms.Add(freeForm.Id, new FcmxBackupFreeForm(freeForm));
            }
            else if (obj is IGroup group)
            {
                groups.Add(group.Id, new FcmxBackupGroup(group));
                foreach (var item in group.Items.Items)
                {
                    Add(item);
                }
            }
        }

        /// <summary>
        /// A second call restores nothing, since the first removes every backup entry it reaches.
        /// </summary>
        public void Restore()
        {
            foreach (var obj in selectedObjects)
            {
                Restore(obj);
            }
        }

        private void Restore(IScanCanvasObject obj)
        {
            if (freeForms.ContainsKey(obj.Id))
            {
                var freeFormInfo = freeForms[obj.Id];
                freeForms.Remove(obj.Id);
                Restore(freeFormInfo, obj as IFreeForm);
            }
            else if (groups.ContainsKey(obj.Id))
            {
                var groupInfo = groups[obj.Id];
                groups.Remove(obj.Id);
                Restore(groupInfo, obj as IGroup);
            }
        }

        private void Restore(FcmxBackupFreeForm freeFormInfo, IFreeForm freeForm)
        {
            freeForm.ChangeAngleAndFigures(freeFormInfo.Angle, freeFormInfo.RestoreData);
        }

        /// <summary>
        /// Children come from the group's current items, not from the stored Ids; objects without a
        /// backup entry are left unchanged.
        /// </summary>
        private void Restore(FcmxBackupGroup groupInfo, IGroup group)
        {
            group.Angle = groupInfo.Angle;
            foreach (var item in group.Items.Items)
            {
                Restore(item);
            }
        }
    }
}
