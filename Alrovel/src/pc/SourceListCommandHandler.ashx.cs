/*
 * Carries out source-list commands on the current user's sub-profile, chosen by the command
 * parameter: setmode, addsource, removesource or getlist. isReplay picks between the single replay
 * list and the named observation lists selected by listName, and windowNumber addresses a slot in
 * a list. Only getlist writes a body on success: an XML list of sources fetched from the WCF
 * service. The other commands change the sub-profile and return an empty response, and an unknown
 * command does nothing. Failures are written as text starting with "Error:".
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using System.ServiceModel;
using Alrovel;
using Alrovel.Service;

public class SourceListCommandHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Request.SetCurrentCultureFromRequest();

            // The command is lowercased, so any casing matches the comparisons below, e.g.
            // "AddSource" runs addsource.
            string command = context.Request.Params["command"].ToLower();
            string listName = context.Request.Params["listName"];
            string mode = context.Request.Params["mode"];
            string isReplay = context.Request.Params["isReplay"];
            string sourceId = context.Request.Params["sourceId"];
            string windowNumber = context.Request.Params["windowNumber"];
            bool selectSourceWithRecords = false;
            // A missing or invalid selectSourceWithRecords leaves it false, so getlist returns the
            // plain source list.
            bool.TryParse(context.Request.Params["selectSourceWithRecords"], out selectSourceWithRecords);
            try
            {
                context.Response.Clear();
                context.Response.ContentType = "text/plain";
                context.Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
                context.Response.Cache.SetValidUntilExpires(false);
                context.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                context.Response.Cache.SetNoStore();
                if (!context.User.Identity.IsAuthenticated)
                {
                    context.Response.Write("Error:" + Resources.Resources.Observation_UserLoggedOut); 
                    return;
                }
                // Every list change below is made on this sub-profile object.
                SubProfile subProfile = SubProfileUtils.GetSubProfile((ProfileCommon)context.Profile, context.Request);


                //----------------------------
                // Handler SetMode command
                //---------------------------- 
                if ("setmode" == command)
                {
                    // bool.Parse throws for a missing or non-boolean isReplay, and the last catch
                    // turns that into the no-connection message.
                    bool isRe = bool.Parse(isReplay);
                    if (isRe)
                    {
                        // Replay needs no listName because it has one list, whose mode is set
                        // directly.
                        CameraSettingsList sourceList = subProfile.Replay.SourceList;
                        sourceList.ModeName = mode;
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(listName) || String.IsNullOrEmpty(mode))
                            throw new ArgumentException("listName or mode");

                        // Setting the mode also makes listName the selected observation list.
                        CameraSettingsList camsettings = subProfile.Observation.GetSourceList(listName, true);
                        camsettings.ModeName = mode;
                        subProfile.Observation.SelectedListName = listName;
                    }
                }

                //----------------------------
                //Handler AddSource command
                //---------------------------- 
                else if ("addsource" == command)
                {
                    bool isRe = bool.Parse(isReplay);
                    Guid sourceid = new Guid(sourceId);
                    int windownumber = int.Parse(windowNumber);

                    Source source = null;
                    using (AlrovelWcfServiceClient c = new AlrovelWcfServiceClient())
                    {
                        string userName = ((ProfileCommon)context.Profile).UserName;
                        string userPassword = ((ProfileCommon)context.Profile).Password;
                        if (isRe)
                        {
                            // For replay the source must be among the sources with records, and it
                            // is flagged IsRecord; live sources come from the full list. In either
                            // case an ID missing from the service's list ends as "Source not
                            // found".
                            source = c.GetVideoSourceWithRecordsList(System.Web.HttpContext.Current.Session.SessionID, userName, userPassword).Where(item => item.Id == sourceid).Select(item => new Source(item)).FirstOrDefault();
                            if (source != null)
                                source.IsRecord = true;
                        }
                        else
                        {
                            source = c.GetVideoSourceList(System.Web.HttpContext.Current.Session.SessionID, userName, userPassword).Where(item => item.Id == sourceid).Select(item => new Source(item)).FirstOrDefault();
                        }
                    }
                    if (source == null)
                        throw new ArgumentException("Source not found");

                    if (isRe)
                    {
                        // Clearing first keeps the replay list to one source, so adding to any
                        // window replaces the previous source.
                        subProfile.Replay.SourceList.Clear();
                        subProfile.Replay.SourceList.Add(source, windownumber);
                        subProfile.Replay.SourceList.IsModified = true;
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(listName))
                            throw new ArgumentException("listName");

                        CameraSettingsList camsettings = subProfile.Observation.GetSourceList(listName, true);
                        // An occupied window is refused rather than overwritten, so a source must
                        // be removed before another takes its window.
                        if (camsettings.GetCamera(windownumber) != null)
                            throw new ArgumentException("sourceId");

                        camsettings.Add(source, windownumber);
                        camsettings.IsModified = true;
                    }
                }
                //----------------------------
                //Handler RemoveSource command
                //---------------------------- 
                else if ("removesource" == command)
                {
                    bool isRe = bool.Parse(isReplay);
                    int windownumber = int.Parse(windowNumber);

                    if (isRe)
                    {
                        // Removal needs no service call and no sourceId; the window number alone
                        // picks the entry.
                        subProfile.Replay.SourceList.RemoveByWindowNumber(windownumber);
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(listName))
                            throw new ArgumentException("listName");
                        CameraSettingsList camsettings = subProfile.Observation.GetSourceList(listName, true);
                        camsettings.RemoveByWindowNumber(windownumber);
                    }
                }
                //----------------------------
                //Handler GetList command
                //---------------------------- 
                else if ("getlist" == command)
                {
                    List<Source> list;
                    using (AlrovelWcfServiceClient c = new AlrovelWcfServiceClient())
                    {
                        string userName = ((ProfileCommon)context.Profile).UserName;
                        string userPassword = ((ProfileCommon)context.Profile).Password;
                        VideoSource[] sources = selectSourceWithRecords ? 
                            c.GetVideoSourceWithRecordsList(System.Web.HttpContext.Current.Session.SessionID, userName, userPassword) : 
                            c.GetVideoSourceList(System.Web.HttpContext.Current.Session.SessionID, userName, userPassword);
                        // Each source is stamped with the current server time as PlayTime and
                        // marked IsRecord according to which list was requested.
                        list = sources.Select(item => new Source(item) { IsRecord = selectSourceWithRecords, PlayTime = DateTime.Now }).ToList();
                    }

                    // The serializer is built for List<Source>, so the client receives the XML
                    // form of that whole list.
                    XmlSerializer x = new XmlSerializer(list.GetType());
                    using (StringWriter writer = new StringWriter())
                    {
                        x.Serialize(writer, list);
                        context.Response.Write(writer.ToString()); 
                    }
                }
            }
            catch (TimeoutException ex)
            {
                context.Response.Write("Error:" + ex.Message);
            }
            catch (FaultException<AlrovelServiceOperationException> ex)
            {
                context.Response.Write("Error:" + ex.Detail.Message.ToString());
            }
            catch (FaultException ex)
            {
                context.Response.Write("Error:" + ex.Message);
            }
            catch (Exception)
            {
                // Every other failure, including the ArgumentException and parse errors raised
                // above for bad parameters, is reported with the generic no-connection message
                // rather than its own text.
                context.Response.Write("Error:" + Resources.Resources.Observation_js_NoConnectionMessage);

            }


        }
        public bool IsReusable
        {
            get { return false; }
        }

    }
