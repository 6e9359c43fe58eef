/*
 * A proxy settings dialog. On Loaded it fills the radio buttons and text boxes from
 * ProxySettingManager and decrypts any stored password. On OK it validates the manual fields, then
 * stores the settings with the password encrypted and saves them. It also passes the plain
 * password to HttpClientService, which applies the change right away.
 */
using TORMENEX.Utils;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using System.Windows;
using System.Windows.Controls;

namespace RenveLor.Wpf.Views;

/// <summary>
/// Interaction logic for ProxyDialogView.xaml
/// </summary>
public partial class ProxyDialogView : Window
{
    /// <summary>
    /// Encrypts and decrypts the proxy password, keyed by data type and user name. It is resolved
    /// once so that loading and saving use the same service.
    /// </summary>
    private IProtectedDataService protectService;
    public ProxyDialogView()
    {
        InitializeComponent();

        this.protectService = CDI.Resolve<IProtectedDataService>();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        WindowUtil.HideIcon(this);
    }

    /// <summary>
    /// Checks the buttons in the order No, Auto, Manual and returns the first one checked. If none
    /// is checked, it falls back to PM_AUTO.
    /// </summary>
    private ProxyMode getSelectedType()
    {
        if (this.radioButtonNo.IsChecked ?? false)
        {
            return ProxyMode.PM_NONE;
        }
        else if(this.radioButtonAuto.IsChecked ?? false){

            return ProxyMode.PM_AUTO;
        }
        else if (this.radioButtonManual.IsChecked ?? false)
        {
            return ProxyMode.PM_MANUAL;
        }

        return ProxyMode.PM_AUTO;
    }

    private void ButtonOK_Click(object sender, RoutedEventArgs e)
    {
        var gaService = CDI.Resolve<IGoogleAnalyticsService>();

        // Only manual mode requires an address and a port. If either is empty, W0016 is shown and
        // the dialog stays open.
        if (this.radioButtonManual.IsChecked.HasValue)
        {
            if (this.radioButtonManual.IsChecked.Value == true)
            {
                if (string.IsNullOrEmpty(this.textBoxAddress.Text) ||
                    (string.IsNullOrEmpty(this.textBoxPort.Text)))

                {
                    CDI.Resolve<IMessageDialogService>().ShowError(ErrorCode.W0016, GoogleAnalyticsConsts.GACategory_PC_Proxy);
                    return;
                }
            }
        }

        // The port is parsed in every mode. A failed parse leaves port at 0, and that value is
        // stored when the mode is not manual.
        var isParsedPort = int.TryParse(this.textBoxPort.Text, out var port);

        if (this.radioButtonManual.IsChecked ?? false)
        {
            // The valid range is 0 to 65535. For example, "8080" passes, while "70000" parses but
            // is rejected with W0017.
            if (port < 0 || port > 65535 || !isParsedPort)
            {
                CDI.Resolve<IMessageDialogService>().ShowError(ErrorCode.W0017, GoogleAnalyticsConsts.GACategory_PC_Proxy);
                return;
            }
        }

        var mode = this.getSelectedType();

        gaService.TrackEvent(GoogleAnalyticsConsts.GAAction_ProxySetting, GoogleAnalyticsConsts.GAAction_Proxy, mode.GetProxyKind(), 1);

        // Address and user are stored as typed even when the mode is not manual. The password is
        // encrypted together with the user name, which Window_Loaded must pass again to decrypt
        // it.
        ProxySettingManager.Instance.SetSetting(mode,
            addr: this.textBoxAddress.Text,
            port: port,
            user: this.textBoxUser.Text,
            pass: this.protectService.GetEncryptedString(ProtectedDataType.KIND_PROXY_PASSWORD, data: this.passwordBoxPass.Password, user: this.textBoxUser.Text));

        ProxySettingManager.Instance.SaveSettingAsync();

        // The HTTP client receives the plain password, and its address is read back from the
        // setting stored just above.
        HttpClientService.Instance.SetProxyInformation(new ProxyInformation
        {
            Mode = this.getSelectedType(),
            Address = ProxySettingManager.Instance.Setting.ProxyAddress,
            Port = port,
            User = this.textBoxUser.Text,
            Password = this.passwordBoxPass.Password,
        });

        // Setting DialogResult closes a window shown with ShowDialog and returns this value.
        this.DialogResult = true;
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // An unknown stored mode selects Auto, the same fallback that getSelectedType uses.
        switch (ProxySettingManager.Instance.Setting.ProxyType)
        {
            case ProxyMode.PM_AUTO:
                this.radioButtonAuto.IsChecked = true;
                break;

            case ProxyMode.PM_NONE:
                this.radioButtonNo.IsChecked = true;
                break;
            case ProxyMode.PM_MANUAL:
                this.radioButtonManual.IsChecked = true;
                break;
            default:
                this.radioButtonAuto.IsChecked = true;
                break;
        }

        this.textBoxAddress.Text = ProxySettingManager.Instance.Setting.ProxyAddress;
        this.textBoxPort.Text = ProxySettingManager.Instance.Setting.ProxyPort.ToString();
        this.textBoxUser.Text = ProxySettingManager.Instance.Setting.ProxyUser;


        // Decryption runs only when a password is stored. It uses the stored user name, not
        // whatever the text box holds later.
        if (!string.IsNullOrEmpty(ProxySettingManager.Instance.Setting.ProxyPassword))
        {
            this.passwordBoxPass.Password = this.protectService.GetDecryptedString(ProtectedDataType.KIND_PROXY_PASSWORD,
                data: ProxySettingManager.Instance.Setting.ProxyPassword,
                user: ProxySettingManager.Instance.Setting.ProxyUser);
        }
    }

    private void radioButtonChanged(object sender, RoutedEventArgs e)
    {
        // The manual fields stay enabled only while Manual is checked. A null IsChecked disables
        // them.
        this.panelManual.IsEnabled = this.radioButtonManual.IsChecked.GetValueOrDefault();
    }
}
