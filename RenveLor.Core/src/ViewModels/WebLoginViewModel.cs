/*
 * Backs a web login dialog that finishes in one of two ways. StartHttpListen waits on ListenUrl
 * and stores the result as AccessToken, or the page reports that registration finished and its
 * user name is stored. Either way the dialog is dismissed.
 */
using System.Threading.Tasks;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Core.ViewModels.Web;
using Newtonsoft.Json;

namespace RenveLor.Core.ViewModels;

using System;
using System.Collections.Generic;
using System.Web;

public class WebLoginViewModel : GeneralWebViewModel
{
    /// <summary>
    /// Injected page script that hides the #back_btn element once the document root exists.
    /// </summary>
    public const string HideBack = @"
            new MutationObserver((_, o) => {
                const root = document.documentElement;
                if (root) {
                    root.insertAdjacentHTML('afterbegin', '<style>#back_btn { display: none !important; }</style>');
                    o.disconnect();
                }
            }).observe(document, {childList: true, subtree: true});";

    public WebLoginViewModel(IBaseDialogService service, string requestUrl, string listenUrl = null)
    {
        this.service = service;
        RequestUrl = requestUrl;
        ListenUrl = listenUrl;
        
        // Set only for request URLs containing "canvasworkspace".
        NeedHideBack = RequestUrl.Contains("canvasworkspace");
    }

    public string RequestUrl { get; }
    public string ListenUrl { get; }
    public string AccessToken { get; private set; }
    public string UserName { get; set; }
    public bool NeedHideBack { get; }
    
    public async Task StartHttpListen()
    {
        if (string.IsNullOrEmpty(ListenUrl))
        {
            // Without a listen URL nothing waits and the dialog stays open.
            return;
        }
        // The state query value from RequestUrl is passed to the listener together with ListenUrl.
        var state = HttpUtility.ParseQueryString(RequestUrl)["state"];
        AccessToken = await OAuthUtil.StartHttpListen(ListenUrl, state);
        service.Dismiss();
    }

    protected override void DidFinishNotifyDecode(NotifyDecodeResult result)
    {
        switch (result.Action)
        {
            case NotifyDecodeAction.RegisterFinished:
                var data = JsonConvert.DeserializeObject<Dictionary<string, string>>(result.Data?.ToString() ?? "");
                // Registration completion also dismisses the dialog, so AccessToken stays unset on
                // this path.
                UserName = data!["userName"];
                service.Dismiss();
                break;
        }
    }
}
