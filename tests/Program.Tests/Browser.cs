/*
 * Drives the site over HTTP as a single browser whose cookies persist across requests, so a
 * sign-in carries over to later pages. Send issues a GET or POST without following redirects and
 * turns the response into a Page holding its status, Location, content headers and body. Open
 * follows Location headers until a response has none. Post rebuilds the form a browser would
 * submit from the page's HTML and applies the caller's overrides, and PostBack and SignIn build on
 * it. PageAssert checks that a response is a redirect to a given path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

/// <summary>
/// One browser on the started site: its own cookies (session, sign-in, computer cookie), no
/// automatic redirects, and forms posted back with the values a browser would send.
/// </summary>
public class Browser : IDisposable
{
    public class Page
    {
        public string Path, Html, Location, ContentType, Disposition;
        public HttpStatusCode Status;

        /// <summary>
        /// Script blocks are removed before the other tags so their code does not appear in the
        /// text; each removal leaves a space so words on either side stay apart, and entities are
        /// decoded last.
        /// </summary>
        public string Text { get { return WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, "<script.*?</script>", " ", RegexOptions.Singleline), "<[^>]+>", " ")); } }

        public string Field(string name)
        {
            // The lookahead only requires the name attribute somewhere in the same tag, before the
            // next '<', so the value is found whether it comes before or after the name. Gives
            // null when no such input has a value.
            var value = Regex.Match(Html, "<input(?=[^<]*name=\"" + Regex.Escape(name) + "\")[^<]*?value=\"([^\"]*)\"");
            return value.Success ? WebUtility.HtmlDecode(value.Groups[1].Value) : null;
        }

        public XElement Xml(string field)
        {
            return XElement.Parse(Field(field));
        }
    }

    readonly CookieContainer _cookies = new CookieContainer();
    readonly HttpClient _client;

    public Browser(string userAgent = "Mozilla/5.0 (X11; Linux x86_64)")
    {
        // Redirects are not followed so tests can see the 302 status and its Location; the shared
        // cookie container keeps the session and sign-in cookies between calls.
        _client = new HttpClient(new HttpClientHandler { CookieContainer = _cookies, AllowAutoRedirect = false });
        _client.DefaultRequestHeaders.Add("User-Agent", userAgent);
        _client.DefaultRequestHeaders.Add("Accept-Language", "ru-RU");
    }

    Page Send(string path, HttpContent form)
    {
        // Absolute http: URLs pass through unchanged, which Open relies on. Path keeps only the
        // part before '?', so a later Post goes back to the page without its query.
        var url = path.StartsWith("http:") ? path : ProgramFixture.Site + path;
        var response = form == null ? _client.GetAsync(url).Result : _client.PostAsync(url, form).Result;
        return new Page
        {
            Path = path.Split('?')[0],
            Status = response.StatusCode,
            Location = response.Headers.Location == null ? null : response.Headers.Location.ToString(),
            ContentType = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.MediaType,
            Disposition = response.Content.Headers.ContentDisposition == null ? null : response.Content.Headers.ContentDisposition.ToString(),
            Html = response.Content.ReadAsStringAsync().Result
        };
    }

    public Page Get(string path)
    {
        return Send(path, null);
    }

    /// <summary>
    /// Follows redirects from the path and gives the page where they end.
    /// </summary>
    public Page Open(string path)
    {
        // Each Location is resolved against the last URL, so both relative and absolute redirects
        // work; there is no limit on how many are followed.
        var url = new Uri(ProgramFixture.Site + path);
        var page = Get(url.ToString());
        while (page.Location != null) page = Get((url = new Uri(url, page.Location)).ToString());
        return page;
    }

    /// <summary>
    /// Posts the page's form: its hidden and text fields, checked boxes and selected options,
    /// changed by the values given (null removes a field).
    /// </summary>
    public Page Post(Page page, params string[] nameValues)
    {
        var fields = new Dictionary<string, string>();
        // Each match runs from "<input" to the next '<'. Unnamed inputs, submit and button inputs,
        // and unchecked checkboxes or radios are left out. A checked checkbox sends "on" whatever
        // its value attribute says, while a checked radio sends its value.
        foreach (Match input in Regex.Matches(page.Html, "<input[^<]*"))
        {
            var tag = input.Value;
            var name = Regex.Match(tag, "name=\"([^\"]*)\"").Groups[1].Value;
            var type = Regex.Match(tag, "type=\"([^\"]*)\"").Groups[1].Value;
            if (name == "" || type == "submit" || type == "button" || ((type == "checkbox" || type == "radio") && !tag.Contains("checked=\"checked\""))) continue;
            fields[name] = WebUtility.HtmlDecode(Regex.Match(tag, "value=\"([^\"]*)\"").Groups[1].Value);
            if (type == "checkbox") fields[name] = "on";
        }
        // The first option marked selected is used, otherwise the first option, as for a
        // single-choice list. The pattern needs name to be the select's first attribute and value
        // to follow selected.
        foreach (Match select in Regex.Matches(page.Html, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
        {
            var option = Regex.Match(select.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            if (!option.Success) option = Regex.Match(select.Value, "<option value=\"([^\"]*)\"");
            if (option.Success) fields[select.Groups[1].Value] = WebUtility.HtmlDecode(option.Groups[1].Value);
        }
        // Overrides are read in name/value pairs, so the array length must be even. For example
        // ("a", "1", "b", null) sets a to 1 and drops b.
        for (int i = 0; i < nameValues.Length; i += 2)
        {
            if (nameValues[i + 1] == null) fields.Remove(nameValues[i]);
            else fields[nameValues[i]] = nameValues[i + 1];
        }
        return Send(page.Path, new FormUrlEncodedContent(fields));
    }

    /// <summary>
    /// Posts back as a link button or __doPostBack call does.
    /// </summary>
    public Page PostBack(Page page, string target, params string[] nameValues)
    {
        // The event fields come first so values passed by the caller can still replace them.
        return Post(page, new[] { "__EVENTTARGET", target, "__EVENTARGUMENT", "" }.Concat(nameValues).ToArray());
    }

    public Page SignIn(string user = "operator", string password = "operator1", string path = "/pc/login.aspx")
    {
        // The button's name and value are added here because Post never collects submit inputs.
        return Post(Get(path), "Login2$UserName", user, "Login2$Password", password, "Login2$LoginButton", "OK");
    }

    public string Cookie(string name)
    {
        var cookie = _cookies.GetCookies(new Uri(ProgramFixture.Site))[name];
        return cookie == null ? null : cookie.Value;
    }

    public void DropCookie(string name)
    {
        // The cookie must exist; the indexer gives null for a missing name, and setting Expired on
        // it fails.
        _cookies.GetCookies(new Uri(ProgramFixture.Site))[name].Expired = true;
    }

    public void Dispose()
    {
        _client.Dispose();
    }
}

public static class PageAssert
{
    /// <summary>
    /// Only 302 Found passes; the Location only has to end with the expected path, compared
    /// case-insensitively.
    /// </summary>
    public static void RedirectsTo(string expected, Browser.Page page)
    {
        Assert.Equal(HttpStatusCode.Found, page.Status);
        Assert.EndsWith(expected, page.Location, StringComparison.OrdinalIgnoreCase);
    }
}
