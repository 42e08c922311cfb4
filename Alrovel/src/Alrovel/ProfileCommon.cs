using System.Web;
using System.Web.Profile;

namespace Alrovel
{
    /// <summary>
    /// The user's profile: the service credentials kept at sign-in, and the per-computer
    /// sub-profiles declared in web.config as ComputerProfileList. The password is kept in the
    /// user's session only, never in the profile store.
    /// </summary>
    public class ProfileCommon : ProfileBase
    {
        public virtual string UserName
        {
            get { return (string)GetPropertyValue("UserName"); }
            set { SetPropertyValue("UserName", value); }
        }

        public virtual string Password
        {
            get { return (string)HttpContext.Current.Session["Password"]; }
            set { HttpContext.Current.Session["Password"] = value; }
        }

        public virtual ProfileCommon GetProfile(string username)
        {
            return (ProfileCommon)Create(username);
        }

        /// <summary>
        /// The sub-profiles are changed in place, which does not mark the property dirty, so a
        /// signed-in user's list is set again to have it written.
        /// </summary>
        public override void Save()
        {
            if (!IsAnonymous)
                this["ComputerProfileList"] = this["ComputerProfileList"];
            base.Save();
        }
    }
}
