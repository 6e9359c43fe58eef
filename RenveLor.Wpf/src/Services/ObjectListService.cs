using RenveLor.Core.Services;

namespace RenveLor.Wpf.Services
{
    /// <summary>
    /// WPF向けの基底リストサービス
    /// </summary>
    public class ObjectListService : ObjectListServiceBase, IObjectListService
    {
    }
}
