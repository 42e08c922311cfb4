/*
 * Reads the file at a virtual script path and returns its text followed by a newline. If the read
 * fails, it returns a script that shows an alert instead.
 */
using System.Web;
using System;
using System.IO;

public class JavaScriptLoader
{
    private JavaScriptLoader() { }

    public static string Load(HttpServerUtility server, string scriptPath)
    {
        string scriptContent = "alert('Can not open script file!')";
        try
        {
            using (StreamReader sr = new StreamReader(server.MapPath(scriptPath)))
            {
                scriptContent = sr.ReadToEnd() + Environment.NewLine;
            }
        }
        catch (Exception)
        {            
        }

        return scriptContent;
    }
}
