using System.Collections.Generic;
using ScanCanvas.Arrange;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// 並べ替えで作られる1枚のマットを表します。
    /// </summary>
    public interface IMat
    {
        /// <summary>
        /// マットの範囲(SC)を取得します。
        /// </summary>
        Rect Bounds { get; }

        /// <summary>
        /// マットに載せるフリーフォームに共通の性質を取得します。
        /// </summary>
        SCObjectProps Props { get; }

        /// <summary>
        /// マットに載せるオブジェクト(アセットまたは1つのフリーフォーム)の一覧を取得します。
        /// </summary>
        IList<MatObject> Objects { get; }

        /// <summary>
        /// 最後の並べ替えで載らなかったフリーフォームの一覧を取得します。
        /// </summary>
        IList<FreeFormInfoOnMatList> Faileds { get; }

        /// <summary>
        /// フリーフォームを載せます。
        /// </summary>
        /// <param name="freeForm">載せるフリーフォーム</param>
        /// <param name="assetNo">アセットの番号。アセットでない場合は-1。</param>
        /// <param name="name">元のオブジェクトの名前</param>
        /// <param name="angle">元のオブジェクトの角度</param>
        /// <returns>載せた場合はtrue。すでに載っている場合はfalse。</returns>
        bool Add(IFreeForm freeForm, int assetNo, string name, double angle);

        /// <summary>
        /// 載せたフリーフォームを並べます。
        /// </summary>
        /// <returns>すべて載った場合はtrue。</returns>
        bool Arrange();

        /// <summary>
        /// 並べた結果を指定のManagerに複製します。
        /// </summary>
        void Deploy(IManager dest);
    }
}
