namespace ScanCanvas.Selection
{
    /// <summary>
    /// 自由形状の頂点(線分の始点・終点)の管理用点です。
    /// </summary>
    public interface IUIFreeFormElementStartEndPoint : IUIFreeFormElementPoint
    {
    }
}
