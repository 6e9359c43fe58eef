/*
 * Sends an analytics event when the line pattern combo box changes selection, but only while its
 * drop-down list is open, so changes not picked from that list are not reported.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using MvvmCross.Platforms.Wpf.Views;
using System.Windows.Controls;

namespace RenveLor.Wpf.Views;

/// <summary>
/// Interaction logic for PropertyView.xaml
/// </summary>
public partial class PropertyView : MvxWpfView
{

    /// <summary>
    /// フラグ
    /// 初回読み込み時にイベントが連続で発火した場合のフィルター
    /// </summary>
    private bool selectLinePattern = false;
    public PropertyView()
    {
        this.InitializeComponent();
    }

    private void ComboBoxLinePattern_DropDownClosed(object sender, EventArgs e)
    {
        this.selectLinePattern = false;
    }

    private void ComboBoxLinePattern_DropDownOpened(object sender, EventArgs e)
    {
        this.selectLinePattern = true;
    }

    private void ComboBoxLinePattern_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // This is true only between DropDownOpened and DropDownClosed, so selection changes fired
        // while items load or a binding sets the value are skipped.
        if (this.selectLinePattern)
        {
            CDI.Resolve<IGoogleAnalyticsService>().TrackEvent(GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Properties, GoogleAnalyticsConsts.GAAction_DashPattern, "", 1);
        }
    }
}
