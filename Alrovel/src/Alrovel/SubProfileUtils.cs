/*
 * Resolves which SubProfile a request works with. The ComputerCookie cookie identifies the
 * computer, and the ComputerProfileList profile property holds the general settings and the
 * per-computer entries. GetSubProfile returns the general settings when their UseGeneralSettings
 * flag is set, and otherwise the per-computer entry through the indexer, which prunes and creates
 * entries. GetGenericSubProfile always returns the general settings. Both create missing general
 * settings and return null when the profile property is not a ComputerProfileList.
 */
using System;
using System.Web;
using System.Web.Profile;

namespace Alrovel
{
    #region SubProfileUtils
    public static class SubProfileUtils
    {
        /// <summary>
        /// Returns an empty string rather than null when the cookie is absent.
        /// </summary>
        public static string GetComputerCookie(this HttpRequest request)
        {
            HttpCookie computerCookie = request.Cookies["ComputerCookie"];
            if (computerCookie != null)
            {
                return computerCookie.Value;
            }
            else
            {
                return String.Empty;
            }
        }

        public static SubProfile GetSubProfile(this ProfileBase profile, HttpRequest request)
        {
            // With no cookie, null goes to the indexer, which throws ArgumentException unless
            // general settings are in use.
            string computerCookie = null;
            HttpCookie cookie = request.Cookies["ComputerCookie"];
            if (cookie != null)
            {
                computerCookie = cookie.Value;
            }

            return GetSubProfile(profile, computerCookie);
        }

        public static SubProfile GetSubProfile(this ProfileBase profile, string computerCookie)
        {
            ComputerProfileList profileList = profile["ComputerProfileList"] as ComputerProfileList;
            if (profileList != null)
            {
                // Newly created general settings have UseGeneralSettings false, so the first call
                // falls through to the per-computer entry.
                if (profileList.GeneralSettings == null)
                {
                    profileList.GeneralSettings = new SubProfile();
                }

                if (profileList.GeneralSettings.UseGeneralSettings)
                {
                    return profileList.GeneralSettings;
                }
                else
                {
                    return profileList[computerCookie];
                }
            }

            return null;
        }

        public static SubProfile GetGenericSubProfile(this ProfileBase profile, HttpRequest request)
        {
            string computerCookie = null;
            HttpCookie cookie = request.Cookies["ComputerCookie"];
            if (cookie != null)
            {
                computerCookie = cookie.Value;
            }

            return GetGenericSubProfile(profile, computerCookie);
        }

        public static SubProfile GetGenericSubProfile(this ProfileBase profile, string computerCookie)
        {
            ComputerProfileList profileList = profile["ComputerProfileList"] as ComputerProfileList;

            if (profileList != null)
            {
                if (profileList.GeneralSettings == null)
                {
                    profileList.GeneralSettings = new SubProfile();
                }

                return profileList.GeneralSettings;
            }

            return null;
        }
    }
    #endregion
}
