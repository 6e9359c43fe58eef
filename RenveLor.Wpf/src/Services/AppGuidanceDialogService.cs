/*
 * Fills the guidance dialog base with its content: button captions mapped to styles taken from the
 * application resources, four content pages, each a view paired with its own view model, and the
 * title. Each override replaces the whole collection instead of adding to it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using TORMENEX.Services;

namespace RenveLor.Wpf.Services
{
	/// <summary>
	/// ガイダンスの表示に使われるUserConrol,ViewModel,ボタンタイトル,ボタンスタイルを保持するクラスです.
	/// </summary>
	public class AppGuidanceDialogService : GuidanceDialogServiceBase
	{
		public override void SetButtonTitlesAndStyles()
		{
			// The keys are the captions shown on the buttons; a style missing from the resources
			// becomes null because of the as cast.
			ButtonTitleAndStyleList = new Dictionary<string, Style>()
			{
				{ "前へ", Application.Current.Resources["NormalTextButtonStyle"] as Style },
				{ "次へ", Application.Current.Resources["PositiveTextButtonStyle"] as Style },
				{ "完了", Application.Current.Resources["PositiveTextButtonStyle"] as Style },
			};
		}

		public override void SetViewAndViewModelList()
		{
			//ここではあくまで割り当てるのみ.
			ViewAndViewModelList = new Dictionary<UserControl, object>()
			{
				{ new Views.ContentView(),new Core.ViewModels.ContentViewModel("Page1") },
				{ new Views.ContentView(),new Core.ViewModels.ContentViewModel("Page2") },
				{ new Views.ContentView(),new Core.ViewModels.ContentViewModel("Page3") },
				{ new Views.ContentView(),new Core.ViewModels.ContentViewModel("Page4") },
			};
		}

		public override void SetTitle()
		{
			Title = "Title";
		}
	}
}
