/*
 * Base for web-backed dialog view models. It supplies the user agent and bridge name, decodes
 * messages from the page and routes notifications to a virtual handler. It sends JSON back to the
 * page by raising ExecuteScriptHandler with a script on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Core.ViewModels.Web;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace RenveLor.Core.ViewModels;

public class GeneralWebViewModel : MvxViewModel
{
    public string UserAgentValue { get; }

    public readonly string JSBridgeName = "bridge";
    private GeneralWeb2AppDecoder decoder;

    protected IBaseDialogService service;


    public GeneralWebViewModel()
    {
        UserAgentValue = HttpClientService.Instance.MakeCanvasUserAgent();
    }

    /// <summary>
    /// Resolves the MvvmCross dispatcher on each call.
    /// </summary>
    protected static async Task InvokeOnMainThreadAsync(Action action)
    {
        await Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(action);
    }
    
    private void InitWeb2AppDecoder()
    {
        decoder = new GeneralWeb2AppDecoder
        {
            QueryDecodeFinishAction = DidFinishQueryDecode,
            NotifyDecodeFinishAction = DidFinishNotifyDecode
        };
    }

    /// <summary>
    /// The decoder is built on first use; decoding runs through Task.Run, off the calling thread.
    /// </summary>
    public void DecodeWeb2AppCommunication(string content)
    {
        if (this.decoder == null)
        {
            InitWeb2AppDecoder();
        }
        Task.Run(() => decoder.Decode(content));
    }

    private void DidFinishQueryDecode(QueryDecodeResult result)
    {
        switch (result.Action)
        {
        }
    }

    /// <summary>
    /// Does nothing here; subclasses override it to act on notifications.
    /// </summary>
    protected virtual void DidFinishNotifyDecode(NotifyDecodeResult result)
    {
        switch (result.Action)
        {
        }
    }

    
    public event EventHandler<string> ExecuteScriptHandler;

    public void NotifyFileDownloadCanceledToWeb()
    {
        SendDataToWeb("fileDownloadCanceled", null);
    }
    
    private void SendDataToWeb(string key, object obj)
    {
        try
        {
            // For example, key "fileDownloadCanceled" with null gives
            // {"fileDownloadCanceled":null}, sent as
            // app2WebCommunication('{"fileDownloadCanceled":null}').
            var data = new Dictionary<string, object> { { key, obj } };
            var jsonData = JsonConvert.SerializeObject(data);
            App2WebCommunication(jsonData);
        }
        catch (Exception)
        {
            
        }
    }
    private void App2WebCommunication(string jsonData)
    {
        InvokeOnMainThreadAsync(() =>
        {
            // Nothing is sent when no handler is attached.
            ExecuteScriptHandler?.Invoke(this, @"app2WebCommunication('" + jsonData + "')");
        });
    }
}
