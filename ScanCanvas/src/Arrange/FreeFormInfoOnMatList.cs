using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Structures;

namespace ScanCanvas.Arrange
{
    /// <summary>
    /// マット上の1つのフリーフォームと、並べた位置です。
    /// </summary>
    public class FreeFormInfoOnMat
    {
        /// <param name="freeForm">フリーフォーム</param>
        /// <param name="assetNo">アセットの番号。アセットでない場合は-1。</param>
        /// <param name="name">元のオブジェクトの名前</param>
        /// <param name="angle">元のオブジェクトの角度</param>
        public FreeFormInfoOnMat(IFreeForm freeForm, int assetNo, string name, double angle)
        {
            FreeForm = freeForm;
            AssetNo = assetNo;
            Name = name;
            Angle = angle;
        }

        /// <summary>
        /// フリーフォームを取得します。
        /// </summary>
        public IFreeForm FreeForm { get; }

        /// <summary>
        /// アセットの番号を取得します。
        /// </summary>
        public int AssetNo { get; }

        /// <summary>
        /// 元のオブジェクトの名前を取得します。
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 元のオブジェクトの角度を取得します。
        /// </summary>
        public double Angle { get; }

        /// <summary>
        /// フリーフォームの範囲を取得します。
        /// </summary>
        public Rect Bounds => FreeForm.ObjFrame.RotatedBounds.Rect;

        /// <summary>
        /// マットの左上からの位置(SC)を取得します。
        /// </summary>
        public DoublePoint Position { get; internal set; }

        /// <summary>
        /// 並べられたかを取得します。
        /// </summary>
        public bool Arranged { get; internal set; }
    }

    /// <summary>
    /// 一緒に並べるフリーフォームの組(アセット、または1つのフリーフォーム)です。The lists made
    /// for the arrange in progress are kept in SelfList, largest first after Sort.
    /// </summary>
    public class FreeFormInfoOnMatList
    {
        private static readonly List<FreeFormInfoOnMatList> sLists = new List<FreeFormInfoOnMatList>();

        /// <summary>
        /// 並べ替え中の組の一覧を取得します。
        /// </summary>
        public static IList<FreeFormInfoOnMatList> SelfList => sLists;

        /// <summary>
        /// 並べ替え中の組の一覧を空にします。
        /// </summary>
        public static void Clear()
        {
            sLists.Clear();
        }

        /// <summary>
        /// Forms of the same asset on the same arranger join one list.
        /// </summary>
        public static void Add(FreeFormInfoOnMat info, Arranger arranger)
        {
            var list = info.AssetNo < 0 ? null : sLists.FirstOrDefault(l => l.mArranger == arranger && l.AssetNo == info.AssetNo);
            if (list == null)
            {
                list = new FreeFormInfoOnMatList(arranger, info.AssetNo);
                sLists.Add(list);
            }
            list.Infos.Add(info);
        }

        /// <summary>
        /// 面積の大きい組から並ぶように並べ替えます。
        /// </summary>
        public static void Sort()
        {
            var sorted = sLists.OrderByDescending(l => l.BoundsRect.Width * l.BoundsRect.Height).ToList();
            sLists.Clear();
            sLists.AddRange(sorted);
        }

        private readonly Arranger mArranger;

        FreeFormInfoOnMatList(Arranger arranger, int assetNo)
        {
            mArranger = arranger;
            AssetNo = assetNo;
        }

        /// <summary>
        /// アセットの番号を取得します。
        /// </summary>
        public int AssetNo { get; }

        /// <summary>
        /// 組に含まれるフリーフォームの一覧を取得します。
        /// </summary>
        public IList<FreeFormInfoOnMat> Infos { get; } = new List<FreeFormInfoOnMat>();

        /// <summary>
        /// 組全体の範囲を取得します。
        /// </summary>
        public Rect BoundsRect => Infos.Select(i => i.Bounds).Aggregate(Rect.Union);

        /// <summary>
        /// Whether the cell at (cx, cy), counted from the top-left of the list's bounds, is
        /// covered by the bounds of one of its forms.
        /// </summary>
        public bool HitTest(int cx, int cy)
        {
            var b = BoundsRect;
            var size = mArranger.CellSize;
            var cell = new Rect(b.Left + cx * size, b.Top + cy * size, size, size);
            return Infos.Any(i => i.Bounds.IntersectsWith(cell));
        }

        /// <summary>
        /// 組の左上をマット上の指定の位置に置きます。
        /// </summary>
        public void SetXY(double x, double y)
        {
            var b = BoundsRect;
            foreach (var i in Infos)
            {
                i.Position = new DoublePoint(x + i.Bounds.Left - b.Left, y + i.Bounds.Top - b.Top);
                i.Arranged = true;
            }
        }

        /// <summary>
        /// 組のフリーフォームを指定のマットから降ろします。
        /// </summary>
        public void RemoveFrom(IMat mat)
        {
            foreach (var i in Infos)
            {
                i.Arranged = false;
                (mat as Mat)?.Remove(i);
            }
        }

        /// <summary>
        /// 組のフリーフォームを指定のマットに載せます。
        /// </summary>
        public void AddTo(IMat mat)
        {
            foreach (var i in Infos)
            {
                mat.Add(i.FreeForm, i.AssetNo, i.Name, i.Angle);
            }
        }
    }
}
