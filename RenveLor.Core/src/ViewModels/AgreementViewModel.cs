/*
 * Backs an agreement dialog that shows the page at RequestUrl with a title and agree text;
 * OkCommand records agreement and dismisses the dialog.
 */
namespace RenveLor.Core.ViewModels;

using Services;

public class AgreementViewModel : GeneralWebViewModel
{
    /// <summary>
    /// Injected page script: once the document root exists it adds a style hiding header and
    /// footer, then stops observing.
    /// </summary>
    public const string HideHF = @"
            new MutationObserver((_, o) => {
                const root = document.documentElement;
                if (root) {
                    root.insertAdjacentHTML('afterbegin', '<style>header,footer{display:none!important}</style>');
                    o.disconnect();
                }
            }).observe(document, {childList: true, subtree: true});";

    private bool agreeChecked;

    public AgreementViewModel(IBaseDialogService service, string requestUrl,
        string title, string agreeText, bool needAgree = false)
    {
        this.service = service;
        RequestUrl = requestUrl;
        Title = title;
        AgreeText = agreeText;
        NeedAgree = needAgree;
        // When no agreement is required, the check box starts ticked.
        agreeChecked = !NeedAgree;
    }

    public string RequestUrl { get; }
    public string Title { get; }
    public string AgreeText { get; }
    public bool NeedAgree { get; }

    /// <summary>
    /// Stays false unless the dialog is closed through OkCommand.
    /// </summary>
    public bool Agreed { get; private set; }

    public bool AgreeChecked
    {
        get => agreeChecked;
        set => SetProperty(ref agreeChecked, value);
    }

    private PropertyBindableCommand okCommand;

    public PropertyBindableCommand OkCommand => okCommand ??= new PropertyBindableCommand(() =>
    {
        Agreed = true;
        service.Dismiss();
    });
}
