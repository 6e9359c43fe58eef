/*
 * Orders canvas objects by drawing depth and flattens selected groups into their free forms.
 * CompareZOrder ranks two objects by their layers' positions. Within one layer, it ranks them
 * where their container chains diverge. GetSortedFreeForms sorts with CompareZOrder, then expands
 * each group recursively and sorts the members of each group the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.Figure {
	public static class FreeFormOrderUtility {
		/// <summary>
		/// Returns the chain from the topmost object under a layer down to obj itself. An object
		/// that sits directly in a layer, or has no container, yields just obj.
		/// </summary>
		public static IEnumerable<IScanCanvasObject> GetObjectTree(IManager manager, IScanCanvasObject obj) {
			var container = manager.FindContainer(obj);
			if (container == null || container is ILayer) {
				return new[] { obj };
			}

			var res = GetObjectTree(manager, container as IGroup).ToList();
			res.Add(obj);
			return res;
		}

		static ILayer FindLayer(IManager manager, IScanCanvasObject obj) {
			var layer = manager.LayerManager.Find(obj);
			if (layer != null) {
				return layer;
			}

			var rootGroup = manager.GroupManager.FindRootGroup(obj);
			return manager.LayerManager.Find(rootGroup);
		}

		public static int CompareZOrder(IManager manager, IScanCanvasObject obj1, IScanCanvasObject obj2) {
			if (obj1 == obj2) {
				return 0;
			}

			var layer1 = FindLayer(manager, obj1);
			var layer2 = FindLayer(manager, obj2);

			// Example: with TopIsLast and layers [A, B, C], obj1 in C and obj2 in A give 2 - 0 =
			// 2, so obj1 sorts after obj2. The other order flips the sign.
			if (layer1 != layer2) {
				var index1 = manager.LayerManager.Layers.Items.IndexOf(layer1);
				var index2 = manager.LayerManager.Layers.Items.IndexOf(layer2);

				if (manager.Order == CollectionOrder.TopIsLast) {
					return index1 - index2;
				}
				else {
					return index2 - index1;
				}
			}

			IBaseSCObjectContainer container = layer1;
			var obj1List = GetObjectTree(manager, obj1).ToList();
			var obj2List = GetObjectTree(manager, obj2).ToList();
			// Walks both chains in step from the top. The first differing pair are siblings in
			// container, so their indices decide the order. The chains must diverge before either
			// runs out.
			while (true) {
				var d1 = obj1List.First();
				var d2 = obj2List.First();

				if (d1 != d2) {
					int index1 = container.Items.IndexOf(d1);
					int index2 = container.Items.IndexOf(d2);

					if (manager.Order == CollectionOrder.TopIsLast) {
						return index1 - index2;
					}
					else {
						return index2 - index1;
					}
				}

				container = d1.AsGroup();
				obj1List.RemoveAt(0);
				obj2List.RemoveAt(0);
			}
		}

		/// <summary>
		/// IScanCanvasObjectからIFreeFormを抽出して結果をZオーダー順にソートする。
		/// </summary>
		public static IEnumerable<IFreeForm> GetSortedFreeForms(IManager manager, IEnumerable<IScanCanvasObject> objs) {
			var list = objs.ToList();
			list.Sort((obj1, obj2) => CompareZOrder(manager, obj1, obj2));
			return list.SelectMany(obj => {
				if (obj.IsFreeForm()) {
					return new[] { obj.AsFreeForm() };
				}
				else {
					return GetSelectedFreeForms(manager, obj.AsGroup());
				}
			});
		}

		static IEnumerable<IFreeForm> GetSelectedFreeForms(IManager manager, IGroup group) {
			var list = group.Items.Items.SelectMany(item => {
				if (item.IsGroup()) {
					return GetSelectedFreeForms(manager, item.AsGroup());
				}
				else {
					return new[] { item.AsFreeForm() };
				}
			}).ToList();
			list.Sort((obj1, obj2) => CompareZOrder(manager, obj1, obj2));
			return list;
		}
	}
}
