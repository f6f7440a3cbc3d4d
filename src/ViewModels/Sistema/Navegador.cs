/*
 * Holds a URL and a bindable page title for a browser-style page, with optional query parameters
 * added to the URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using commerce.Views;
using Xamarin.Forms;

namespace commerce.ViewModels.Sistema
{
    class Navegador : ViewModels.Base
    {
        private string _PageTitle;

        public string Url { get; set; }

        internal Navegador(string aUrl, Dictionary<string, object> aParams = null)
        {
            this.Url = aUrl;
            // Each key and value is URL-encoded, and every value must be non-null because ToString
            // is called on it. For example, {a:"x y", b:2} appends "?a=x+y&b=2".
            if (aParams != null) this.Url += "?" + String.Join("&", aParams.Select(a => String.Format("{0}={1}", WebUtility.UrlEncode(a.Key), WebUtility.UrlEncode(a.Value.ToString()))));
        }

        public string PageTitle
        {
            get
            {
                return _PageTitle;
            }
            set
            {
                SetProperty(ref _PageTitle, value);
            }
        }
    }
}
