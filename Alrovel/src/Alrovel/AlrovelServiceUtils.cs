using Alrovel;

namespace Alrovel
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Web;

    public static class AlrovelServiceUtils
    {
        /// <summary>
        /// Uses only the first Accept-Language entry, without its quality value. Codes shorter than
        /// three characters, such as "de", are mapped to a specific culture. The format and UI
        /// cultures are always set together; an unknown language keeps the current culture.
        /// </summary>
        public static void SetCurrentCultureFromRequest(this HttpRequest Request)
        {
            String[] userLanguages = Request.UserLanguages;
            if (userLanguages != null && userLanguages.Length > 0)
            {
                String language = userLanguages[0].Split(';')[0];
                if (Thread.CurrentThread.CurrentCulture.Name != language)
                {
                    CultureInfo c;
                    try
                    {
                        if (language.Length < 3) c = CultureInfo.CreateSpecificCulture(language);
                        else c = new CultureInfo(language);
                    }
                    catch (CultureNotFoundException)
                    {
                        return;
                    }

                    Thread.CurrentThread.CurrentCulture = c;
                    Thread.CurrentThread.CurrentUICulture = c;
                }
            }
        }
    }
}
