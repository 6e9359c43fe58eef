/*
 * Takes a JSON message from a web page and forwards web-to-app requests to a GeneralWebViewModel.
 * A message acts only when "method" is "web2AppCommunication" and "params" is an object with a
 * "query" entry. That entry's text goes to DecodeWeb2AppCommunication. A null view model, bad JSON
 * or a missing key does nothing.
 */
using RenveLor.Core.ViewModels;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RenveLor.Wpf.Views.Web
{
    public class WebJSReceiver
    {
        public static void Receive(GeneralWebViewModel viewModel, 
            string data)
        {
            if (viewModel == null)
            {
                return;
            }
            try
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(data);
                // The dictionary indexer throws if "method" is absent; the catch below absorbs it.
                if (dic?["method"] is string str)
                {
                    if (str == "web2AppCommunication")
                    {
                        // Example: {"method":"web2AppCommunication","params":{"query":"a=1"}}
                        // passes "a=1" to the view model.
                        object parameter = GetParamter(dic?["params"], "query");
                        if (parameter != null)
                        {
                            viewModel.DecodeWeb2AppCommunication(parameter.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static object GetParamter(object dic, string key)
        {
            if (dic == null)
            {
                return null;
            }
            try
            {
                // The nested value arrives as a JSON token, so its text is parsed a second time. A
                // missing key or invalid JSON throws and yields null.
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, object>>(dic.ToString() ?? "");
                return parameters?[key];
            }
            catch
            {
                return null;
            }
        }
    }
}
