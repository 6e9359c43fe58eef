/*
 * A language selection dialog: it builds the list of languages, preselects the current one and
 * offers OK and Cancel footer buttons. OK stores the chosen language, logs it, closes the dialog
 * and then asks on the main thread whether to restart the app. Cancel only logs and closes,
 * leaving the setting unchanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using MvvmCross;
using MvvmCross.Commands;

using TORMENEX.Core.DisplayObject;
using Newtonsoft.Json;
using Unity;

using RenveLor.Resources.Strings;
using RenveLor.Core.Services;
using RenveLor.Core.Models;
using RenveLor.Core.DisplayObjects;

namespace RenveLor.Core.ViewModels
{
	public class LanguageSettingDialogViewModel : BaseDialogViewModel
	{
		List<BaseDialogButton> commonButtonList;
		public override List<BaseDialogButton> CommonButtonList
		{
			get
			{
				return this.commonButtonList;
			}
		}

		public ObservableCollection<PropertyDisplayObject<string>> LanguageSettingCollection { get; private set; }

		public PropertyDisplayObject<string> SelectedLanguage { get; set; }

		IBaseDialogService baseDialogService;

		public LanguageSettingDialogViewModel(IBaseDialogService baseDialogService)
		{
			this.baseDialogService = baseDialogService;

			this.LanguageSettingCollection = new LanguageDisplayObjectCreator().CreatePropertyObservableCollection();
			// Preselects the entry whose model value matches the language currently in effect.
			this.SelectedLanguage = this.LanguageSettingCollection.GetDisplayObject(LanguageManager.GetCurrentLanguage());

			this.createFooterButtons();
		}

		void createFooterButtons()
		{
			this.commonButtonList = new List<BaseDialogButton>()
			{
				new BaseDialogButton(Resources.Strings.Resources.BUTTON_TITLE_OK, () =>
				{
		            LanguageManager.SetLanguage(this.SelectedLanguage.ModelValue);
		            // The analytics label is read from the application setting after SetLanguage
		            // has run.
		            CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Language, GoogleAnalyticsConsts.GAAction_OK, ApplicationSettingManager.Instance.Setting.Language, 1);
		            this.baseDialogService.Dismiss();

		            // The restart question is queued to the main thread from a background task, so
		            // it is not shown inside this click handler but after Dismiss has been issued.
		            Task.Run(() =>
		            {
		                this.InvokeOnMainThread(this.ShowRestartMessage, true);
		            });
				}, BaseDialogButton.BaseDialogButtonStyleKind.Positive, true),

				new BaseDialogButton(Resources.Strings.Resources.BUTTON_TITLE_CANCEL, () =>
				{
					CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Language, GoogleAnalyticsConsts.GAAction_Cancel, "", 1);
					this.baseDialogService.Dismiss();
				}, BaseDialogButton.BaseDialogButtonStyleKind.Normal, true)
			};
		}

		void ShowRestartMessage()
		{
			var messageService = CDI.Resolve<IMessageDialogService>();
			var result = messageService.ShowQuestion(Resources.Strings.Resources.MESSAGE_TITLE_RESTART_REQUIRED, Resources.Strings.Resources.MESSAGE_BODY_RESTART_REQUIRED, MessageDialogType.Information);

			// A restart happens only when the user confirms and ApplicationManager reports it can
			// close; otherwise the app keeps running with the stored language.
			if (result && TORMENEX.Core.Model.ApplicationManager.Instance.CanClose())
			{
				Mvx.IoCProvider.Resolve<IApplicationService>().Restart();
			}
		}
	}
}
