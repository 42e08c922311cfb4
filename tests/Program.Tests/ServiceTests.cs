/*
 * Calls the service over BasicHttpBinding at the address in the site's web.config, through either
 * contract. Call and CallService each open a channel factory and dispose of it when the lambda
 * returns. Results must therefore be read or copied into arrays inside the lambda. Start and
 * Journal fix the stream and journal arguments that the assertions below depend on.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using Alrovel.Service;
using Xunit;

/// <summary>
/// RvnService over HTTP in the stand-in host, at the address the site's web.config gives: through
/// the web site's proxy contract for the operations it carries, and through the service's own
/// contract for the others.
/// </summary>
[Collection("Program")]
public class ServiceTests
{
    /// <summary>
    /// The account used throughout; the other test classes reuse the same pair.
    /// </summary>
    const string User = "operator", Password = "operator1";
    internal static readonly Guid Entrance = new Guid("22FED85E-3355-4E74-9811-947B22EEA084"), Server1 = new Guid("BAFC863D-6DEC-4EE1-9C84-8598FDB2755E");
    internal static readonly Guid Parking = new Guid("A6A3894B-91CC-4EEF-B903-3626323CEFBA");
    static readonly Guid EntrancePtz = new Guid("AFE53267-1492-4EFC-BC46-E93B8475A1D9");

    /// <summary>
    /// xUnit makes a new instance per test, so each test works in its own service session.
    /// </summary>
    readonly string _session = Guid.NewGuid().ToString("N");

    /// <summary>
    /// Reads the one endpoint element of web.config; Single throws if there is none or more than
    /// one.
    /// </summary>
    static readonly EndpointAddress Address = new EndpointAddress((string)XDocument.Load(Path.Combine(ProgramFixture.Root, "site/web.config")).Descendants("endpoint").Single().Attribute("address"));

    internal static T Call<T>(Func<IAlrovelWcfService, T> call)
    {
        using (var factory = new ChannelFactory<IAlrovelWcfService>(new BasicHttpBinding(), Address))
            return call(factory.CreateChannel());
    }

    internal static T CallService<T>(Func<RvnService.IRvnWcfService, T> call)
    {
        using (var factory = new ChannelFactory<RvnService.IRvnWcfService>(new BasicHttpBinding(), Address))
            return call(factory.CreateChannel());
    }

    static AlrovelServiceOperationException Fault(Action<IAlrovelWcfService> call)
    {
        // Runs the action as a call returning a dummy value and unwraps the service's fault
        // detail. The test fails if no such fault is thrown.
        return Assert.Throws<FaultException<AlrovelServiceOperationException>>(() => Call(c => { call(c); return 0; })).Detail;
    }

    Guid Start(IAlrovelWcfService c, Guid camera, bool replay, DateTime time, string channel = "channel")
    {
        // The second size, 640x480, the rate of 10 and the 5 frames per block are what the
        // frame-block assertions check against.
        return c.StartVideoStream(_session, camera, Server1, Server1, new Size(320, 240), new Size(640, 480), 50, 10, 5, replay, time, channel, "stream", User, Password);
    }

    AlrovelJournalRecord[] Journal(uint type, bool ascending, ESortType sort)
    {
        return Call(c =>
        {
            // Covers five minutes back to one minute ahead, asks for the count, reads that many
            // records from index 0, and closes the request.
            var request = c.GetJournal(_session, DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(1), Server1, type, ascending, sort, 1000, User, Password);
            var records = c.GetJournalRange(_session, request, 0, (uint)c.GetJournalCount(_session, request, User, Password), User, Password);
            c.CloseJournalRequest(_session, request, User, Password);
            return records;
        });
    }

    [Fact]
    public void SignInChecksUserAndPassword()
    {
        var wrongPassword = Fault(c => c.OpenSession(_session, User, "bad"));
        Assert.Equal((int)HResults.WrongPasswordError, wrongPassword.HResult);
        Assert.Equal("Неверный пароль.", wrongPassword.Message);
        Assert.Equal((int)HResults.WrongUserError, Fault(c => c.OpenSession(_session, "nobody", Password)).HResult);

        Call(c => { c.OpenSession(_session, User, Password); return 0; });
        // Type 1 selects the sign-in records that OpenSession writes.
        Assert.Contains(Journal(1, true, ESortType.NoSorting), r => r.Description == "Вход пользователя operator" && r.EventType == "Вход пользователя");
    }

    [Fact]
    public void ListsComeFromTheDataFile()
    {
        Assert.Equal(new[] { "Сервер-1", "Сервер-2", "Архив" }, Call(c => c.GetComputerList(_session, User, Password)).Select(x => x.Name));

        var sources = Call(c => c.GetVideoSourceList(_session, User, Password));
        Assert.Equal(4, sources.Length);
        var entrance = sources.Single(s => s.Id == Entrance);
        Assert.True(entrance.IsIpDevice);
        Assert.Equal("Сервер-1", entrance.OwnerName);
        Assert.True(entrance.TelemetryDevice.CanPreset && entrance.TelemetryDevice.CanZoom && !entrance.TelemetryDevice.CanFocus);
        Assert.Equal(new[] { "Ворота", "Парковка" }, entrance.TelemetryDevice.Presets.Select(p => p.Name));
        Assert.Null(sources.Single(s => s.Id == Parking).TelemetryDevice);

        var records = Call(c => c.GetVideoSourceWithRecordsList(_session, User, Password));
        Assert.Equal(new[] { "Въезд", "склад" }, records.Select(s => s.Name));
        Assert.Equal("Сервер-1", records[0].SourceWriterName);

        // The Order values come back as 2, 1, 3, so the list keeps the data file's order rather
        // than sorting by Order.
        Assert.Equal(new long[] { 2, 1, 3 }, Call(c => c.GetUserCommandList(_session, User, Password)).Select(x => x.Order));
        Assert.Equal(4, Call(c => c.GetEventTypesList(_session, User, Password)).Length);
    }

    [Fact]
    public void LiveStreamGivesFrameBlocksAndFramesAndShowsInSessionsAndJournal()
    {
        var translation = Call(c => Start(c, Entrance, false, DateTime.Now));
        // At 10 frames per second and five frames per block, about eleven frames arrive in 1.1 s.
        // That is enough for the two blocks asked for.
        Thread.Sleep(1100);
        var blocks = Call(c => c.GetFramesBlockList(_session, "channel", 2, User, Password));
        Assert.Equal(2, blocks.Length);
        Assert.All(blocks, b => Assert.Equal(translation, b.TranslationId));
        Assert.Equal(blocks[0].BlockNumber + 1, blocks[1].BlockNumber);
        Assert.Equal(5, blocks[0].FrameList.Length);
        Assert.Equal(640, blocks[0].FrameWidth);
        Assert.Equal(10u, blocks[0].Fps);
        // Blocks belong to the channel named at start, so another channel name gets none.
        Assert.Empty(Call(c => c.GetFramesBlockList(_session, "other", 2, User, Password)));

        var path = Call(c => c.ExtractFrame(_session, translation, (int)blocks[1].StartFrameNumber, User, Password));
        // ExtractFrame returns a path whose file must exist in the site's frames folder.
        Assert.True(File.Exists(Path.Combine(ProgramFixture.Root, "site/frames", Path.GetFileName(path))));

        // The service contract's session list also checks the password.
        Assert.Throws<FaultException<RvnService.RvnServiceOperationException>>(() => CallService(s => s.GetSessionList(User, "bad")));
        var session = CallService(s => s.GetSessionList(User, Password)).Single(x => x.SessionId == _session);
        Assert.Equal(1, session.ChannelCount);
        Assert.Equal(1, session.StreamCount);
        Assert.Equal(User, session.UserName);

        Call(c => { c.StopVideoStream(_session, "channel", translation, User, Password); return 0; });
        // Stopping the stream leaves the session listed, with no streams.
        Assert.Equal(0, CallService(s => s.GetSessionList(User, Password)).Single(x => x.SessionId == _session).StreamCount);
        var descriptions = Journal(0, true, ESortType.SortByNumber).Select(r => r.Description).ToList();
        Assert.Contains("Начата трансляция камеры Въезд", descriptions);
        Assert.Contains("Остановлена трансляция камеры Въезд", descriptions);
    }

    [Fact]
    public void ReplayMovesWithItsCommandsAndStopsWithItsChannel()
    {
        // Parking is absent from the list of cameras with records, so a replay of it faults. An
        // unknown camera faults with a different code.
        var missing = Fault(c => Start(c, Parking, true, DateTime.Now));
        Assert.Equal(unchecked((int)0x80041019), missing.HResult);
        Assert.Equal("Нет доступной информации.", missing.Message);
        Assert.Equal(unchecked((int)0x80041018), Fault(c => Start(c, Guid.NewGuid(), false, DateTime.Now)).HResult);

        var time = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        var translation = Call(c => Start(c, Entrance, true, DateTime.Now, "replay"));
        // Jumps to the set time, then "stop" pauses and returns the current frame. After 300 ms
        // the newest block ends at that frame, with a frame time within one second after the set
        // time.
        Call(c => c.ExecuteReplayCommand(_session, translation, "setReplayTime", time, User, Password));
        var paused = Call(c => c.ExecuteReplayCommand(_session, translation, "stop", DateTime.MinValue, User, Password));
        Thread.Sleep(300);
        var block = Call(c => c.GetFramesBlockList(_session, "replay", 1, User, Password)).Single();
        Assert.Equal(paused.FrameNumber, block.LastFrameNumber);
        Assert.InRange(block.FrameList.Last().FrameTime, time, time.AddSeconds(1));

        // Stopping the channel drops its blocks. The session stays listed until CloseSession runs
        // with the right password.
        Call(c => { c.StopVideoChannel(_session, "replay", User, Password); return 0; });
        Assert.Empty(Call(c => c.GetFramesBlockList(_session, "replay", 1, User, Password)));
        Assert.Equal((int)HResults.WrongPasswordError, Fault(c => c.CloseSession(_session, User, "bad")).HResult);
        Assert.Contains(CallService(s => s.GetSessionList(User, Password)), x => x.SessionId == _session);
        Call(c => { c.CloseSession(_session, User, Password); return 0; });
        Assert.DoesNotContain(CallService(s => s.GetSessionList(User, Password)), x => x.SessionId == _session);
    }

    [Fact]
    public void JournalIsFilteredSortedPagedAndClosed()
    {
        var result = Call(c => c.ExecuteUserCommand(_session, new Guid("47CC3417-B57C-4AA7-B223-08E5DA746C32"), User, Password));
        Assert.Equal(0, result.HResult);
        Assert.Equal("Команда была успешно выполнена.", result.InfoDescription);
        Call(c => c.ExecuteUserCommand(_session, new Guid("A75364C0-AB32-4463-9AB7-26B463B6EC2E"), User, Password));

        // Type 2 with description sort gives only command records, in ordinal order.
        var commands = Journal(2, true, ESortType.SortByDescription).Select(r => r.Description).ToList();
        Assert.Contains("Выполнена команда Включить свет", commands);
        Assert.All(commands, d => Assert.StartsWith("Выполнена команда", d));
        Assert.Equal(commands.OrderBy(d => d, StringComparer.Ordinal), commands);
        // SortByNumber with ascending false gives falling ids.
        var ids = Journal(0, false, ESortType.SortByNumber).Select(r => r.ID).ToList();
        Assert.Equal(ids.OrderByDescending(i => i), ids);

        var closed = Call(c =>
        {
            var request = c.GetJournal(_session, DateTime.Now.AddMinutes(-5), DateTime.Now, Server1, 2, true, ESortType.SortByDate, 1000, User, Password);
            Assert.Equal(commands.Count, c.GetJournalCount(_session, request, User, Password));
            // Starting at index 1 and asking for 100 gives count-1 records: the offset skips the
            // first, and the count is cut at the end.
            Assert.Equal(commands.Count - 1, c.GetJournalRange(_session, request, 1, 100, User, Password).Length);
            // A range that ended yesterday matches no record.
            var empty = c.GetJournal(_session, DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1), Server1, 0, true, ESortType.SortByDate, 1000, User, Password);
            Assert.Equal(0, c.GetJournalCount(_session, empty, User, Password));
            c.CloseJournalRequest(_session, request, User, Password);
            return request;
        });
        // A closed journal request id faults when used again.
        Assert.Equal(unchecked((int)0x80070057), Fault(c => c.GetJournalCount(_session, closed, User, Password)).HResult);
    }

    [Fact]
    public void AHostWhoseServiceCannotOpenFailsToStart()
    {
        // The started host holds the service's port, so a second one cannot open it.
        using (var host = Process.Start(new ProcessStartInfo("mono", Path.Combine(ProgramFixture.Root, "out/host/RvnHost.exe")) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
        {
            // Waits at most 30 s and kills a host still running so that it does not linger.
            var exited = host.WaitForExit(30000);
            if (!exited) host.Kill();
            Assert.True(exited);
            Assert.NotEqual(0, host.ExitCode);
        }
    }

    [Fact]
    public void PtzCommandsReachTheCamerasDevice()
    {
        // ControlPTZCommand returns the CustomerId that the following SendPTZCommand calls pass
        // back.
        var control = CallService(s => s.ControlPTZCommand(_session, Guid.Empty, EntrancePtz, Server1, 1, 0, User, Password));
        Assert.Equal(0, control.HResult);
        Assert.NotEqual(Guid.Empty, control.CustomerId);
        Assert.Equal(0, CallService(s => s.SendPTZCommand(_session, Guid.Empty, control.CustomerId, EntrancePtz, Server1, 130, 2, User, Password)).HResult);

        // Entrance has two presets: argument 2 succeeds, while 9 is rejected with a message.
        var unknownPreset = CallService(s => s.SendPTZCommand(_session, Guid.Empty, control.CustomerId, EntrancePtz, Server1, 130, 9, User, Password));
        Assert.Equal(unchecked((int)0x80070057), unknownPreset.HResult);
        Assert.Equal("Запрошенную позицию невозможно установить, так как она не существует.", unknownPreset.InfoDescription);

        // A device id unknown to the server faults with its own code and message.
        var unknownDevice = CallService(s => s.ControlPTZCommand(_session, Guid.Empty, Guid.NewGuid(), Server1, 1, 0, User, Password));
        Assert.Equal(unchecked((int)0x80040006), unknownDevice.HResult);
        Assert.Equal("Заданное устройство не найдено на удаленном компьютере.", unknownDevice.InfoDescription);
    }
}
