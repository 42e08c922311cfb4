/*
 * Tests of the user commands and user settings pages, driven through signed-in Browser instances.
 * They check the command buttons, run a command through the handler and look for its journal entry
 * through the service, and check where /default.aspx redirects after settings are saved. The
 * Program collection keeps these tests from running in parallel with one another, while the users'
 * stored settings carry over from one test to the next.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

/// <summary>
/// The user commands page and the user settings page.
/// </summary>
[Collection("Program")]
public class CommandsAndSettingsTests
{
    /// <summary>
    /// Takes the table by id, then the value of each input whose onclick calls
    /// commandHistory.addCommand with a braced GUID (quotes appear HTML-encoded as &amp;#39;).
    /// Captions come back in page order, and the result is empty when the table is missing.
    /// </summary>
    static string[] Buttons(Browser.Page page, string table)
    {
        var html = Regex.Match(page.Html, "<table id=\"" + table + "\".*?</table>", RegexOptions.Singleline).Value;
        return Regex.Matches(html, "value=\"([^\"]*)\" onclick=\"commandHistory.addCommand\\(&#39;\\{[0-9a-f-]{36}\\}&#39;").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    /// <summary>
    /// The settings page is fetched fresh so the form carries the stored values; the given fields
    /// override them and SaveButton is added as the clicked button.
    /// </summary>
    static Browser.Page Save(Browser browser, params string[] fields)
    {
        return browser.Post(browser.Get("/pc/UserSettings.aspx"), fields.Concat(new[] { "SaveButton", "Сохранить" }).ToArray());
    }

    [Fact]
    public void CommandsAreListedInTheirOrderAndRunThroughTheHandler()
    {
        using (var browser = new Browser())
        {
            browser.SignIn();
            var page = browser.Get("/pc/UserCommands.aspx");
            var expected = new[] { "Включить свет", "Открыть ворота", "Сигнал тревоги" };
            Assert.Equal(expected, Buttons(page, "Table1"));
            Assert.Equal(expected, Buttons(page, "Table2"));
            Assert.Contains("&#39;Команда отправлена.&#39;); return false;", page.Html);

            // The handler is called directly with a command GUID; then the journal for the last
            // minute, read through the service, must hold the entry for the alarm command.
            var result = XElement.Parse(browser.Get("/pc/SourceCommandHandler.ashx?usercommand={6B13BE31-82BD-4B7C-9598-B7317EEA3C2F}").Html);
            Assert.Equal("0", (string)result.Element("HResult"));
            Assert.Equal("Команда была успешно выполнена.", (string)result.Element("InfoDescription"));
            var session = Guid.NewGuid().ToString("N");
            Assert.Contains(ServiceTests.Call(c =>
            {
                var request = c.GetJournal(session, DateTime.Now.AddMinutes(-1), DateTime.Now, ServiceTests.Server1, 2, true, Alrovel.Service.ESortType.SortByNumber, 1000, "guard", "guard1");
                return c.GetJournalRange(session, request, 0, 1000, "guard", "guard1");
            }), r => r.Description == "Выполнена команда Сигнал тревоги");
        }
        using (var guest = new Browser())
        {
            guest.SignIn("guest", "guest1");
            var page = guest.Get("/pc/UserCommands.aspx");
            Assert.Contains("Список команд пользователя пуст.", page.Text);
            Assert.Empty(Buttons(page, "Table1"));
        }
    }

    [Fact]
    public void SavedSettingsAreUsedOnTheNextVisit()
    {
        using (var browser = new Browser())
        {
            browser.SignIn();
            var settings = browser.Get("/pc/UserSettings.aspx");
            // Defaults for operator: Translation start mode, 15 event rows, individual settings
            // checked.
            Assert.Contains("value=\"Translation\" checked=\"checked\"", settings.Html);
            Assert.Contains("<option selected=\"selected\" value=\"15\">", settings.Html);
            Assert.Matches("<input[^>]*name=\"UseIndividualSettingsCheckBox\"[^>]*checked", settings.Html);

            // HiddenField1 sets the page to go to after saving, and removing the camera-title
            // field posts it unchecked.
            PageAssert.RedirectsTo("/pc/observation.aspx", browser.Post(settings, "ModeFirstRadioButtonList", "Events", "ELRowCountList", "10",
                "IsCameraTitleVisibleCheckBox", null, "HiddenField1", "observation.aspx", "SaveButton", "Сохранить"));
            Assert.Contains(", false, false, videoGridNames);", browser.Get("/pc/observation.aspx").Html);
            PageAssert.RedirectsTo("/pc/EventList.aspx", browser.Get("/pc/default.aspx"));
            Assert.Contains("<option selected=\"selected\" value=\"10\">", browser.Get("/pc/UserSettings.aspx").Html);

            // With OverwriteSettingsField false, saving Replay is expected not to change the start
            // page, so default still goes to the event list.
            Save(browser, "ModeFirstRadioButtonList", "Replay", "OverwriteSettingsField", "false");
            PageAssert.RedirectsTo("/pc/EventList.aspx", browser.Get("/pc/default.aspx"));
        }
    }

    [Fact]
    public void IndividualSettingsBelongToOneComputerAndGeneralOnesToAll()
    {
        using (var first = new Browser())
        using (var second = new Browser())
        {
            first.SignIn("guard", "guard1");
            second.SignIn("guard", "guard1");
            // Each Browser has its own cookies and so counts as another computer: the individual
            // choice by first leaves second on the default observation page.
            Save(first, "ModeFirstRadioButtonList", "UserCommands");
            PageAssert.RedirectsTo("/pc/UserCommands.aspx", first.Get("/pc/default.aspx"));
            PageAssert.RedirectsTo("/pc/observation.aspx", second.Get("/pc/default.aspx"));

            // Saving with the box cleared changes the general settings, which both computers now
            // follow.
            Save(first, "UseIndividualSettingsCheckBox", null, "ModeFirstRadioButtonList", "Replay");
            PageAssert.RedirectsTo("/pc/Replay.aspx", first.Get("/pc/default.aspx"));
            PageAssert.RedirectsTo("/pc/Replay.aspx", second.Get("/pc/default.aspx"));
            Assert.DoesNotMatch("<input[^>]*name=\"UseIndividualSettingsCheckBox\"[^>]*checked", second.Get("/pc/UserSettings.aspx").Html);

            // Once second saves with the box checked, the assert expects first to start on
            // UserCommands again, its earlier individual choice.
            Save(second, "UseIndividualSettingsCheckBox", "on");
            PageAssert.RedirectsTo("/pc/UserCommands.aspx", first.Get("/pc/default.aspx"));
        }
    }

    [Fact]
    public void ADesignChangeMovesToThePagesOfThatDesign()
    {
        using (var browser = new Browser())
        {
            browser.SignIn();
            // Saving a new design redirects to the same settings page of that design, and the root
            // default page then follows the design.
            PageAssert.RedirectsTo("/mobile/UserSettings.aspx", Save(browser, "DesignSelectorDropDownList", "Mobile"));
            PageAssert.RedirectsTo("/mobile/default.aspx", browser.Get("/default.aspx"));
            Assert.Contains("<option selected=\"selected\" value=\"Mobile\">", browser.Get("/mobile/UserSettings.aspx").Html);

            PageAssert.RedirectsTo("/pc/UserSettings.aspx", Save(browser, "DesignSelectorDropDownList", "Pc"));
            PageAssert.RedirectsTo("/pc/default.aspx", browser.Get("/default.aspx"));
        }
    }
}
