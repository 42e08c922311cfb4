/*
 * Tests the web client's live view, replay, video source selector and the .ashx handlers their
 * scripts call, each test through its own signed-in Browser session. Most tests send commands as
 * query strings and then read the stored profile XML back from observation.aspx or Replay.aspx to
 * see what changed. Stream builds the SourceCommandHandler request that starts a translation, and
 * List picks one named CameraSettingsList out of a profile. One test drives a real Chromium
 * through Playwright instead. All tests share the "Program" collection, so xUnit runs them one
 * after another rather than in parallel.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Alrovel;
using Microsoft.Playwright;
using Xunit;

/// <summary>
/// Live view, replay, the video source selector and the handlers their scripts call.
/// </summary>
[Collection("Program")]
public class ViewTests
{
    /// <summary>
    /// Entrance is the braced form of ServiceTests.Entrance; the other three are fixed braced GUIDs
    /// that the tests pass as camera or owner ids.
    /// </summary>
    static readonly string Entrance = ServiceTests.Entrance.ToString("B"), Server1 = "{BAFC863D-6DEC-4EE1-9C84-8598FDB2755E}";
    static readonly string Store = "{98EA1856-EB02-4165-B234-5B88BFA2E93E}", Server2 = "{812B38D5-8558-4AEE-8550-E5A7336D249C}";

    /// <summary>
    /// The owner id fills both the owner and writer parameters, and translate is the negation of
    /// replay, so a live request carries translate=True&amp;replay=False. The more argument is
    /// appended as it stands and must start with &amp;.
    /// </summary>
    static string Stream(string camera, string owner, bool replay, string channel, string more = "")
    {
        return "/pc/SourceCommandHandler.ashx?cameraGuid=" + camera + "&cameraOwnerGuid=" + owner + "&cameraWriterGuid=" + owner +
            "&translate=" + !replay + "&replay=" + replay + "&mode=2x2&quality=High&fps=12&resolution=640x480&framesperblock=10&channelId=" + channel + "&streamId=0" + more;
    }

    /// <summary>
    /// Single throws when the profile has no list of that name or has two, so a missing list fails
    /// the calling test.
    /// </summary>
    static XElement List(XElement settings, string name)
    {
        return settings.Elements("CameraSettingsList").Single(l => (string)l.Element("Name") == name);
    }

    [Fact]
    public void ObservationWritesTheProfileListsWithoutCamerasThatNoLongerExist()
    {
        using (var browser = new Browser())
        {
            browser.SignIn();
            // An empty body is the addsource success answer.
            Assert.Equal("", browser.Get("/pc/SourceListCommandHandler.ashx?command=addsource&isReplay=false&listName=2x2&windowNumber=3&sourceId=" + Entrance).Html);
            // A newly generated camera id is unknown to the server, so the start request answers
            // with an Error: prefix. The checks below show it did not enter the 2x2 list.
            Assert.StartsWith("Error:", browser.Get(Stream(Guid.NewGuid().ToString("B"), Server1, false, "c")).Html);

            var list = List(browser.Get("/pc/observation.aspx").Xml("ObservationProfile"), "2x2");
            Assert.Equal(new[] { "Въезд" }, list.Descendants("Camera").Select(c => (string)c.Element("Name")));
            Assert.Equal("3", (string)list.Descendants("WindowNumber").Single());
        }
    }

    [Fact]
    public void ReplayTakesTheCameraOfItsUrlIntoTheFirstWindow()
    {
        using (var browser = new Browser())
        {
            browser.SignIn();
            var camera = new Source { Id = ServiceTests.Entrance, OwnerId = new Guid(Server1), SourceWriterId = new Guid(Server1), Name = "Въезд", OwnerName = "Сервер-1", PlayTime = new DateTime(2026, 12, 1, 8, 0, 0) };
            var culture = Thread.CurrentThread.CurrentCulture;
            // The thread switches to ru-RU only while NavigateRecordUrl is read, and the old
            // culture is put back at once so later code on this thread keeps its own culture.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
            var url = camera.NavigateRecordUrl;
            Thread.CurrentThread.CurrentCulture = culture;
            var settings = browser.Get("/pc/" + url).Xml("ReplayProfile");
            var window = settings.Descendants("CameraSettings").Single();
            Assert.Equal(ServiceTests.Entrance, new Guid((string)window.Element("Camera").Element("Id")));
            Assert.Equal("true", (string)window.Element("Camera").Element("IsRecord"));
            // PlayTime comes back in sortable form with no offset.
            Assert.Equal("2026-12-01T08:00:00", (string)window.Element("Camera").Element("PlayTime"));
            // The URL's camera lands in window 0 of a list named 1x1.
            Assert.Equal("0", (string)window.Element("WindowNumber"));
            Assert.Equal("1x1", (string)settings.Element("CameraSettingsList").Element("Name"));
        }
    }

    [Fact]
    public void SelectorListsComputersAndCamerasSortedOrSaysThereAreNone()
    {
        using (var browser = new Browser())
        {
            // Before sign-in, the selector page shows the signed-out message instead of a list.
            Assert.Contains("Пользователь вышел из системы.", browser.Get("/pc/videosourceselector.aspx").Text);
            browser.SignIn();
            // Collects the text of every span with this exact style, in page order, joined by
            // commas. This shows each server followed by its cameras.
            var titles = new Func<string, string>(query => string.Join(",", Regex.Matches(browser.Get("/pc/videosourceselector.aspx" + query).Html,
                "<span style=\"padding-left:6px;\">([^<]*)</span>").Cast<Match>().Select(m => m.Groups[1].Value)));
            Assert.Equal("Сервер-1,Въезд,Стоянка,Сервер-2,Двор,склад", titles(""));
            // With selectSourceWithRecords only cameras with records stay, and their servers are
            // still listed.
            Assert.Equal("Сервер-1,Въезд,Сервер-2,склад", titles("?selectSourceWithRecords=true"));
            Assert.Equal("2", browser.Get("/pc/videosourceselector.aspx").Field("ComputersCount"));
        }
        using (var guest = new Browser())
        {
            // The guest account sees no cameras, and the page says so for both the live and the
            // records view.
            guest.SignIn("guest", "guest1");
            Assert.Contains("Нет доступных видеокамер.", guest.Get("/pc/videosourceselector.aspx").Text);
            Assert.Contains("Нет видеокамер с записями.", guest.Get("/pc/videosourceselector.aspx?selectSourceWithRecords=true").Text);
        }
    }

    [Fact]
    public void SourceListCommandsChangeTheProfileListsAndListSources()
    {
        using (var browser = new Browser())
        {
            browser.SignIn();
            var handler = "/pc/SourceListCommandHandler.ashx?";
            browser.Get(handler + "command=setmode&isReplay=false&listName=3x3&mode=3x3");
            browser.Get(handler + "command=addsource&isReplay=false&listName=3x3&windowNumber=4&sourceId=" + Entrance);
            // A second addsource to window 4 is answered with Error:, while the same source goes
            // into window 5 on the next line.
            Assert.StartsWith("Error:", browser.Get(handler + "command=addsource&isReplay=false&listName=3x3&windowNumber=4&sourceId=" + Store).Html);
            browser.Get(handler + "command=addsource&isReplay=false&listName=3x3&windowNumber=5&sourceId=" + Store);
            // Removing window 4 leaves only the camera in window 5, which is what the check on the
            // 3x3 list expects.
            browser.Get(handler + "command=removesource&isReplay=false&listName=3x3&windowNumber=4");
            // Replay commands carry no listName and still change the replay profile's list.
            browser.Get(handler + "command=addsource&isReplay=true&windowNumber=0&sourceId=" + Store);
            browser.Get(handler + "command=setmode&isReplay=true&mode=2x2");

            var observation = browser.Get("/pc/observation.aspx");
            // The page script opens the grid on the 3x3 list that setmode chose.
            Assert.Contains("videoGrid = new VideoGrid(document.getElementById('ObservationProfile').value, '3x3'", observation.Html);
            var list = List(observation.Xml("ObservationProfile"), "3x3");
            Assert.Equal("3x3", (string)list.Element("ModeName"));
            Assert.Equal(new[] { "склад" }, list.Descendants("Camera").Select(c => (string)c.Element("Name")));
            var replay = browser.Get("/pc/Replay.aspx").Xml("ReplayProfile").Element("CameraSettingsList");
            Assert.Equal("2x2", (string)replay.Element("ModeName"));
            Assert.Equal("true", (string)replay.Descendants("IsRecord").Single());

            // getlist answers an XML document with one Source element per camera the user may see,
            // four here.
            var live = XElement.Parse(browser.Get(handler + "command=getlist").Html);
            Assert.Equal(4, live.Elements("Source").Count());
            var records = XElement.Parse(browser.Get(handler + "command=getlist&selectSourceWithRecords=true").Html);
            // With the records filter, two sources come back and each is marked IsRecord true.
            Assert.Equal(new[] { "true", "true" }, records.Elements("Source").Select(s => (string)s.Element("IsRecord")));
        }
    }

    [Fact]
    public async Task ACameraChosenInTheSelectorForTheFirstWindowOfANewProfileIsShown()
    {
        using (var playwright = await Playwright.CreateAsync())
        {
            // Chromium runs from a fixed path with the sandbox off and background network and
            // component updates disabled.
            var chromium = await playwright.Chromium.LaunchAsync(new BrowserTypeLaunchOptions { ExecutablePath = "/usr/bin/chromium", Args = new[] { "--no-sandbox", "--disable-background-networking", "--disable-component-update" } });
            var page = await chromium.NewPageAsync();
            await page.GotoAsync(ProgramFixture.Site + "/pc/login.aspx");
            await page.FillAsync("#Login2_UserName", "guard");
            await page.FillAsync("#Login2_Password", "guard1");
            await page.ClickAsync("#Login2_LoginButton");
            await page.ClickAsync("text=Выберите видеокамеру");
            await page.ClickAsync("text=Сервер-1");
            await page.ClickAsync("text=Въезд");
            // Each Playwright wait throws on timeout, so a camera that never shows a frame image
            // fails the test.
            await page.WaitForURLAsync("**/pc/observation.aspx");
            await page.WaitForSelectorAsync("img[src*='FramesHandler.ashx']");
            await chromium.CloseAsync();
        }
    }

    [Fact]
    public void LiveStreamStartsGivesFramesKeepsItsSettingsAndStops()
    {
        using (var browser = new Browser())
        {
            browser.SignIn();
            var translation = browser.Get(Stream(Entrance, Server1, false, "live")).Html;
            // A started translation is answered with its id as a lower-case braced GUID.
            Assert.Matches("^\\{[0-9a-f-]{36}\\}$", translation);
            // A request with no camera only changes the 2x2 mode's quality and fps.
            browser.Get("/pc/SourceCommandHandler.ashx?mode=2x2&replay=false&quality=Low&fps=3");
            var list = List(browser.Get("/pc/observation.aspx").Xml("ObservationProfile"), "2x2");
            // The camera keeps the High and 12 it was started with, while the list's Mode takes
            // Low and 3 and is marked IsModified.
            Assert.Equal(new[] { "High", "12" }, new[] { (string)list.Descendants("Quality").Last(), (string)list.Descendants("Fps").Last() });
            Assert.Equal(new[] { "Low", "3", "true" }, new[] { (string)list.Element("Mode").Element("Quality"), (string)list.Element("Mode").Element("Fps"), (string)list.Element("IsModified") });

            // Gives the stream time to deliver a first block of frames.
            Thread.Sleep(300);
            // Blocks are separated by '|' and their fields by ';'. Only the first block is read.
            var block = browser.Get("/pc/FramesHandler.ashx?channelId=live&lastBlocksCount=1").Html.Split('|')[0].Split(';');
            // The first fields are the camera id in lower case, the stream id 0 sent by Stream,
            // and the translation id.
            Assert.Equal(new[] { Entrance.ToLower(), "0", translation }, block.Take(3));
            // Fields 7 to 10 repeat the resolution, fps and framesperblock that Stream sent. Field
            // 6 holds the frame number fetched next.
            Assert.Equal(new[] { "640", "480", "12", "10", "x" }, block.Skip(7).Take(5));
            var frame = browser.Get("/pc/FramesHandler.ashx?inline=true&translationId=" + translation + "&frameNumber=" + block[6]);
            Assert.Equal("image/jpeg", frame.ContentType);
            // The file name is the translation id without braces or dashes, then an underscore and
            // the frame number. For example, {ab-cd} and frame 5 give abcd_5.jpg.
            Assert.Equal("inline; filename=" + translation.Trim('{', '}').Replace("-", "") + "_" + block[6] + ".jpg", frame.Disposition);

            // translate=false together with the translationId stops the translation. After that,
            // the channel gives no more blocks.
            Assert.Equal("", browser.Get("/pc/SourceCommandHandler.ashx?cameraGuid=" + Entrance + "&cameraOwnerGuid=" + Server1 + "&translate=false&replay=false&channelId=live&translationId=" + translation).Html);
            Assert.Equal("", browser.Get("/pc/FramesHandler.ashx?channelId=live&lastBlocksCount=1").Html);
        }
    }

    [Fact]
    public void ReplayStreamMovesToTheTimeGivenAndKeepsIt()
    {
        using (var browser = new Browser())
        {
            browser.SignIn();
            // A camera id the server cannot resolve is answered with an Error: text instead of an
            // id.
            Assert.Equal("Error:Нет доступной информации.", browser.Get(Stream("{A6A3894B-91CC-4EEF-B903-3626323CEFBA}", Server1, true, "replay")).Html);
            // replayTime is written in day.month.year form with a 24-hour time.
            var translation = browser.Get(Stream(Store, Server2, true, "replay", "&replayTime=01.12.2026 09:00:00")).Html;
            Assert.Matches("^\\{[0-9a-f-]{36}\\}$", translation);

            var handler = "/pc/SourceCommandHandler.ashx?translationId=" + translation + "&replayCommand=";
            // The stop command answers an XML result whose HResult is 0, and it moves playback to
            // the time given.
            Assert.Equal("0", (string)XElement.Parse(browser.Get(handler + "stop&replayTime=01.12.2026 10:00:00").Html).Element("HResult"));
            // Matching only 10:00:0 lets the seconds digit advance while frames play.
            Assert.Contains("01.12.2026 10:00:0", browser.Get("/pc/FramesHandler.ashx?channelId=replay&lastBlocksCount=1").Html);
            // The replay page's date box keeps the time the stop command set.
            Assert.Equal("01.12.2026 10:00:00", browser.Get("/pc/Replay.aspx").Field("DateTimeControl1$TextBoxDateTime"));

            // setReplayTime takes Windows file-time ticks. The block then shows the hour without a
            // leading zero.
            browser.Get(handler + "setReplayTime&replayTimeTicks=" + new DateTime(2026, 12, 2, 7, 30, 0, DateTimeKind.Utc).ToFileTimeUtc());
            Assert.Contains("02.12.2026 7:30:0", browser.Get("/pc/FramesHandler.ashx?channelId=replay&lastBlocksCount=1").Html);
            // stopChannelId ends the channel, so the frames handler then answers an empty body.
            browser.Get("/pc/SourceCommandHandler.ashx?stopChannelId=replay");
            Assert.Equal("", browser.Get("/pc/FramesHandler.ashx?channelId=replay&lastBlocksCount=1").Html);
        }
    }

    [Fact]
    public void HandlersAnswerAnErrorAndPagesSendToSignInASignedOutUser()
    {
        using (var browser = new Browser())
        {
            // Handlers answer a signed-out user with an Error: body rather than a redirect.
            foreach (var handler in new[] { "SourceCommandHandler.ashx?stopChannelId=c", "SourceListCommandHandler.ashx?command=getlist", "FramesHandler.ashx?channelId=c" })
                Assert.Equal("Error:Пользователь вышел из системы.", browser.Get("/pc/" + handler).Html);
            // A page request follows the redirect: the final answer is OK, and the path ends at
            // the pc sign-in page, even for a mobile page.
            var page = browser.Open("/mobile/EventList.aspx");
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.EndsWith("/web/pc/login.aspx", page.Path);
        }
    }
}
