using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using HtmlAgilityPack;
using Xunit;

// The tests share one running site and database: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// Drives the running site over HTTP as a browser does: GET a page, then post its form back with
    /// __VIEWSTATE, __EVENTVALIDATION, the inputs and the clicked control's name or __EVENTTARGET.
    /// </summary>
    public class Browser : IDisposable
    {
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("PRACTICE_URL") ?? "http://127.0.0.1:8080";

        private readonly HttpClient client;
        public string Url { get; private set; }
        public string Html { get; private set; }
        public HttpStatusCode Status { get; private set; }
        public HtmlDocument Document { get; private set; }

        public Browser()
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true })
            { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromMinutes(5) };
        }

        public Browser Get(string path)
        {
            return Read(client.GetAsync(path).Result);
        }

        /// <summary>Posts the page's form with its current values, the given ones on top, as a click on button.</summary>
        public Browser Click(string button, IDictionary<string, string> values = null, IDictionary<string, Tuple<string, byte[]>> files = null)
        {
            var form = Inputs();
            form[Name(button)] = Document.DocumentNode.SelectSingleNode("//input[@name='" + Name(button) + "']")?.GetAttributeValue("value", "") ?? "";
            return Post(form, values, files);
        }

        /// <summary>Posts the form back as a LinkButton or AutoPostBack control does (__EVENTTARGET).</summary>
        public Browser PostBack(string target, IDictionary<string, string> values = null, string argument = "")
        {
            var form = Inputs();
            form["__EVENTTARGET"] = Name(target);
            form["__EVENTARGUMENT"] = argument;
            return Post(form, values, null);
        }

        /// <summary>The full name of the first form field whose name is or ends with $id.</summary>
        public string Name(string id)
        {
            var node = Document.DocumentNode.Descendants().FirstOrDefault(n => n.GetAttributeValue("name", "") == id
                || n.GetAttributeValue("name", "").EndsWith("$" + id)
                || n.GetAttributeValue("id", "").EndsWith("_" + id) && n.GetAttributeValue("href", "").Contains("__doPostBack"));
            if (node == null) return id;
            var name = node.GetAttributeValue("name", "");
            if (name != "") return name;
            // A LinkButton names its target only in its href: javascript:__doPostBack('ctl00$main$lnk','')
            var href = WebUtility.HtmlDecode(node.GetAttributeValue("href", ""));
            int start = href.IndexOf('\'') + 1;
            return href.Substring(start, href.IndexOf('\'', start) - start);
        }

        public Dictionary<string, string> Inputs()
        {
            var form = new Dictionary<string, string>();
            foreach (var n in Document.DocumentNode.SelectNodes("//input[@name]|//select[@name]|//textarea[@name]") ?? Enumerable.Empty<HtmlNode>())
            {
                string name = n.GetAttributeValue("name", ""), type = n.GetAttributeValue("type", "text").ToLower();
                if (n.Name == "select")
                {
                    var option = n.SelectSingleNode(".//option[@selected]") ?? n.SelectSingleNode(".//option");
                    if (option != null) form[name] = WebUtility.HtmlDecode(option.GetAttributeValue("value", option.InnerText));
                }
                else if (n.Name == "textarea") form[name] = WebUtility.HtmlDecode(n.InnerText);
                else if (type == "submit" || type == "button" || type == "image" || type == "file") continue;
                else if ((type == "checkbox" || type == "radio") && !n.Attributes.Contains("checked")) continue;
                else form[name] = WebUtility.HtmlDecode(n.GetAttributeValue("value", type == "checkbox" ? "on" : ""));
            }
            return form;
        }

        private Browser Post(Dictionary<string, string> form, IDictionary<string, string> values, IDictionary<string, Tuple<string, byte[]>> files)
        {
            foreach (var v in values ?? new Dictionary<string, string>())
            {
                if (v.Value == null) form.Remove(Name(v.Key)); else form[Name(v.Key)] = v.Value;
            }
            var action = WebUtility.HtmlDecode(Document.DocumentNode.SelectSingleNode("//form")?.GetAttributeValue("action", "") ?? "");
            var target = new Uri(new Uri(Url), action == "" ? Url : action);
            var content = new MultipartFormDataContent();
            foreach (var f in form) content.Add(new StringContent(f.Value), f.Key);
            foreach (var f in files ?? new Dictionary<string, Tuple<string, byte[]>>())
            {
                // A browser names each file part's type (the server reads it, e.g. image or not).
                var part = new ByteArrayContent(f.Value.Item2);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(System.Web.MimeMapping.GetMimeMapping(f.Value.Item1));
                content.Add(part, Name(f.Key), f.Value.Item1);
            }
            return Read(client.PostAsync(target, content).Result);
        }

        private Browser Read(HttpResponseMessage response)
        {
            Status = response.StatusCode;
            Url = response.RequestMessage.RequestUri.ToString();
            Html = response.Content.ReadAsStringAsync().Result;
            Document = new HtmlDocument();
            Document.LoadHtml(Html);
            return this;
        }

        public string Text(string id)
        {
            var node = Document.DocumentNode.Descendants().FirstOrDefault(n => n.Id == id || n.Id.EndsWith("_" + id));
            return node == null ? null : WebUtility.HtmlDecode(node.InnerText).Trim();
        }

        /// <summary>A name no other test uses.</summary>
        public static string Fresh(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>Form values from name, value pairs.</summary>
        public static Dictionary<string, string> Values(params string[] pairs)
        {
            var values = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) values[pairs[i]] = pairs[i + 1];
            return values;
        }

        public void Dispose() { client.Dispose(); }
    }
}
