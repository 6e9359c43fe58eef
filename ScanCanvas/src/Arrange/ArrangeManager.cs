/*
 * Groups the shapes on every layer into mats that share the same properties: asset or loose shape,
 * cut or draw, and fill colours. It then lays each mat out on a background task. Execute resets
 * the state and runs ListUp, which hands each object to ExecuteSub. ExecuteSub picks the newest
 * matching mat through GetMat, or makes one with CreateMat. Each mat is then arranged, and shapes
 * that do not fit spill onto new mats with the same properties. Progress is counted in mTotal and
 * mProcessed and changed only inside UI-thread callbacks. ExecuteDone is raised on the UI thread
 * after MatsIsAvailable is set.
 */
using System;
using System.Collections.Generic;
using ScanCanvas.Figure;
using ScanCanvas.Group;
using ScanCanvas.Structures;

namespace ScanCanvas.Arrange
{
	public class ArrangeManager : ManagerBase, IArrangeManager
	{
		public event ArrangeProgressEventHandler Progress;
		public event ArrangeExecuteDoneEventHandler ExecuteDone;

		/// <summary>
		/// Forms already given to a mat during this run. Loose forms found here are skipped, so a
		/// form placed with its asset is not added again.
		/// </summary>
		private List<IFreeForm> mForms;
		/// <summary>
		/// Maps a property set to its mats in creation order. GetMat always fills the last mat of
		/// the list.
		/// </summary>
		private Dictionary<SCObjectProps, IList<Mat>> mMatDic;
		private int mAssetNo;

		private IManager mManager;
		private Rect mMatBounds;
		private Misc.TaskHelper mExecuteTask;
		private delegate void ListUpCallback(IScanCanvasObject obj, bool isAsset);

		/// <summary>
		/// mTotal is the progress scale set by ListUp. mProcessed is clamped to it, so late counts
		/// never pass 100%.
		/// </summary>
		private int mTotal, mProcessed;

		public ArrangeManager() : base()
		{
			mExecuteTask = new Misc.TaskHelper();
		}

		public bool MatsIsAvailable { get; private set; }

		public IList<IMat> Mats { get; private set; }

		private void CallProgress(int delta = 1)
		{
			// Both counters change only inside this UI-thread callback. For example, with mTotal
			// 7, mProcessed 6 and delta 3, the result is clamped to 7.
			mExecuteTask.CallInUIThread(() =>
			{
				mProcessed += delta;
				if (mProcessed > mTotal) mProcessed = mTotal;

				Progress?.Invoke(this, new ArrangeProgressEventArgs(mTotal, mProcessed));
			});
		}
		
		private void ListUp(ListUpCallback sub)
		{
			// The scale is one step for the listing plus two per top-level item. Layers holding 3
			// and 0 items give 1 + 3*2 = 7.
			mTotal = 1;
			foreach (var layer in mManager.LayerManager.Layers.Items)
			{
				mTotal += layer.Items.Count * 2;
			}
			mProcessed = 0;
			CallProgress(0);

			var assets = new List<IGroup>();
			foreach (var layer in mManager.LayerManager.Layers.Items)
			{
				// The loop works on a copy of the layer's items, so changes to the layer during
				// the callbacks cannot disturb enumeration.
				var objectList = new List<IScanCanvasObject>();
				objectList.Clear();
				foreach (var item in layer.Items.Items)
				{
					objectList.Add(item);
				}
				foreach (var obj in objectList)
				{
					var g = obj.AsGroup();
					if (g == null)
					{
						sub(obj, false);
						continue;
					}
					if (g.IsAsset)
					{
						assets.Add(g);
						sub(g, true);
					}
					else
					{
						// Walks a plain group. A nested asset is reported only if it is not itself
						// or inside an asset already collected. The inner walk returns false to
						// stop at the first match.
						GroupManager.CheckNestedObject(g, (ig, mf) =>
						{
							if (ig != null && ig.IsAsset)
							{
								var exists = false;
								if (assets.Count < 1)
								{
									assets.Add(ig);
									sub(ig, true);
								}
								else
								{
									foreach (var asset in assets)
									{
										GroupManager.CheckNestedObject(asset, (tg, tf) =>
										{
											if (tg == ig)
											{
												exists = true;
												return false;
											}
											return true;
										});
										if (exists) break;
									}
									if (!exists)
									{
										assets.Add(ig);
										sub(ig, true);
									}
								}
							}
							// Forms inside the group are reported as loose shapes. ExecuteSub
							// drops any that an asset already placed.
							if (mf != null)
							{
								sub(mf, false);
							}
							return true;
						});
					}
				}
			}
			CallProgress(1);
		}
		
		private Mat CreateMat(SCObjectProps props)
		{
			var m = new Mat(mManager, mMatBounds, props, mExecuteTask);
			Mats.Add(m);

			IList<Mat> list = null;
			// The key is found with Equals instead of a hash lookup. A new key is stored only when
			// no equal props exist.
			foreach(var prop in mMatDic.Keys)
			{
				if (prop.Equals(props))
				{
					list = mMatDic[prop];
					break;
				}
			}
			if (list == null)
			{
				list = new List<Mat>();
				mMatDic[props] = list;
			}
			list.Add(m);

			// Each mat's form counts feed the shared progress through CallProgress.
			m.ProcessedForm += Mat_ProcessedForm;
			return m;
		}

		private void Mat_ProcessedForm(object sender, ArrangeProcessedFormEventArgs e)
		{
			CallProgress(e.Count);
		}

		private Mat GetMat(Rect bounds, bool isAsset, bool isCut, params long[] colors)
		{
			foreach(var props in mMatDic.Keys)
			{
				if (props.Equals(isAsset, isCut, colors))
				{
					var list = mMatDic[props];
					// Returns the newest mat for these properties; older mats in the list are
					// already full.
					return list[list.Count - 1];
				}
			}

			return CreateMat(new SCObjectProps(isAsset, isCut, colors));
		}

		private bool GetIsCut(IFreeForm f)
		{
			return f.LineProp.CutDraw != LineProperty.CutDrawType.Draw;
		}

		private Rect GetFormBounds(IFreeForm f)
		{
			return f.ObjFrame.RotatedBounds.Rect;
		}

		private Rect CalcFormBoundsToZero(IFreeForm f, double dx = 0d, double dy = 0d)
		{
			var bounds = GetFormBounds(f).Move(dx, dy);
			// Shifts the bounds by half their size; a 10×4 rect moves by (5, 2).
			return bounds.Move(bounds.Width / 2d, bounds.Height / 2d);
		}

		private void ExecuteSub(IScanCanvasObject obj, bool isAsset)
		{
			// An asset becomes one unit. Its colours come only from its cut forms, and one cut
			// form marks the whole asset as cut. All its forms share the next mAssetNo.
			if (isAsset)
			{
				var colors = new List<long>();
				var bounds = Rect.Empty();
				var forms = new List<IFreeForm>();
				var isDraw = true;
				GroupManager.CheckNestedObject(obj.AsGroup(), (g, f) =>
				{
					if (f != null)
					{
						forms.Add(f);
						if (GetIsCut(f)) colors.Add(f.FillColor);
						bounds = Rect.Union(bounds, GetFormBounds(f));
						if (GetIsCut(f)) isDraw = false;
					}
					return true;
				});

				var mat = GetMat(bounds, true, !isDraw, colors.ToArray());

				mAssetNo++;
				foreach(var f in forms)
				{
					mat.Add(f, mAssetNo, obj.Name, obj.Angle);
					mForms.Add(f);
				}

			}
			else
			{
				var f = obj.AsFreeForm();
				if (mForms.IndexOf(f) < 0)
				{
					var bounds = CalcFormBoundsToZero(f);
					// Loose forms take asset number -1. Progress advances only when the mat
					// accepts the form.
					if(GetMat(bounds, false, GetIsCut(f), f.FillColor).Add(f, -1, obj.Name, obj.Angle))
					{
						CallProgress();
					}
					mForms.Add(f);
				}
			}
		}

		private void ExecuteArrange(IMat mat)
		{
			if (mat == null || mat.Objects.Count < 1) return;
			// Shapes that did not fit go to a new mat with the same props, repeating until a mat
			// places everything. A mat that placed nothing stops it, as its shapes fit on no mat.
			if (!mat.Arrange() && mat.Objects.Count > 0)
			{
				var nmat = CreateMat(mat.Props);
				foreach(var info in mat.Faileds)
				{
					info.AddTo(nmat);
				}

				ExecuteArrange(nmat);
			}
		}

		public void Execute(IManager manager, Rect matBounds)
		{
			mManager = manager;
			mMatBounds = matBounds;
			MatsIsAvailable = false;

			mForms = new List<IFreeForm>();
			mMatDic = new Dictionary<SCObjectProps, IList<Mat>>();

			mExecuteTask.Execute(() =>
			{
				Mats = new List<IMat>();
				mAssetNo = 0;
				ListUp((obj, isAsset) =>
				{
					ExecuteSub(obj, isAsset);
				});

				// The loop iterates a copy because ExecuteArrange can add overflow mats to Mats,
				// and changing a list during foreach would throw.
				var list = new List<IMat>();
				list.AddRange(Mats);
				foreach(var mat in list)
				{
					ExecuteArrange(mat);
				}

				MatsIsAvailable = true;
				
				mExecuteTask.CallInUIThread(()=>
				{
					ExecuteDone?.Invoke(this, new ArrangeExecuteDoneEventArgs(Mats));	
				});
				
				return false;
			}, 100);
		}
	}
}
