/*
 * Dialog view model for DXF scale settings. Its unit, numerator and denominator properties read
 * and write DxfSettingManager.Instance directly, so edits reach the shared settings as soon as a
 * binding sets them. Scale starts at 0 and is computed only by the OK button, which then dismisses
 * the dialog. Cancel dismisses without touching Scale, but any edits already written to the
 * settings remain.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using ScanCanvas.Geometry;
using static ScanCanvas.Geometry.UnitConverter;

namespace RenveLor.Core.ViewModels
{
	using Resources = RenveLor.Resources.Strings.Resources;
	public class DxfSettingDialogViewModel : BaseDialogViewModel
	{
		private readonly IBaseDialogService dialogService;
		private readonly IGoogleAnalyticsService gaService;

		public DxfSettingDialogViewModel(IBaseDialogService service)
		{
			dialogService = service;
			gaService = CDI.Resolve<IGoogleAnalyticsService>();

			UnitDisplayCollection = new UnitDisplayObjectCreator().CreatePropertyObservableCollection();
			Scale = 0;
			createFooterButtons();
		}

		public ObservableCollection<PropertyDisplayObject<Unit>> UnitDisplayCollection { get; private set; }

		/// <summary>
		/// Maps between the display object list and DxfUnit; the getter looks up the entry for the
		/// stored unit.
		/// </summary>
		public PropertyDisplayObject<Unit> SelectedUnit
		{
			get { return UnitDisplayCollection.GetDisplayObject(DxfUnit); }
			set { DxfUnit = value.ModelValue; }
		}

		public Unit DxfUnit
		{
			get { return DxfSettingManager.Instance.Unit; }
			set { DxfSettingManager.Instance.Unit = value; }
		}

		public double Numer
		{
			get { return DxfSettingManager.Instance.Numer; }
			set { DxfSettingManager.Instance.Numer = value; }
		}

		public double Denom
		{
			get { return DxfSettingManager.Instance.Denom; }
			set { DxfSettingManager.Instance.Denom = value; }
		}

		/// <summary>
		/// Bounds exposed for binding; the setters here do not clamp Numer or Denom to them.
		/// </summary>
		public double DxfScaleMinValue => 0.1;

		public double DxfScaleMaxValue => 10000;

		public double Scale { get; private set; }

		private List<BaseDialogButton> commonButtonList;

		public override List<BaseDialogButton> CommonButtonList => commonButtonList;

		private void createFooterButtons()
		{
			commonButtonList = new List<BaseDialogButton>
			{
				new BaseDialogButton(Resources.BUTTON_TITLE_OK, () =>
				{
					// Example: Numer 1 and Denom 4 give 0.25, which ToMM converts using the
					// selected unit. A Denom of 0 gives an infinite or NaN ratio under double
					// division.
					Scale = UnitConverter.ToMM(Numer / Denom, DxfUnit);
					dialogService.Dismiss();
				}, BaseDialogButton.BaseDialogButtonStyleKind.Positive),

				new BaseDialogButton(Resources.BUTTON_TITLE_CANCEL, dialogService.Dismiss)
			};
		}
	}
}
