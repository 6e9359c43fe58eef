using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Arrange;
using ScanCanvas.Misc;
using ScanCanvas.Structures;
using static ScanCanvas.Geometry.UnitConverter;

namespace ScanCanvas
{
    /// <summary>
    /// 並べ替えで作られる1枚のマットです。The forms keep their place in the source canvas until
    /// Deploy copies them, at their arranged places, into another canvas.
    /// </summary>
    public class Mat : IMat
    {
        /// <summary>
        /// 並べ替えの格子の大きさ(SC)です。
        /// </summary>
        public const int CELL_SIZE = 100;

        private readonly IManager mManager;
        private readonly TaskHelper mTask;

        /// <summary>
        /// フリーフォームを並べた数の通知です。
        /// </summary>
        public event ArrangeProcessedFormEventHandler ProcessedForm;

        /// <param name="manager">並べ替え元のManager</param>
        /// <param name="bounds">マットの範囲</param>
        /// <param name="props">載せるフリーフォームに共通の性質</param>
        /// <param name="task">並べ替えを実行するタスク</param>
        public Mat(IManager manager, Rect bounds, SCObjectProps props, TaskHelper task)
        {
            mManager = manager;
            Bounds = bounds;
            Props = props;
            mTask = task;
        }

        /// <inheritdoc/>
        public Rect Bounds { get; }

        /// <inheritdoc/>
        public SCObjectProps Props { get; }

        /// <inheritdoc/>
        public IList<MatObject> Objects { get; } = new List<MatObject>();

        /// <inheritdoc/>
        public IList<FreeFormInfoOnMatList> Faileds { get; private set; } = new List<FreeFormInfoOnMatList>();

        /// <summary>
        /// Forms of one asset share one object; every other form is an object of its own.
        /// </summary>
        public bool Add(IFreeForm freeForm, int assetNo, string name, double angle)
        {
            if (Objects.Any(o => o.FreeForms.Any(i => i.FreeForm == freeForm)))
            {
                return false;
            }
            var info = new FreeFormInfoOnMat(freeForm, assetNo, name, angle);
            var obj = assetNo < 0 ? null : Objects.FirstOrDefault(o => o.AssetNo == assetNo);
            if (obj == null)
            {
                obj = new MatObject(assetNo);
                Objects.Add(obj);
            }
            obj.FreeForms.Add(info);
            return true;
        }

        /// <summary>
        /// 指定のフリーフォームを降ろします。
        /// </summary>
        public void Remove(FreeFormInfoOnMat info)
        {
            foreach (var obj in Objects.ToList())
            {
                obj.FreeForms.Remove(info);
                if (obj.FreeForms.Count == 0)
                {
                    Objects.Remove(obj);
                }
            }
        }

        /// <inheritdoc/>
        public bool Arrange()
        {
            var arranger = new BoxArranger(mManager, this, CELL_SIZE, mTask);
            arranger.ProgressedForm += (s, e) => ProcessedForm?.Invoke(this, e);
            bool done = arranger.Arrange();
            Faileds = arranger.Faileds.ToList();
            return done;
        }

        /// <summary>
        /// Each form is cloned into dest and moved to its arranged place on the mat.
        /// </summary>
        public void Deploy(IManager dest)
        {
            var layer = dest.LayerManager.Selected;
            if (layer == null)
            {
                return;
            }
            foreach (var info in Objects.SelectMany(o => o.FreeForms).Where(i => i.Arranged))
            {
                var clone = info.FreeForm.Clone(dest, true) as IFreeForm;
                if (clone == null)
                {
                    continue;
                }
                var now = clone.ObjFrame.RotatedBounds.Rect;
                clone.MoveBy(Bounds.Left + info.Position.X - now.Left, Bounds.Top + info.Position.Y - now.Top, Unit.sc);
                clone.Show();
                dest.SCObjectImpl.SetFreeFormFigureMouseEvent(clone);
                layer.Add(clone);
            }
        }
    }

    /// <summary>
    /// マットに載せるオブジェクト(アセット、または1つのフリーフォーム)です。
    /// </summary>
    public class MatObject
    {
        /// <param name="assetNo">アセットの番号。アセットでない場合は-1。</param>
        public MatObject(int assetNo)
        {
            AssetNo = assetNo;
        }

        /// <summary>
        /// アセットの番号を取得します。アセットでない場合は-1です。
        /// </summary>
        public int AssetNo { get; }

        /// <summary>
        /// 含まれるフリーフォームの一覧を取得します。
        /// </summary>
        public IList<FreeFormInfoOnMat> FreeForms { get; } = new List<FreeFormInfoOnMat>();
    }
}
