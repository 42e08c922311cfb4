/*
 * An HTTP handler that performs one video command per request and writes a plain-text answer.
 * After setting the culture, disabling caching and checking login, it acts on the first branch
 * whose parameter is non-empty. The branches, in order, stop a channel, run a user command, set
 * the start page, select a list, or send a replay command. Otherwise it starts or stops a camera
 * stream, or stores mode-wide quality settings. Each service call opens its own WCF client,
 * passing the session id and the profile's user name and password. Exceptions are caught and
 * written as text starting with "Error:".
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Drawing;
using System.Linq;
using Alrovel.Service;
using Alrovel;

public class SourceCommandHandler : IHttpHandler, IRequiresSessionState
{
    #region private fields
    /// <summary>
    /// Holds per-request state. IsReusable returns false, so one instance never serves two
    /// requests.
    /// </summary>
    SubProfile _userSubProfile = null;
    #endregion

    public void ProcessRequest(HttpContext context)
    {

        // The culture is set first, so the later DateTime.Parse and double.Parse calls and the
        // resource strings follow the request's culture.
        Alrovel.AlrovelServiceUtils.SetCurrentCultureFromRequest(context.Request);

        // Params merges query string, form, cookies and server variables, so a missing parameter
        // reads as null.
        string currentQuality = context.Request.Params["quality"];
        string currentFps = context.Request.Params["fps"];
        string currentResolution = context.Request.Params["resolution"];
        string currentFramesPerBlock = context.Request.Params["framesperblock"];
        string isTranslate = context.Request.Params["translate"];
        string isReplay = context.Request.Params["replay"];
        string strReplayTime = context.Request.Params["replayTime"];
        string strReplayTimeTicks = context.Request.Params["replayTimeTicks"];
        string strReplayCommand = context.Request.Params["replayCommand"];
        string strTranslationId = context.Request.Params["translationId"];
        string strChannelId = context.Request.Params["channelId"];
        string strStreamId = context.Request.Params["streamId"];
        string strWindowKey = context.Request.Params["mode"];
        string setWindowKey = context.Request.Params["setmode"];
        string stopChannel = context.Request.Params["stopChannelId"];
        string startPage = context.Request.Params["userprofilestartpage"];
        string userCommand = context.Request.Params["usercommand"];

        try
        {
            context.Response.Clear();
            context.Response.ContentType = "text/plain";

            // NOTE: Disable client and server-side caching
            context.Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
            // A past expiry plus no-cache and no-store keep browsers and proxies from replaying an
            // earlier answer for the same URL.
            context.Response.Cache.SetValidUntilExpires(false);
            context.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.Cache.SetNoStore();

            // Если пользователь разлогинился - выходим из обработчика с ошибкой
            if (!context.User.Identity.IsAuthenticated)
            {
                context.Response.Write("Error:" + Resources.Resources.Observation_UserLoggedOut);
                return;
            }

            // Uses the per-computer or general settings chosen by the ComputerCookie. Without a
            // cookie in per-computer mode the indexer throws, and the generic catch reports it.
            _userSubProfile = context.Profile.GetSubProfile(context.Request);

            // The camera is resolved before any branch is chosen, even for branches that never use
            // it.
            Source camera = SourceUtils.GetCamera(context.Request);

            if (!string.IsNullOrEmpty(stopChannel))
            {
                using (var service = new AlrovelWcfServiceClient())
                {
                    string UserName = ((ProfileCommon)context.Profile).UserName;
                    string Password = ((ProfileCommon)context.Profile).Password;

                    // On success this branch writes nothing, so the response body is empty.
                    service.StopVideoChannel(HttpContext.Current.Session.SessionID, stopChannel, UserName, Password);
                }                
            }
            else if (!string.IsNullOrEmpty(userCommand))
            {
                using (var service = new AlrovelWcfServiceClient())
                {
                    string UserName = ((ProfileCommon)context.Profile).UserName;
                    string Password = ((ProfileCommon)context.Profile).Password;

                    // new Guid throws FormatException on a malformed id; the generic catch reports
                    // it as the no-connection message.
                    CommandResult result = service.ExecuteUserCommand(HttpContext.Current.Session.SessionID, new Guid(userCommand), UserName, Password);

                    context.Response.Write(result.ToXElement().ToString());
                }
            }
            else if (!string.IsNullOrEmpty(startPage))
            {
                // int.Parse followed by an unchecked cast, so any integer is stored as a Pages
                // value; for example "7" is stored as (Pages)7.
                var startPageId = int.Parse(startPage);
                _userSubProfile.StartPage = (Pages)startPageId;
            }
            else if (!string.IsNullOrEmpty(setWindowKey))
            {
                _userSubProfile.Observation.SelectedListName = setWindowKey;
                return;
            }
            else if (!string.IsNullOrEmpty(strReplayCommand))
            {
                // Parsed for every replay command. A missing translationId makes new Guid throw,
                // which ends in the generic catch.
                Guid translationId = new Guid(strTranslationId);

                switch (strReplayCommand)
                {
                    // stop
                    // Пауза - "start" "pause"
                    case "stop":
                        {
                            // Только ReplayCommand.Stop, прочие команды игнорируются
                            if ((!string.IsNullOrEmpty(strReplayTimeTicks) && "null" != strReplayTimeTicks) || !string.IsNullOrEmpty(strReplayTime))
                            {
                                // A stop with a time is sent here and followed below by the move to
                                // that time; a plain stop is sent once, below.
                                using (var service = new Alrovel.Service.AlrovelWcfServiceClient())
                                {
                                    string UserName = ((ProfileCommon)context.Profile).UserName;
                                    string Password = ((ProfileCommon)context.Profile).Password;
                                    service.ExecuteReplayCommand(HttpContext.Current.Session.SessionID, translationId, strReplayCommand, DateTime.MinValue, UserName, Password);
                                }

                                strReplayCommand = @"setReplayTime";
                            }
                            break;
                        }
                    default:
                        break;
                }

                // Commands other than setReplayTime are sent with DateTime.MinValue as their time.
                DateTime replayCurrentTime = DateTime.MinValue;

                if (strReplayCommand == "setReplayTime")
                {
                    // Ticks take precedence over the text time, and the literal "null" counts as
                    // absent. Ticks are a Windows file time in 100-ns steps since 1601-01-01 UTC,
                    // so 0 means 1601-01-01 00:00 UTC.
                    if (!string.IsNullOrEmpty(strReplayTimeTicks) && "null" != strReplayTimeTicks)
                    {
                        replayCurrentTime = DateTime.FromFileTimeUtc(Int64.Parse(strReplayTimeTicks));
                    }
                    else if (!string.IsNullOrEmpty(strReplayTime))
                    {
                        replayCurrentTime = DateTime.Parse(strReplayTime);
                        // Only the text-time path records ReplayDate in the profile; a seek by
                        // ticks leaves it unchanged.
                        _userSubProfile.Replay.ReplayDate = replayCurrentTime;
                    }
                }
                
                using (var service = new Alrovel.Service.AlrovelWcfServiceClient())
                {
                    string UserName = ((ProfileCommon)context.Profile).UserName;
                    string Password = ((ProfileCommon)context.Profile).Password;
                    Alrovel.Service.CommandResult commandResult = service.ExecuteReplayCommand(HttpContext.Current.Session.SessionID, translationId, strReplayCommand, replayCurrentTime, UserName, Password);
                    // The service's CommandResult goes back to the client as XML text.
                    context.Response.Write(commandResult.ToXElement().ToString());
                }
            }
            else
            {
                if (camera != null && !camera.IsEmpty)
                {
                    // bool.Parse accepts only "true" or "false", ignoring case; a null or other
                    // value throws and lands in the generic catch.
                    var bIsTranslate = bool.Parse(isTranslate);
                    var bIsReplay = bool.Parse(isReplay);
                    // With both flags false the stream is stopped and the response stays empty.
                    if (!bIsTranslate && !bIsReplay)
                    {
                        #region Stop Capture
                        using (var service = new Alrovel.Service.AlrovelWcfServiceClient())
                        {
                            string UserName = ((ProfileCommon)context.Profile).UserName;
                            string Password = ((ProfileCommon)context.Profile).Password;
                            service.StopVideoStream(HttpContext.Current.Session.SessionID, strChannelId, new Guid(strTranslationId), UserName, Password);
                        }
                        #endregion
                        return;
                    }
                    // Replay always uses its single list. Observation uses the list named by mode
                    // and creates it if needed; an empty mode there throws ArgumentException.
                    CameraSettingsList sourceList = bIsReplay ? _userSubProfile.Replay.SourceList : _userSubProfile.Observation.GetSourceList(strWindowKey, true);

                    // For observation lists the mode name follows the mode key, which is also the
                    // list's name.
                    if (!bIsReplay && sourceList.ModeName != strWindowKey)
                    {
                        sourceList.ModeName = strWindowKey;
                    }

                    #region Reset mode

                    if (camera != null && sourceList != null)
                    {
                        // A camera not yet in the list is added with default settings. Quality and
                        // fps from the request then overwrite the stored values in both cases.
                        CameraSettings sourceCameraSettings = sourceList.GetCamera(camera.Id);
                        if (sourceCameraSettings == null)
                        {
                            sourceCameraSettings = CameraSettings.Default;
                            sourceCameraSettings.Camera = camera;
                            sourceList.CameraList.Add(sourceCameraSettings);
                        }

                        if (sourceCameraSettings != null)
                        {
                            // Enum.Parse is case-sensitive and accepts either a member name or a
                            // numeric string. double.Parse follows the culture set at the start,
                            // so "12.5" against "12,5" depends on the request.
                            sourceCameraSettings.Quality = (QualityType)Enum.Parse(typeof(QualityType), currentQuality);
                            sourceCameraSettings.Fps = double.Parse(currentFps);
                        }
                    }
                    #endregion

                    String answer = String.Empty;
                    #region Start Source
                    if (bIsTranslate)
                    {
                        // Reads back the settings just written, so the quality here is the one
                        // from the request.
                        CameraSettings sourceCameraSettings = sourceList.GetCamera(camera.Id);
                        double resolutionScaler = GetResolutionScaler(sourceCameraSettings.Quality);
                        Int32 jpeg_quality = GetJpegCompressionQuality(sourceCameraSettings.Quality);
                        String[] mas_strResolution = currentResolution.Split('x');

                        int iFps = (int)sourceCameraSettings.Fps;
                        int framesPerBlock = Int32.Parse(currentFramesPerBlock);
                        Size requestResolution = new Size(Int32.Parse(mas_strResolution[0]), Int32.Parse(mas_strResolution[1]));
                        // Example: Medium quality with resolution "640x480" gives a scaler of 0.6,
                        // a scaled size of 384x288 and JPEG quality 50.
                        double videoWindowWidth = Math.Round(resolutionScaler * requestResolution.Width);
                        double videoWindowHeight = Math.Round(resolutionScaler * requestResolution.Height);
                        Size videoWindowResolution = new Size((int)videoWindowWidth, (int)videoWindowHeight);

                        // The client's size fills StartVideoSource's first Size parameter and the
                        // scaled size its second, and they reach the service in that order. The
                        // "B" format returns the GUID in braces, such as
                        // {00000000-0000-0000-0000-000000000000}.
                        answer = StartVideoSource(context, camera, jpeg_quality, iFps, framesPerBlock, requestResolution, videoWindowResolution, strChannelId, strStreamId, false, strReplayTime, string.Empty).ToString("B");
                    }
                    else if (bIsReplay)
                    {
                        if (sourceList == null)
                            sourceList = new CameraSettingsList() { Name = strWindowKey };

                        CameraSettings sourceCameraSettings = sourceList.GetCamera(camera.Id);
                        double resolutionScaler = GetResolutionScaler(sourceCameraSettings.Quality);
                        Int32 jpeg_quality = GetJpegCompressionQuality(sourceCameraSettings.Quality);
                        String[] mas_strResolution = currentResolution.Split('x');

                        int iFps = (int)sourceCameraSettings.Fps;
                        int framesPerBlock = Int32.Parse(currentFramesPerBlock);
                        Size requestResolution = new Size(Int32.Parse(mas_strResolution[0]), Int32.Parse(mas_strResolution[1]));
                        double videoWindowWidth = Math.Round(resolutionScaler * requestResolution.Width);
                        double videoWindowHeight = Math.Round(resolutionScaler * requestResolution.Height);
                        Size videoWindowResolution = new Size((int)videoWindowWidth, (int)videoWindowHeight);

                        // Unlike the live branch, replay also passes the ticks, so a replay can
                        // start at an exact file time.
                        answer = StartVideoSource(context, camera, jpeg_quality, iFps, framesPerBlock, requestResolution, videoWindowResolution, strChannelId, strStreamId, true, strReplayTime, strReplayTimeTicks).ToString("B");
                    }
                    #endregion

                    context.Response.Write(answer);
                }
                else if (!string.IsNullOrEmpty(strWindowKey))// Для требеваний: всегда должен быть strWindowKey
                {
                    // With no camera, quality and fps are stored for the whole list's mode, and
                    // IsModified is set on the list.
                    bool bIsReplay = bool.Parse(isReplay);
                    var sourceList = bIsReplay ? _userSubProfile.Replay.SourceList : _userSubProfile.Observation.GetSourceList(strWindowKey, true);
                    if (!bIsReplay) sourceList.ModeName = strWindowKey;

                    sourceList.Mode.Quality = (QualityType)Enum.Parse(typeof(QualityType), currentQuality);
                    sourceList.Mode.Fps = double.Parse(currentFps);
                    sourceList.IsModified = true;
                }
            }
        }
        catch (System.ServiceModel.FaultException<AlrovelServiceOperationException> clientException)
        {
            context.Response.Write("Error:" + clientException.Detail.Message.ToString());
        }
        catch (System.ServiceModel.FaultException clientException)
        {
            context.Response.Write("Error:" + clientException.Message);
        }
        catch (System.TimeoutException timeoutException)
        {
            context.Response.Write("Error:" + timeoutException.Message);
        }
        catch (System.Exception)
        {
            // Any other error, including every parse failure above, is reported as the
            // no-connection message.
            context.Response.Write("Error:" + Resources.Resources.Observation_js_NoConnectionMessage);
        }
    }

    /// <summary>
    /// Returning false makes ASP.NET create a new handler for each request, which keeps
    /// _userSubProfile from leaking between users.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }

    #region Private methods

    /// <summary>
    /// Negative sizes are clamped to 0 on local copies of the Size structs. The replay time comes
    /// from ticks if given, else from the parsed text, else the fixed fallback 2000-01-01; the live
    /// branch also gets that fallback when it sends no time. Returns the translation id assigned by
    /// the service.
    /// </summary>
    private Guid StartVideoSource(HttpContext context, Source camera, int quality, int fps, int framesPerBlock, Size videoWindowResulution, Size requestResulution, String channelId, string streamId, bool isReplay, string strReplayTime, string strReplayTimeTicks)
    {            
        if (camera == null)
        {
            throw new ArgumentNullException("camera");
        }

        requestResulution.Width = Math.Max(requestResulution.Width, 0);
        requestResulution.Height = Math.Max(requestResulution.Height, 0);

        videoWindowResulution.Width = Math.Max(videoWindowResulution.Width, 0);
        videoWindowResulution.Height = Math.Max(videoWindowResulution.Height, 0);

        DateTime replayTime;
        if (!string.IsNullOrEmpty(strReplayTimeTicks) && "null" != strReplayTimeTicks)
        {
            replayTime = DateTime.FromFileTimeUtc(Int64.Parse(strReplayTimeTicks));
        }
        else
        if (!DateTime.TryParse(strReplayTime, out replayTime))
        {
            replayTime = new DateTime(2000, 1, 1, 0, 0, 0);
        }
        Guid translationId = Guid.Empty;
        using (var service = new AlrovelWcfServiceClient())
        {
            string UserName = ((ProfileCommon)context.Profile).UserName;
            string Password = ((ProfileCommon)context.Profile).Password;
            translationId = service.StartVideoStream(HttpContext.Current.Session.SessionID, camera.Id, camera.OwnerId, camera.SourceWriterId, videoWindowResulution, requestResulution, quality, fps, framesPerBlock, isReplay, replayTime, channelId, streamId, UserName, Password);                
        }

        return translationId;
    }

    /// <summary>
    /// Fetches the whole source list and returns the entry matching both Id and OwnerId, or null if
    /// none matches.
    /// </summary>
    VideoSource GetCameraVideoSource(HttpContext context, Source camera)
    {
        using (var service = new AlrovelWcfServiceClient())
        {
            string UserName = ((ProfileCommon)context.Profile).UserName;
            string Password = ((ProfileCommon)context.Profile).Password;
            var list = service.GetVideoSourceList(HttpContext.Current.Session.SessionID, UserName, Password).ToList();
            return list.Where(item => item.Id == camera.Id && item.OwnerId == camera.OwnerId).FirstOrDefault();
        }
    }

    /// <summary>
    /// Метод возвращает отношение требуемого кадра к кадру 640х480. Т.е. чем меньше константа, тем меньше кадр и как следствие - выше скорость получения кадров.
    /// </summary>
    private double GetResolutionScaler(QualityType quality)
    {
        // Best and High both map to full size. Any value not listed maps to 0.5.
        switch (quality)
        {
            case QualityType.Best: return 1.0;
            case QualityType.High: return 1.0;
            case QualityType.AboveMedium: return 0.8;
            case QualityType.Medium: return 0.6;
            case QualityType.AboveLow: return 0.5;
            case QualityType.Low: return 0.3;
            default: return 0.5;
        }
    }

    /// <summary>
    /// Метод возвращает коэфициент сжатия jpeg'a для захватываемого опорного кадра.
    /// </summary>
    private Int32 GetJpegCompressionQuality(QualityType quality)
    {
        // Passed to the service as the quality argument of StartVideoStream. Any value not listed
        // gets 50.
        switch (quality)
        {
            case QualityType.Best: return 80;
            case QualityType.High: return 45;
            case QualityType.AboveMedium: return 31;
            case QualityType.Medium: return 50;
            case QualityType.AboveLow: return 30;
            case QualityType.Low: return 10;
            default: return 50;
        }
    }
    #endregion
}
