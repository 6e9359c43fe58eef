/*
 * Starts a standard WPF drag-and-drop move for a selection of canvas objects. A WPF Shape is
 * needed as the drag source, so the code takes the first selected object and, when it is a group,
 * descends through the first item of each nested group until it reaches a free form, whose native
 * shape is used.
 */
using RenveLor.Wpf.Views;
using ScanCanvas;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


using Shape = System.Windows.Shapes.Shape;

namespace RenveLor.Wpf.Services
{
	/// <summary>
	/// オブジェクトをドラッグ移動する処理
	/// </summary>
	public class MoveBetweenMatService : Core.Services.IMoveBetweenMatService
	{
		/// <summary>
		/// 標準のドラッグ処理でオブジェクトの移動を行う
		/// </summary>
		/// <param name="scanCanvasObjectList"></param>
		public void MoveStart(IList<IScanCanvasObject> scanCanvasObjectList)
		{
			// The selection list is the drag payload, cast to List<IScanCanvasObject>; the call
			// blocks until the drop or cancel ends.
			DragDrop.DoDragDrop(GetShape(scanCanvasObjectList), scanCanvasObjectList as List<IScanCanvasObject>, DragDropEffects.Move);
		}

		/// <summary>
		/// ドラッグ対象のシェイプを取得する
		/// </summary>
		/// <param name="scanCanvasObjectList"></param>
		/// <returns></returns>
		private Shape GetShape(IList<IScanCanvasObject> scanCanvasObjectList)
		{
			// Only the first selected object picks the drag source, which is enough to start the
			// operation for the whole list.
			var firstElem = scanCanvasObjectList.FirstOrDefault();
			if (firstElem.IsFreeForm())
			{
				//フリーフォームは該当のシェイプ
				return GetShape(firstElem.AsFreeForm());
			}

			//グループは入れ子の中に存在するフリーフォームを、
			//見つけて返す
			return GetShape(firstElem.AsGroup());
		}

		/// <summary>
		/// グループ内からドラッグ対象となるシェイプを取得する
		/// </summary>
		/// <param name="group"></param>
		/// <returns></returns>
		private Shape GetShape(IGroup group)
		{
			// Always takes the first child, so nesting such as group → group → free form resolves
			// to that innermost free form.
			var item = group.Items.Items[0];
			if (item.IsGroup())
			{
				return GetShape(item.AsGroup());
			}

			return GetShape(item.AsFreeForm());
		}

		/// <summary>
		/// フリーフォームからドラッグ対象となるシェイプを取得する
		/// </summary>
		/// <param name="freeForm"></param>
		/// <returns></returns>
		private Shape GetShape(IFreeForm freeForm)
		{
			// The native figure is asked for its underlying WPF Shape.
			var element = freeForm?.Figure;
			return element.GetNativeShape<Shape>();
		}
	}
}
