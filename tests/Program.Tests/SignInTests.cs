/*
 * Signs in through Browser as a user would, with good and bad credentials and through the login
 * handler. Checks start-page and device routing and logout against the service's session list and
 * the stored profile files. Two tests change shared state, the failed-try count and the frames
 * folder; the folder is put back in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

/// <summary>
/// Sign-in, start-page and design routing, and logout on the started site.
/// </summary>
[Collection("Program")]
public class SignInTests
{
    [Fact]
    public void SignInReachesTheStartPageAndAWrongPasswordShowsTheServiceMessage()
    {
        using (var browser = new Browser())
        {
            // A wrong password returns the login page itself with status 200, showing the
            // service's message in a visible block. The user name is kept in the field.
            var wrong = browser.SignIn("operator", "bad");
            Assert.Equal(HttpStatusCode.OK, wrong.Status);
            Assert.Contains("Неверный пароль.", wrong.Text);
            Assert.Contains("style.display = 'block'", wrong.Html);
            Assert.Equal("operator", browser.Get("/pc/login.aspx").Field("Login2$UserName"));

            PageAssert.RedirectsTo("/pc/default.aspx", browser.SignIn());
            PageAssert.RedirectsTo("/pc/observation.aspx", browser.Get("/pc/default.aspx"));
            // The site uses its ASP.NET session id as the service session id, so the service knows
            // the session opened at sign-in.
            Assert.Contains("Въезд", ServiceTests.Call(c => c.GetVideoSourceList(browser.Cookie("ASP.NET_SessionId"), "operator", "operator1")).Select(s => s.Name));
            // The stored profile file never holds the password.
            Assert.DoesNotContain("operator1", StoredProfile("operator"));

            // The password is kept in the session alone: a sign-in that outlives it is sent to sign in.
            browser.DropCookie("ASP.NET_SessionId");
            // Dropping the session cookie makes the next page send the browser back to sign in.
            PageAssert.RedirectsTo("/pc/login.aspx", browser.Get("/pc/default.aspx"));
        }
    }

    static string StoredProfile(string user)
    {
        return File.ReadAllText(Path.Combine(ProgramFixture.Root, "site/App_Data/Profiles", user + ".xml"));
    }

    [Fact]
    public void TheFourthWrongTryWaitsTenSeconds()
    {
        using (var browser = new Browser())
        {
            // After three failed sign-ins the next request waits 10 to 20 s; the one after returns
            // within 5 s.
            for (int i = 0; i < 3; i++) browser.SignIn("nobody", "bad");
            var watch = Stopwatch.StartNew();
            browser.Get("/pc/login.aspx");
            Assert.InRange(watch.Elapsed.TotalSeconds, 10, 20);
            watch.Restart();
            browser.Get("/pc/login.aspx");
            Assert.InRange(watch.Elapsed.TotalSeconds, 0, 5);
        }
    }

    [Fact]
    public void LoginHandlerAnswersTheCommandResultOrTheError()
    {
        using (var browser = new Browser())
        {
            // An unknown user and a wrong password give the same answer.
            Assert.Equal("Error:Неверный пароль.", browser.Get("/Login.ashx?loginName=operator&loginPassword=bad").Html);
            Assert.Equal("Error:Неверный пароль.", browser.Get("/Login.ashx?loginName=nobody&loginPassword=bad").Html);
            PageAssert.RedirectsTo("/pc/login.aspx", browser.Get("/pc/default.aspx"));

            // A successful handler call returns the command result as XML and signs the browser
            // in.
            var result = System.Xml.Linq.XElement.Parse(browser.Get("/Login.ashx?loginName=guard&loginPassword=guard1").Html);
            Assert.Equal("0", (string)result.Element("HResult"));
            Assert.Equal("Вход выполнен успешно.", (string)result.Element("InfoDescription"));
            PageAssert.RedirectsTo("/pc/observation.aspx", browser.Get("/pc/default.aspx"));
            Assert.DoesNotContain("guard1", StoredProfile("guard"));
        }

        // A first language with a quality value, or one no culture has, keeps the site's culture.
        foreach (var language in new[] { "ru;q=0.9", "zz-ZZ" })
            using (var client = new HttpClient())
            {
                // TryAddWithoutValidation lets the header carry these values as given.
                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept-Language", language);
                Assert.Equal("Error:Неверный пароль.", client.GetStringAsync(ProgramFixture.Site + "/Login.ashx?loginName=operator&loginPassword=bad").Result);
            }
    }

    [Fact]
    public void RootAndStartPageRouteByDeviceStartPageAndLastPage()
    {
        using (var phone = new Browser("Mozilla/5.0 (iPhone; CPU iPhone OS 17_0 like Mac OS X) Mobile"))
        using (var browser = new Browser())
        {
            // A phone user agent goes to the mobile site, any other to the PC site.
            PageAssert.RedirectsTo("/mobile/default.aspx", phone.Get("/default.aspx"));
            PageAssert.RedirectsTo("/pc/default.aspx", browser.Get("/default.aspx"));
            PageAssert.RedirectsTo("/pc/login.aspx", browser.Get("/pc/default.aspx"));

            browser.SignIn();
            // Start page 2 sends the default page to Replay.
            browser.Get("/pc/SourceCommandHandler.ashx?userprofilestartpage=2");
            PageAssert.RedirectsTo("/pc/Replay.aspx", browser.Get("/pc/default.aspx"));

            // With start page 6 the default page follows the last page visited, and each visit
            // updates it.
            browser.Get("/pc/SourceCommandHandler.ashx?userprofilestartpage=6");
            browser.Get("/pc/EventList.aspx");
            PageAssert.RedirectsTo("/pc/EventList.aspx", browser.Get("/pc/default.aspx"));
            browser.Get("/pc/UserCommands.aspx");
            PageAssert.RedirectsTo("/pc/UserCommands.aspx", browser.Get("/pc/default.aspx"));
        }
    }

    [Fact]
    public void LogoutClosesTheServiceSessionAndSignsOut()
    {
        using (var browser = new Browser())
        {
            browser.SignIn();
            var session = browser.Cookie("ASP.NET_SessionId");
            Assert.Contains(ServiceTests.CallService(s => s.GetSessionList("operator", "operator1")), s => s.SessionId == session);

            var page = browser.Get("/pc/UserCommands.aspx");
            // The logout postback closes the service session and signs the browser out.
            PageAssert.RedirectsTo("/default.aspx", browser.PostBack(page, "PageSelector1$LogoutButton"));
            Assert.DoesNotContain(ServiceTests.CallService(s => s.GetSessionList("operator", "operator1")), s => s.SessionId == session);
            PageAssert.RedirectsTo("/pc/login.aspx", browser.Get("/pc/default.aspx"));
        }
    }

    [Fact]
    public void SignInIsRefusedWhileTheFramesFolderIsMissing()
    {
        var frames = Path.Combine(ProgramFixture.Root, "site/frames");
        // Moving the folder away makes the login page show its message and refuse the sign-in.
        Directory.Move(frames, frames + ".moved");
        try
        {
            using (var browser = new Browser())
            {
                Assert.Contains("Не найдена папка frames на сервере.", browser.Get("/pc/login.aspx").Text);
                var refused = browser.SignIn();
                Assert.Equal(HttpStatusCode.OK, refused.Status);
                Assert.Contains("Ошибка! Не найдена папка frames на сервере.", refused.Text);
            }
        }
        finally
        {
            // Moves the folder back even when an assertion fails, so later tests find it.
            Directory.Move(frames + ".moved", frames);
        }
    }
}
