/*
 * Runs a two-step wizard dialog for adding a sticker: the constructor loads templates from the
 * sticker CSV, selects the first one, builds the footer buttons and enters step 1. Picking a
 * template stores a clone, and the Text, OutputData and font proxies read and write that clone
 * rather than the list entry. The Back and Next buttons move Step, and Step drives the button
 * states, titles and descriptions. Moving to step 3 sends analytics, closes the dialog and passes
 * the edited clone to the shared StickerCanvasViewModel.
 */
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.DisplayObjects.Sticker;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RenveLor.Resources;
using MvvmCross;

namespace RenveLor.Core.ViewModels.Sticker
{
	using Strings = RenveLor.Resources.Strings;
	/// <summary>
	/// Its constructor order matters: the template list must exist before SelectedTemplate is set,
	/// and the footer buttons must exist before Step is set, because the Step setter indexes
	/// CommonButtonList.
	/// </summary>
	public class StickerAddViewModel : WizardDialogViewModel
	{
		private	IBaseDialogService dialogService;
		private IFontService fontService;
		/// <summary>
		/// Re-entry guard for the SelectedTemplate setter, so a set made while the setter is still
		/// running is ignored.
		/// </summary>
		private bool isTemplateChanging;
		/// <summary>
		/// A clone of the chosen list entry, not the entry itself, so edits never reach the list.
		/// </summary>
		private StickerTemplateDisplayObject selectedTemplate;

		public StickerCanvasViewModel StickerCanvasViewModel { get; private set; }
		public ObservableCollection<StickerTemplateCategory> StickerTemplateCollection { get; private set; }

		public StickerAddViewModel(IBaseDialogService service, StickerCanvasViewModel viewModel)
		{
			this.StickerCanvasViewModel = viewModel;

			dialogService = service;
			fontService = CDI.Resolve<IFontService>();	// From IoC container
			FontCollection = FontManager.GetSystemFontCollection();

			// Read Sticker CSV File
			readStickerData();

			// First throws if the CSV yields no data rows, so the dialog needs at least one
			// template.
			SelectedTemplate = StickerTemplateCollection.First().Templates.First();	// First Template

			createFooterButtons();
			Step = 1;
		}

		private void readStickerData()
		{
			// Splits on '\n', drops empty entries and the header row, and builds one template
			// object per line. Templates are then grouped by Category, and the groups are sorted
			// by category key. For example, rows in categories B, A, B give two groups, A first,
			// then B with two templates.
			var result = ContentsLoader.GetStickerCsvString()
								.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries)
								.Skip(1)	// Remove Head
								.Select(line =>
								{
									return new StickerTemplateDisplayObject(line);
								})
								.GroupBy(data => data.Category)	// By Category
								.OrderBy(group => group.Key)	// Sort by Category
								.Select(group => new StickerTemplateCategory(group.Key, group));

			StickerTemplateCollection = new ObservableCollection<StickerTemplateCategory>(result);
		}

		public StickerTemplateDisplayObject SelectedTemplate
		{
			get
			{
				return selectedTemplate;
			}
			set
			{
				// A set made while the flag is true is dropped.
				if (isTemplateChanging == false)
				{
					isTemplateChanging = true;
					// A null value, such as a list clearing its selection, does not clear the
					// stored template. It re-marks the list entry equal to the stored clone, so
					// the current choice stays highlighted.
					if (value == null)
					{
						// Reset Selection
						if (selectedTemplate != null)
						{
							// Uses Equals because selectedTemplate is a clone and not the same
							// instance as any entry. First throws if no entry matches.
							var targetData = StickerTemplateCollection.SelectMany(cat => cat.Templates).First(data => selectedTemplate.Equals(data));
							targetData.IsSelected = true;
						}
					}
					else
					{
						// Reset others
						foreach (var data in StickerTemplateCollection.SelectMany(cat => cat.Templates))
						{
							data.IsSelected = false;
						}

						// Apply Selected
						value.IsSelected = true;
						selectedTemplate = value.Clone();

						// Raises change notifications for every property, so that all proxies
						// re-read the new clone.
						this.RaiseAllPropertiesChanged();
					}
					isTemplateChanging = false;
				}
			}
		}

		/// <summary>
		/// Proxy Property.
		/// </summary>
		public string Text
		{
			get
			{
				return SelectedTemplate?.Text;
			}
			set
			{
				// Needs a selected template, because there is no null check here.
				SelectedTemplate.Text = value;
				RaisePropertyChanged(() => Text);
			}
		}

		public string OutputData
		{
			get
			{
				return selectedTemplate.OutputData;
			}
			set
			{
				// The setter ignores writes when nothing is selected.
				if( selectedTemplate != null )
				{
					selectedTemplate.OutputData = value;
				}
			}
		}


		///
		/// Font Information
		/// Two Level
		/// 	1. Font Family Name (FontdisplayInfo)
		/// 	2. Font Style (FontTypefaceInfo)
		/// ==================================================
		/// <summary>
		/// Gets or sets the selected font family.
		/// </summary>
		/// <value>The selected font family.</value>
		public FontDisplayInfo SelectedFontFamily
		{
			get
			{
				return SelectedTemplate?.FontFamily;
			}
			set
			{
				if (value != null)
				{
					if (SelectedTemplate?.FontFamily != value)
					{
						SelectedTemplate.FontFamily = value;
						RaisePropertyChanged(() => SelectedFontFamily);
						RaisePropertyChanged(() => FontStyleCollection);

						// Once the family has changed, this keeps the closest typeface from the
						// new family, so a stale style from the old family is not left selected.
						SelectedFontStyle = getMatchTypeface(SelectedFontFamily.FontTypefaceInfoList, SelectedFontStyle);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the selected font style.
		/// </summary>
		/// <value>The selected font style.</value>
		public FontTypefaceInfo SelectedFontStyle
		{
			get
			{
				return SelectedTemplate?.FontStyle;
			}
			set
			{
				// 처음에 폰트 스타일이 null을 세팅하기 때문에 null인 경우는 예외 처리를 해주었습니다.
				if (value != null)
				{
					if (SelectedTemplate?.FontStyle != value)
					{
						SelectedTemplate.FontStyle = value;
						RaisePropertyChanged(() => SelectedFontStyle);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the font family collection.
		/// </summary>
		/// <value>The font family source collection.</value>
		public List<FontDisplayInfo> FontCollection { get; set; }

		/// <summary>
		/// Gets the font style collection.
		/// </summary>
		/// <value>The font style collection.</value>
		public List<FontTypefaceInfo> FontStyleCollection
		{
			get
			{
				// Follows the family of the current template, so it changes whenever
				// SelectedFontFamily or SelectedTemplate changes.
				return SelectedFontFamily?.FontTypefaceInfoList;
			}
		}


		/// <summary>
		/// Tries a match by FaceName first, then by equal FontWeight and FontStyle, and finally
		/// falls back to the font service default. For example, a previous typeface with an empty
		/// FaceName skips the name match and goes straight to the weight and style match.
		/// </summary>
		private FontTypefaceInfo getMatchTypeface(List<FontTypefaceInfo> currentTypefaceCollection, FontTypefaceInfo prevTypeface)
		{
			if (prevTypeface == null)
			{
				return fontService.GetDefaultFontTypeface(currentTypefaceCollection);
			}
			else
			{
				if (string.IsNullOrEmpty(prevTypeface.FaceName) == false)
				{
					var matchedWithFaceName = currentTypefaceCollection.Where(p => p.FaceName == prevTypeface.FaceName).FirstOrDefault();
					if (matchedWithFaceName != null)
					{
						return matchedWithFaceName;
					}
				}

				var matchedWithStyleness = currentTypefaceCollection.Where(p => p.FontWeight.Equals(prevTypeface.FontWeight) && p.FontStyle.Equals(prevTypeface.FontStyle)).FirstOrDefault();

				return matchedWithStyleness ?? fontService.GetDefaultFontTypeface(currentTypefaceCollection);
			}
		}





		public bool IsStep1
		{
			get { return Step == 1; }
		}

		public bool IsStep2
		{
			get { return Step == 2; }
		}

		int step;

		public int Step
		{
			get
			{
				return step;
			}
			set
			{
				// Stays empty for step 3 and for any other value.
				string buttonTitle = "";
				switch (value)
				{
					case 1:
						buttonTitle = Strings.Resources.BUTTON_TITLE_NEXT_WITH_ARROW;
						break;

					case 2:
						buttonTitle = Strings.Resources.BUTTON_TITLE_OK;
						break;

					// Closes the dialog and hands the edited template to the canvas. Step is still
					// stored as 3, and the buttons are still updated afterwards.
					case 3:
						trackGAEvent();
						dialogService.Dismiss();
						StickerCanvasViewModel.AddSticker(SelectedTemplate);
						break;
				}

				step = value;

				// The list entries are Cancel, Back and Next. Back is disabled on step 1, so Step
				// cannot go below 1 through the buttons. Next shows "Next" on step 1 and "OK" on
				// step 2.
				CommonButtonList[1].BaseDialogButtonIsEnabled = !IsStep1;
				CommonButtonList[2].BaseDialogButtonTitle = buttonTitle;

				RaisePropertyChanged(() => IsStep1);
				RaisePropertyChanged(() => IsStep2);
				RaisePropertyChanged(() => StepTitle);
				RaisePropertyChanged(() => StepDescription);
			}
		}

		private void trackGAEvent()
		{
			var gaService = CDI.Resolve<IGoogleAnalyticsService>();
			// Sends three events, each with the value 1, for the template file name, the font
			// family source name and the style display name. All three need a selected template
			// and font.
			gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Sticker, GoogleAnalyticsConsts.GAAction_Frames, SelectedTemplate.GetTemplateFileName(), 1);
			gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Sticker, GoogleAnalyticsConsts.GAAction_Font, SelectedFontFamily.FontFamilySourceName, 1);
			gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Sticker, GoogleAnalyticsConsts.GAAction_Style, SelectedFontStyle.DisplayName, 1);
		}


		public override string StepTitle
		{
			get
			{
				switch (Step)
				{
					case 1:
						return Strings.Resources.LABEL_STICKER_STEP1_TITLE;
					case 2:
						return Strings.Resources.LABEL_STICKER_STEP2_TITLE;
				}
				// Returns null for any step other than 1 or 2.
				return null;
			}
		}

		public override string StepDescription
		{
			get
			{
				switch (Step)
				{ 
					case 1:
						return Strings.Resources.LABEL_STICKER_STEP1_DESCRIPTION;
					case 2:
						return Strings.Resources.LABEL_STICKER_STEP2_DESCRIPTION;
				}
				return null;
			}
		}

		List<BaseDialogButton> commonButtonList;

		public override List<BaseDialogButton> CommonButtonList
		{
			get
			{
				return commonButtonList;
			}
		}

		private void createFooterButtons()
		{
			commonButtonList = new List<BaseDialogButton>()
			{
				new BaseDialogButton(Strings.Resources.BUTTON_TITLE_CANCEL, ()=>
				{
					dialogService.Dismiss();
				},
				BaseDialogButton.BaseDialogButtonStyleKind.Normal,
				true
				),

				new BaseDialogButton(Strings.Resources.BUTTON_TITLE_BACK_WITH_ARROW, ()=>
				{
					// Each button changes Step by one, and the Step setter does the rest of the
					// work.
					Step--;
				},
				BaseDialogButton.BaseDialogButtonStyleKind.Normal,
				true
				),

				new BaseDialogButton(Strings.Resources.BUTTON_TITLE_NEXT_WITH_ARROW, ()=>
				{
					Step++;
				},
				BaseDialogButton.BaseDialogButtonStyleKind.Positive)
			};
		}
	}
}
