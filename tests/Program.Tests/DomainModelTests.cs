/*
 * Exercises the site's domain types in memory, without the running program. It covers window
 * placement in CameraSettingsList, per-mode source lists in ObservationPageSettings, and the
 * camera read back from page URLs. It also covers per-computer sub-profiles and the owner-grouped
 * computer list. Each test builds its own objects, except the refresh test, which starts from
 * ObservationPageSettings.Default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Profile;
using Alrovel;
using Alrovel.Service;
using Xunit;

public class DomainModelTests
{
    /// <summary>
    /// Gives every camera a fresh random Id and OwnerId, so no two cameras match by id; the caller
    /// chooses only the name and the owner name.
    /// </summary>
    static Source Camera(string name, string owner = "A")
    {
        return new Source { Id = Guid.NewGuid(), OwnerId = Guid.NewGuid(), Name = name, OwnerName = owner };
    }

    [Fact]
    public void CameraSettingsListGivesTheLowestFreeWindowAndFindsByWindowAndId()
    {
        // Window numbers in order: "first" takes 1 in an empty list, then 0 and 3 are placed by
        // hand. "second" takes the lowest free number, 2, and "four" takes 4. After window 0 is
        // removed, "again" fills 0, the only gap left.
        var list = new CameraSettingsList();
        var first = Camera("first");
        list.Add(first);
        Assert.Equal(1, list.GetCamera(first.Id).WindowNumber);

        list.Add(Camera("zero"), 0);
        list.Add(Camera("three"), 3);
        var second = Camera("second");
        list.Add(second);
        Assert.Equal(2, list.GetCamera(second.Id).WindowNumber);
        list.Add(Camera("four"));
        Assert.Equal("four", list.GetCamera(4).Camera.Name);

        list.RemoveByWindowNumber(0);
        Assert.Null(list.GetCamera(0));
        list.Add(Camera("again"));
        Assert.Equal("again", list.GetCamera(0).Camera.Name);
        Assert.Throws<ArgumentNullException>(() => list.Add(null));
    }

    [Fact]
    public void ModeNameSetsTheWindowCount()
    {
        // "2x3" multiplies out to 6 windows; a name not in that form, such as "4", makes
        // GetMaxWindowCount throw.
        var list = new CameraSettingsList { ModeName = "2x3" };
        Assert.Equal(6, list.Mode.GetMaxWindowCount());
        list.ModeName = "4";
        Assert.ThrowsAny<Exception>(() => list.Mode.GetMaxWindowCount());
    }

    [Fact]
    public void RefreshDropsCamerasThatNoLongerExist()
    {
        var kept = Camera("kept");
        var settings = ObservationPageSettings.Default;
        // With true the list for the mode is created. With false an existing list comes back as
        // the same object, and a mode never created gives null.
        var list = settings.GetSourceList("2x2", true);
        list.Add(kept);
        list.Add(Camera("gone"));
        Assert.Same(list, settings.GetSourceList("2x2", false));
        Assert.Null(settings.GetSourceList("3x3", false));

        // Only "kept" matches a live source by Id and OwnerId, so "gone" leaves the list, and the
        // serialized XML still holds "kept".
        settings.RefreshSourceList(new[] { new VideoSource { Id = kept.Id, OwnerId = kept.OwnerId } });
        Assert.Equal(new[] { "kept" }, list.CameraList.Select(c => c.Camera.Name));
        Assert.Contains("<Name>kept</Name>", settings.ToXElement().ToString());
    }

    /// <summary>
    /// Splits a relative URL at its '?' into page file name and query string, and places it under a
    /// local /pc/ address. GetCamera then sees a request shaped like a browser's.
    /// </summary>
    static HttpRequest Request(string url)
    {
        var parts = url.Split('?');
        return new HttpRequest(parts[0], "http://localhost/pc/" + url, parts[1]);
    }

    [Fact]
    public void GetCameraReadsBackWhatTheNavigateUrlsWrite()
    {
        // The name mixes Cyrillic and an ampersand, so the round trip checks that the navigate URL
        // encodes them and GetCamera decodes them back intact.
        var source = new Source { Id = Guid.NewGuid(), OwnerId = Guid.NewGuid(), SourceWriterId = Guid.NewGuid(), Name = "Въезд & двор", OwnerName = "Сервер-1", SourceWriterName = "W" };
        var live = Request(source.NavigateUrl).GetCamera();
        Assert.Equal(source, live);
        Assert.Equal(source.SourceWriterId, live.SourceWriterId);
        Assert.Equal("Въезд & двор", live.Name);
        Assert.False(live.IsRecord);

        source.PlayTime = new DateTime(2026, 12, 1, 10, 20, 30);
        var record = Request(source.NavigateRecordUrl).GetCamera();
        Assert.True(record.IsRecord);
        Assert.Equal(source.PlayTime, record.PlayTime);

        // An unparsable replayTime still yields a camera, with a fixed default time. A malformed
        // cameraGuid or replay flag gives null, and replay=false with no camera gives an empty
        // camera.
        Assert.Equal(new DateTime(1601, 1, 1), Request("Replay.aspx?cameraGuid=" + source.Id + "&replay=true&replayTime=never").GetCamera().PlayTime);
        Assert.True(Request("Replay.aspx?replay=false").GetCamera().IsEmpty);
        Assert.Null(Request("Replay.aspx?cameraGuid=bad").GetCamera());
        Assert.Null(Request("Replay.aspx?replay=maybe").GetCamera());
    }

    [Fact]
    public void ComputerProfileListDropsSubProfilesUnusedForAMonth()
    {
        var list = new ComputerProfileList();
        var recent = list["recent"];
        // Moving the visit date 32 days back puts "old" past the month limit. The next lookup
        // prunes it, while "recent" stays the same object.
        list["old"].LastUserVisitDate = DateTime.Now.AddDays(-32);
        Assert.Same(recent, list["recent"]);
        Assert.Equal(new[] { "recent" }, list.SubProfileList.Select(p => p.ComputerCookie));
        // An empty computer cookie is refused as a key.
        Assert.Throws<ArgumentException>(() => list[""]);
    }

    /// <summary>
    /// The indexer hands out one fixed ComputerProfileList for the "ComputerProfileList" property
    /// and ignores writes. This lets the sub-profile extension methods run without a profile
    /// provider.
    /// </summary>
    class Profile : ProfileBase
    {
        public ComputerProfileList List = new ComputerProfileList();
        public override object this[string propertyName]
        {
            get { return propertyName == "ComputerProfileList" ? List : null; }
            set { }
        }
    }

    [Fact]
    public void SubProfileIsPerComputerUnlessGeneralSettingsAreUsed()
    {
        var profile = new Profile();
        var first = profile.GetSubProfile("first");
        Assert.NotSame(first, profile.GetSubProfile("second"));
        Assert.Same(first, profile.GetSubProfile("first"));

        // Once the generic sub-profile has UseGeneralSettings set, every computer cookie gets that
        // same object back.
        var general = profile.GetGenericSubProfile("first");
        general.UseGeneralSettings = true;
        Assert.Same(general, profile.GetSubProfile("first"));
        Assert.Same(general, profile.GetSubProfile("second"));
        Assert.Equal(Pages.Translation, general.StartPage);
    }

    [Fact]
    public void ComputersAreGroupedByOwnerAndSortedWithTheirCamerasIgnoringCase()
    {
        Guid a = Guid.NewGuid(), b = Guid.NewGuid();
        // Owner b appears under two owner names, yet the expected group is called "beta", so
        // grouping goes by OwnerId. Sorting ignores case: "Alpha" comes before "beta" and "door"
        // before "Store".
        var sources = new List<VideoSource>
        {
            new VideoSource { Name = "yard", OwnerId = b, OwnerName = "beta" },
            new VideoSource { Name = "Gate", OwnerId = a, OwnerName = "Alpha" },
            new VideoSource { Name = "door", OwnerId = b, OwnerName = "renamed" },
            new VideoSource { Name = "Store", OwnerId = b, OwnerName = "beta" },
        };
        var computers = CameraListUtils.MakeSortedComputerList(sources);
        Assert.Equal(new[] { "Alpha", "beta" }, computers.Select(c => c.Name));
        Assert.Equal(new[] { "door", "Store", "yard" }, computers[1].VideoSources.Select(s => s.Name));
        Assert.Empty(CameraListUtils.MakeSortedComputerList(new List<VideoSource>()));
        Assert.Throws<ArgumentNullException>(() => CameraListUtils.MakeSortedComputerList(null));
    }
}
