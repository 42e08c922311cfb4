/*
 * Drives the journal page through a signed-in Browser against the running program. Fresh records
 * are first put in the journal through service calls made in sessions of their own. Rows parses
 * the rendered table, Target finds the postback name behind a link, and Apply posts the filter
 * form. The class belongs to the "Program" collection, so it shares the started site and does not
 * run alongside the other classes in that collection.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Alrovel.Service;
using Xunit;

/// <summary>
/// The event journal page over the stand-in's journal: filters, sorting, page size and paging.
/// </summary>
[Collection("Program")]
public class EventListTests
{
    /// <summary>
    /// The user command journaled as "Выполнена команда Включить свет"; the first-visit test
    /// expects that text after running it.
    /// </summary>
    static readonly Guid LightsOn = new Guid("47CC3417-B57C-4AA7-B223-08E5DA746C32");

    /// <summary>
    /// Runs a user command the given number of times in a session of its own, so the journal holds
    /// that many more records on the first computer, and waits for the next second: the journal's
    /// time range, set at sign-in, counts whole seconds.
    /// </summary>
    static void RunCommands(int count)
    {
        // A fresh session id keeps these calls apart from any browser's own service session.
        var session = Guid.NewGuid().ToString("N");
        for (int i = 0; i < count; i++) ServiceTests.Call(c => c.ExecuteUserCommand(session, LightsOn, "guard", "guard1"));
        System.Threading.Thread.Sleep(1100);
    }

    static string[][] Rows(Browser.Page page)
    {
        // Each match yields four html-decoded cells in page order: record number, event type, time
        // and description, used below as r[0] to r[3]. A row without exactly this markup is not
        // counted.
        return Regex.Matches(page.Html, "<tr class=\"EventRecord\">\\s*<td>(\\d+)</td>\\s*<td>([^<]*)</td>\\s*<td>([^<]*)</td>\\s*<td>([^<]*)</td>")
            .Cast<Match>().Select(m => m.Groups.Cast<Group>().Skip(1).Select(g => WebUtility.HtmlDecode(g.Value)).ToArray()).ToArray();
    }

    static int[] Ids(Browser.Page page)
    {
        return Rows(page).Select(r => int.Parse(r[0])).ToArray();
    }

    /// <summary>
    /// The postback target of the link button with the given text.
    /// </summary>
    static string Target(Browser.Page page, string text)
    {
        // The postback name may be quoted with ' or with its entity &#39;. When no link carries
        // the text, the failed match gives an empty string, which the mobile paging check relies
        // on.
        return Regex.Match(page.Html, "__doPostBack\\((?:&#39;|')([^&']*)(?:&#39;|'),[^>]*>" + Regex.Escape(text) + "</a>").Groups[1].Value;
    }

    static Browser.Page Apply(Browser browser, Browser.Page page, string computer, string type, DateTime from, DateTime to)
    {
        // Sets both filter lists and writes the two date boxes as day.month.year
        // hours:minutes:seconds, then presses the apply button.
        return browser.Post(page, "DropDownList1", computer, "EventTypeFilterList", type, "ApplyButton", "Применить",
            "DateTimeLeft$TextBoxDateTime", from.ToString("dd.MM.yyyy H:mm:ss"), "DateTimeRight$TextBoxDateTime", to.ToString("dd.MM.yyyy H:mm:ss"));
    }

    [Fact]
    public void FirstVisitListsTheLastHourNewestFirstWithTheComputerAndTypeLists()
    {
        RunCommands(2);
        using (var browser = new Browser())
        {
            browser.SignIn();
            var page = browser.Get("/pc/EventList.aspx");
            var ids = Ids(page);
            // Before any sort click the rows come newest first, so record numbers fall down the
            // page.
            Assert.Equal(ids.OrderByDescending(i => i), ids);
            Assert.Contains(Rows(page), r => r[3] == "Выполнена команда Включить свет");
            // Each time is parsed in the ru-RU culture and must lie in the last hour. The extra
            // minute allows for records journaled just before the window was taken at sign-in.
            Assert.All(Rows(page), r => Assert.InRange(DateTime.Parse(r[2], new System.Globalization.CultureInfo("ru-RU")), DateTime.Now.AddHours(-1).AddMinutes(-1), DateTime.Now));
            // The first computer is preselected in the computer list.
            Assert.Contains("<option selected=\"selected\" value=\"bafc863d-6dec-4ee1-9c84-8598fdb2755e\">Сервер-1</option>", page.Html);
            Assert.Equal(new[] { "Все типы событий", "Вход пользователя", "Команда пользователя", "Начало трансляции", "Остановка трансляции" },
                Regex.Matches(Regex.Match(page.Html, "id=\"EventTypeFilterList\">.*?</select>", RegexOptions.Singleline).Value, ">([^<]+)</option>").Cast<Match>().Select(m => m.Groups[1].Value));
        }
    }

    [Fact]
    public void ApplyListsOnlyTheComputerTypeAndTimeRangeAskedFor()
    {
        var session = Guid.NewGuid().ToString("N");
        var store = new Guid("98EA1856-EB02-4165-B234-5B88BFA2E93E");
        var server2 = new Guid("812B38D5-8558-4AEE-8550-E5A7336D249C");
        // Starts a stream of the camera "склад" on the second server in a session of its own, so
        // that computer's journal gains a stream-start record.
        ServiceTests.Call(c => c.StartVideoStream(session, store, server2, server2, new System.Drawing.Size(1, 1), new System.Drawing.Size(1, 1), 50, 5, 5, false, DateTime.Now, "c", "s", "guard", "guard1"));
        RunCommands(1);
        using (var browser = new Browser())
        {
            browser.SignIn();
            // Filter type "3" is what the row checks below tie to "Начало трансляции".
            var page = Apply(browser, browser.Get("/pc/EventList.aspx"), server2.ToString(), "3", DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1));
            var rows = Rows(page);
            Assert.NotEmpty(rows);
            // The hour list of the left date control offers 24 entries.
            Assert.Equal(24, Regex.Matches(Regex.Match(page.Html, "name=\"DateTimeLeft\\$HoursList0\".*?</select>", RegexOptions.Singleline).Value, "<option").Count);
            Assert.Contains(rows, r => r[3] == "Начата трансляция камеры склад");
            Assert.All(rows, r => Assert.Equal("Начало трансляции", r[1]));
            Assert.All(rows, r => Assert.EndsWith("камеры склад", r[3]));

            // A range that ended a day ago matches nothing, so no rows render and the page shows
            // its no-events message instead.
            var empty = Apply(browser, page, server2.ToString(), "0", DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1));
            Assert.Empty(Rows(empty));
            Assert.Contains("Нет событий, удовлетворяющих условиям отбора.", empty.Text);
        }
    }

    [Fact]
    public void SortHeaderSortsAndASecondClickReverses()
    {
        RunCommands(1);
        using (var browser = new Browser())
        {
            browser.SignIn();
            var page = browser.Get("/pc/EventList.aspx");
            // The first click on the description header gives descending ordinal order, with the
            // header image class SortAscImage. The second click flips both, and the date header
            // then shows as unsorted.
            page = browser.PostBack(page, Target(page, "Описание"));
            var descriptions = Rows(page).Select(r => r[3]).ToList();
            Assert.Equal(descriptions.OrderByDescending(d => d, StringComparer.Ordinal), descriptions);
            Assert.Contains("id=\"ListView1_SortByDescriptionImage\" class=\"SortAscImage\"", page.Html);

            page = browser.PostBack(page, Target(page, "Описание"));
            descriptions = Rows(page).Select(r => r[3]).ToList();
            Assert.Equal(descriptions.OrderBy(d => d, StringComparer.Ordinal), descriptions);
            Assert.Contains("id=\"ListView1_SortByDescriptionImage\" class=\"SortDescImage\"", page.Html);
            Assert.Contains("id=\"ListView1_SortByDateImage\" class=\"UnsortedImage\"", page.Html);
        }
    }

    [Fact]
    public void PagesHaveTheProfilesSizeAndThePagerMovesBetweenThem()
    {
        // Twelve extra records ensure more than one page at ten rows per page.
        RunCommands(12);
        using (var browser = new Browser())
        {
            browser.SignIn();
            var settings = browser.Get("/pc/UserSettings.aspx");
            // The page size is saved in the user's profile, which the journal page then reads.
            browser.Post(settings, "ELRowCountList", "10", "SaveButton", "Сохранить");

            var first = browser.Get("/pc/EventList.aspx");
            Assert.Equal(10, Ids(first).Length);
            var second = browser.PostBack(first, Target(first, "2"));
            // Paging has no gap or overlap: if the first page ends at record n, the second starts
            // at n-1.
            Assert.Equal(Ids(first).Last() - 1, Ids(second).First());
            Assert.Equal(Ids(first), Ids(browser.PostBack(second, Target(second, "Первая"))));

            var mobile = browser.Get("/mobile/EventList.aspx");
            // The mobile journal shows no numbered page link, only ">>" and "<<", and these must
            // land on the same rows as the PC pager.
            Assert.Equal("", Target(mobile, "2"));
            var next = browser.PostBack(mobile, Target(mobile, ">>"));
            Assert.Equal(Ids(second), Ids(next));
            Assert.Equal(Ids(first), Ids(browser.PostBack(next, Target(next, "<<"))));
        }
    }

    [Fact]
    public void AJournalRequestTheServerDoesNotAnswerShowsItsMessage()
    {
        using (var browser = new Browser())
        {
            browser.SignIn();
            var page = browser.Get("/pc/EventList.aspx");
            // Kills the host through the pid file, so the next journal request gets no answer.
            ProgramFixture.Run("-c 'kill $(cat run/host.pid) && sleep 1'");
            try
            {
                var failed = browser.Post(page, "ApplyButton", "Применить");
                Assert.Matches("<span id=\"ListView1_[^\"]*ErrorLable[^\"]*\" class=\"Error\">Нет связи с видеосервером.</span>", failed.Html);
            }
            finally
            {
                // Restarts the host and rewrites its pid file even when the assertion fails, so
                // later tests and the fixture's stop command find it running.
                ProgramFixture.Run("-c 'nohup mono out/host/RvnHost.exe > run/host.log 2>&1 & echo $! > run/host.pid; sleep 2'");
            }
        }
    }
}
