/*
 * Serves frames to an authenticated user in one of two ways, chosen by the frameNumber parameter.
 * If frameNumber parses as an integer, the service extracts that frame of translationId, and the
 * file of the same name under the site's ~/frames folder is sent as a JPEG, inline or as an
 * attachment. Otherwise the service's list of recent frame blocks for channelId is written as
 * text, with ';' after each field and '|' after each block. Each service call carries the session
 * ID plus the name and password stored in the profile at login. ConvertToTranslit and its alphabet
 * table are used only for the Safari file name.
 */
using System;
using System.Linq;
using System.Web;
using System.Text;
using System.Web.SessionState;
using System.Web.Configuration;
using System.IO;
using Alrovel;
using Alrovel.Service;
using System.ServiceModel;

public class FramesHandler : IHttpHandler, IRequiresSessionState
{
    public void ProcessRequest(HttpContext context)
    {
        try
        {
            context.Request.SetCurrentCultureFromRequest();
            context.Response.Clear();
            context.Response.ContentType = "text/plain";
            context.Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
            context.Response.Cache.SetValidUntilExpires(false);
            context.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.Cache.SetNoStore();
            // An unauthenticated request gets a text error instead of data. The client can tell it
            // from a result by the "Error:" prefix.
            if (!context.User.Identity.IsAuthenticated)
            {
                context.Response.Write("Error:" + Resources.Resources.Observation_UserLoggedOut);
                return;
            }
            // logic to check 'frameNumber'
            string frameNumber = context.Request.Params["frameNumber"];
            int number;
            // Any integer, including 0 or a negative number, takes the image path. A missing or
            // non-numeric frameNumber falls through to the block list.
            if (int.TryParse(frameNumber, out number))
            {
                // Drops what the text mode set up so the response carries image headers. Output
                // buffering is off, so bytes go straight to the client.
                context.Response.ClearContent();
                context.Response.ClearHeaders();
                context.Response.ContentType = "image/jpeg";
                context.Response.BufferOutput = false;

                try
                {
                    string path = string.Empty;
                    using (AlrovelWcfServiceClient client = new AlrovelWcfServiceClient())
                    {
                        string userName = ((ProfileCommon)context.Profile).UserName;
                        string password = ((ProfileCommon)context.Profile).Password;
                        string translationId = context.Request.Params["translationId"];
                        // new Guid throws when translationId is missing or malformed, and that
                        // ends in the catch below.
                        path = client.ExtractFrame(HttpContext.Current.Session.SessionID, new Guid(translationId), number, userName, password);
                    }

                    // Only the file name of the returned path is used, so the file must exist
                    // under ~/frames with that name.
                    string fileName = Path.GetFileName(path);
                    bool inline = false;
                    // A missing or unparsable inline value leaves inline false, so the default is
                    // a download as an attachment.
                    bool.TryParse(context.Request.Params["inline"], out inline);
                    string headerName = inline ? "inline" : "attachment";
                    string replaceNamePart = HttpUtility.UrlPathEncode(fileName);//converts unsafe and reserved chars to %-made symbols
                    // Safari gets the name transliterated and sent with UTF-8 header encoding
                    // instead of percent-encoded, e.g. "кадр_1.jpg" becomes "kadr_1.jpg". Other
                    // browsers get the UrlPathEncode form.
                    if (context.Request.Browser.Browser.Contains("Safari"))
                    {
                        context.Response.HeaderEncoding = Encoding.UTF8;
                        replaceNamePart = ConvertToTranslit(fileName);
                    }

                    string filePath = context.Server.MapPath("~/frames/" + fileName);
                    // FileShare.Read lets other readers open the same frame file at the same time.
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        long fileLength = fileStream.Length;
                        context.Response.AddHeader("Content-Disposition", headerName + "; filename=" + replaceNamePart);
                        context.Response.AddHeader("Content-Length", fileLength.ToString());
                        // The whole file is read into one array sized from the stream length cast
                        // to int, and the same length is sent as Content-Length.
                        byte[] byteArr = new byte[(int)fileLength];
                        fileStream.Read(byteArr, 0, (int)fileStream.Length);
                        context.Response.BinaryWrite(byteArr);
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // logic to check 'list'
                string lastBlocksCount = context.Request.Params["lastBlocksCount"];
                string channelId = context.Request.Params["channelId"];
                int blocksCount = 0;

                // With no usable lastBlocksCount, three blocks are requested.
                if (!int.TryParse(lastBlocksCount, out blocksCount))
                    blocksCount = 3;

                StringBuilder sb = new StringBuilder();

                try
                {
                    FrameBlock[] frameBlocks;
                    using (AlrovelWcfServiceClient client = new AlrovelWcfServiceClient())
                    {
                        string userName = ((ProfileCommon)context.Profile).UserName;
                        string password = ((ProfileCommon)context.Profile).Password;
                        frameBlocks = client.GetFramesBlockList(HttpContext.Current.Session.SessionID, channelId, blocksCount, userName, password);
                    }
                    // Each block gives 11 fields: source ID and translation ID as brace GUIDs,
                    // stream ID, URL, block number, first and last frame numbers, frame width and
                    // height, fps and frames per block. Three fields per frame follow, then a
                    // closing '|'.
                    foreach (FrameBlock b in frameBlocks)
                    {
                        sb.Append(b.SourceId.ToString("B"));
                        sb.Append(';');
                        sb.Append(b.StreamId);
                        sb.Append(';');
                        sb.Append(b.TranslationId.ToString("B"));
                        sb.Append(';');
                        sb.Append(b.Url);
                        sb.Append(';');
                        sb.Append(b.BlockNumber);
                        sb.Append(';');
                        sb.Append(b.StartFrameNumber);
                        sb.Append(';');
                        sb.Append(b.LastFrameNumber);
                        sb.Append(';');
                        sb.Append(b.FrameWidth);
                        sb.Append(';');
                        sb.Append(b.FrameHeight);
                        sb.Append(';');
                        sb.Append(b.Fps);
                        sb.Append(';');
                        sb.Append(b.FramesPerBlock);
                        sb.Append(';');

                        foreach (Frame f in b.FrameList)
                        {
                            // Per frame the fields are '.' if skipped or 'x' otherwise, the time
                            // as a UTC Windows file time (100-nanosecond ticks since 1601), and
                            // the same time in the current culture's general "G" format. A block
                            // with two frames ends like "x;ticks;date;.;ticks;date;|".
                            sb.Append(f.IsSkipped ? '.' : 'x');
                            sb.Append(';');
                            sb.Append(f.FrameTime.ToFileTimeUtc().ToString());
                            sb.Append(';');
                            sb.Append(f.FrameTime.ToString("G"));
                            sb.Append(';');
                        }
                        sb.Append('|'); //new block
                    }
                }
                catch (TimeoutException ex)
                {
                    // Errors are written with the "Error:" prefix, and the builder is still
                    // written afterwards, so any blocks built before the failure follow the
                    // message.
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
                catch (Exception ex)
                {
                    context.Response.Write("Error:" + ex.Message);
                }

                context.Response.Write(sb);
            }
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// False means ASP.NET does not reuse this handler instance for another request.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
    /// <summary>
    /// Pairs one Cyrillic letter, in upper and lower case, with its Latin spelling, which can be
    /// several letters long.
    /// </summary>
    private class TranslitAlfabetItem
    {
        public char SrcBigLetter { get; set; }
        public char SrcLetter { get; set; }
        public string DstBigLetter { get; set; }
        public string DstLetter { get; set; }
    }



    /// <summary>
    /// Lookup table for ConvertToTranslit. The hard sign and the soft sign both map to an
    /// apostrophe, and 'Й' and 'Ы' share "Y"/"y".
    /// </summary>
    static private TranslitAlfabetItem[] alphabet = new TranslitAlfabetItem[]
    {			
            new TranslitAlfabetItem{SrcBigLetter = 'А', SrcLetter = 'а', DstBigLetter = "A", DstLetter = "a" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Б', SrcLetter = 'б', DstBigLetter = "B", DstLetter = "b" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'В', SrcLetter = 'в', DstBigLetter = "V", DstLetter = "v" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Г', SrcLetter = 'г', DstBigLetter = "G", DstLetter = "g" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Д', SrcLetter = 'д', DstBigLetter = "D", DstLetter = "d" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Е', SrcLetter = 'е', DstBigLetter = "E", DstLetter = "e" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Ё', SrcLetter = 'ё', DstBigLetter = "Io", DstLetter = "io" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Ж', SrcLetter = 'ж', DstBigLetter = "Zh", DstLetter = "zh" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'З', SrcLetter = 'з', DstBigLetter = "Z", DstLetter = "z" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'И', SrcLetter = 'и', DstBigLetter = "I", DstLetter = "i" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Й', SrcLetter = 'й', DstBigLetter = "Y", DstLetter = "y" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'К', SrcLetter = 'к', DstBigLetter = "K", DstLetter = "k" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Л', SrcLetter = 'л', DstBigLetter = "L", DstLetter = "l" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'М', SrcLetter = 'м', DstBigLetter = "M", DstLetter = "m" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Н', SrcLetter = 'н', DstBigLetter = "N", DstLetter = "n" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'О', SrcLetter = 'о', DstBigLetter = "O", DstLetter = "o" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'П', SrcLetter = 'п', DstBigLetter = "P", DstLetter = "p" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Р', SrcLetter = 'р', DstBigLetter = "R", DstLetter = "r" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'С', SrcLetter = 'с', DstBigLetter = "S", DstLetter = "s" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Т', SrcLetter = 'т', DstBigLetter = "T", DstLetter = "t" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'У', SrcLetter = 'у', DstBigLetter = "U", DstLetter = "u" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Ф', SrcLetter = 'ф', DstBigLetter = "F", DstLetter = "f" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Х', SrcLetter = 'х', DstBigLetter = "Kh", DstLetter = "kh" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Ц', SrcLetter = 'ц', DstBigLetter = "Ts", DstLetter = "ts" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Ч', SrcLetter = 'ч', DstBigLetter = "Ch", DstLetter = "ch" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Ш', SrcLetter = 'ш', DstBigLetter = "Sh", DstLetter = "sh" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Щ', SrcLetter = 'щ', DstBigLetter = "Shch", DstLetter = "shch" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Ъ', SrcLetter = 'ъ', DstBigLetter = "'", DstLetter = "'" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Ы', SrcLetter = 'ы', DstBigLetter = "Y", DstLetter = "y" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Ь', SrcLetter = 'ь', DstBigLetter = "'", DstLetter = "'" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Э', SrcLetter = 'э', DstBigLetter = "E", DstLetter = "e" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Ю', SrcLetter = 'ю', DstBigLetter = "Iu", DstLetter = "iu" }			
            , new TranslitAlfabetItem{SrcBigLetter = 'Я', SrcLetter = 'я', DstBigLetter = "Ia", DstLetter = "ia" }			
    };

    /// <summary>
    /// Builds the Latin form one character at a time. An uppercase match uses the capitalised
    /// spelling and a lowercase match the lowercase one. Any other character, digits and dots
    /// included, is copied unchanged, so "Щука.jpg" becomes "Shchuka.jpg". Each character costs a
    /// linear scan of the 33-entry table.
    /// </summary>
    static private string ConvertToTranslit(string inputString)
    {
        var trans = new StringBuilder();
        for (int i = 0; i < inputString.Length; ++i)
        {
            char curChar = inputString[i];
            // Upper case is checked first so capitals keep a capitalised spelling, e.g. 'Ж' gives
            // "Zh" rather than "zh".
            var item = alphabet.FirstOrDefault(x => x.SrcBigLetter == curChar);

            if (item != null)
            {
                trans.Append(item.DstBigLetter);
            }
            else
            {
                item = alphabet.FirstOrDefault(x => x.SrcLetter == curChar);

                if (item != null)
                {
                    trans.Append(item.DstLetter);
                }
                else
                {
                    trans.Append(curChar);
                }
            }


        }

        return trans.ToString();
    }
}
