/*
 * Builds short diagnostic strings for canvas objects, object messages and layer collections. Each
 * method only reads its argument and formats the result, through the shared DebugManager instance
 * or by joining ids.
 */
using TORMENEX.Core.Utils.DebugManager;
using System.Linq;

using ScanCanvas;
using ScanCanvas.Messages;
using RenveLor.Core.Models;
using System.Collections.ObjectModel;

namespace RenveLor.Core.Utils
{
    public static class DebugUtil
    {
      /// <summary>
      /// A null or empty name is replaced by a fixed placeholder. The type is tested as FreeForm
      /// first, then Group, then falls to a catch-all label.
      /// </summary>
      public static string GetLayerInfo(IScanCanvasObject sco)
      {
        return DebugManager.Instance.GetTitleAndDataString(
          "name", sco.Name == null || sco.Name == string.Empty ? "名前なし" : sco.Name,
          "type", sco.IsFreeForm() ? "FreeForm" : sco.IsGroup() ? "Group" : "その他",
          "id", sco.Id.ToString());
      }

      public static string GetSCObjectMessage_Base(SCObjectMessage_Base message)
      {
        return DebugManager.Instance.GetTitleAndDataString(
          "Param.SCObject.Id", message.Param.SCObject.Id,
          "Param.Target.Id", message.Param.Target?.Id,
          "Param.TargetContainerのId", message.Param.TargetContainer?.Id,
          "Param.IsInsertAfter", message.Param.IsInsertAfter);
      }

      public static string GetLayerDisplayObjectCollection<T>(ObservableCollection<T> collection) where T : IScanCanvasObjectOwner
      {
        return "[" + string.Join(",", collection.Select(item => item.ScanCanvasObject.Id)) + "]";
      }
    }
}
