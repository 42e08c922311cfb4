/*
 * Handles a login request. It gives the browser a year-long computer cookie if it lacks one and
 * checks the posted name and password with the WCF service. On success it saves both in the user's
 * profile, sets a non-persistent forms-authentication cookie and writes an XML CommandResult with
 * HResult 0. Authenticate turns every service failure into an ApplicationException, which
 * ProcessRequest writes as plain text after "Error:". The profile name and password saved here are
 * what the frame and source-list handlers send with each later service call.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using Alrovel;
using Alrovel.Service;
using System.ServiceModel;

    public class LoginCommandHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(System.Web.HttpContext context)
        {
            context.Request.SetCurrentCultureFromRequest();

            try
            {
                // The past expiry date together with the no-cache and no-store settings keeps
                // browsers and proxies from reusing a login response.
                context.Response.Clear();
                context.Response.ContentType = "text/plain";
                context.Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
                context.Response.Cache.SetValidUntilExpires(false);
                context.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                context.Response.Cache.SetNoStore();
                string computerCookie = SubProfileUtils.GetComputerCookie(context.Request);
                // A missing or empty cookie gets a new GUID in brace form ("B"), valid for 365
                // days from the server's local time.
                if (String.IsNullOrEmpty(computerCookie))
                {
                    HttpCookie cookie = new HttpCookie("ComputerCookie", Guid.NewGuid().ToString("B"));
                    cookie.Expires = System.DateTime.Now + new TimeSpan(365, 0, 0, 0);
                    context.Response.Cookies.Add(cookie);
                }

                string loginName = context.Request.Params["loginName"];
                string loginPassword = context.Request.Params["loginPassword"];

                // An empty login name skips authentication and leaves the body empty. Authenticate
                // throws instead of returning false, so this branch runs only when the service
                // accepted the credentials.
                if (!string.IsNullOrEmpty(loginName) && Authenticate(loginName, loginPassword, context.Session))
                {
                    // The password is stored in the form it was posted, because later service
                    // calls send it along with the user name.
                    ProfileCommon prof = ((ProfileCommon)context.Profile).GetProfile(loginName);
                    prof.UserName = loginName;
                    prof.Password = loginPassword;
                    prof.Save();
                    System.Web.Security.FormsAuthentication.SetAuthCookie(loginName, false);
                    CommandResult cr = new CommandResult()
                    {
                        HResult = 0,
                        InfoDescription = Resources.Resources.Login_AuthSuccessful
                    };
                    context.Response.Write(CommandResultUtils.ToXElement(cr).ToString()); 
                }
            }
            catch (Exception ex)
            {
                context.Response.Write("Error:" + ex.Message);
            }
        }
        /// <summary>
        /// Returns true once the service opens the session and otherwise throws
        /// ApplicationException; no path returns false. Each wrong-user or wrong-password fault
        /// adds one to the session value WrongPassword_Count, which starts from 0 when absent.
        /// </summary>
        public static bool Authenticate(string loginString, string passwordString, System.Web.SessionState.HttpSessionState session)
        {
            bool authSuccessfull = false;

            // The catches run from most to least derived (FaultException<T>, then FaultException,
            // then CommunicationException), so a typed fault keeps its detail message rather than
            // the generic no-connection text.
            try
            {
                // A login made of a single quote or a double quote is refused before any service
                // call. The fault thrown here is caught by the typed catch below, so it also
                // raises the wrong-password count.
                if (loginString == "'" || loginString == "\"")
                    throw new FaultException<AlrovelServiceOperationException>(new AlrovelServiceOperationException()
                    {
                        HResult = (int)HResults.WrongPasswordError,
                        Message = Resources.Resources.Login_cs_WrongPasswordError
                    });

                using (AlrovelWcfServiceClient client = new AlrovelWcfServiceClient())
                {
                    // The service session is keyed by the current ASP.NET session ID, the same ID
                    // the other handlers pass to the service.
                    client.OpenSession(System.Web.HttpContext.Current.Session.SessionID, loginString, passwordString);
                }
                authSuccessfull = true;
            }

            catch (TimeoutException ex)
            {
                throw new ApplicationException(ex.Message);
            }
            catch (FaultException<AlrovelServiceOperationException> ex)
            {
                // Only wrong-user and wrong-password faults are counted; other service faults are
                // rethrown without changing the session.
                if (ex.Detail.HResult == (int)HResults.WrongUserError ||
                    ex.Detail.HResult == (int)HResults.WrongPasswordError)
                {
                    session["WrongPassword_Count"] = (int)(session["WrongPassword_Count"] ?? 0) + 1;
                }
                throw new ApplicationException(ex.Detail.Message);
            }
            catch (FaultException ex)
            {
                throw new ApplicationException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Any other communication failure, such as an unreachable service, becomes the
                // localized no-connection message.
                throw new ApplicationException(Resources.Resources.Observation_js_NoConnectionMessage); 
            }
            return authSuccessfull;
        }

        public bool IsReusable
        {
            get { return false; }
        }

    }
