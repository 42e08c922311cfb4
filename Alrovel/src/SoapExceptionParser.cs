using System.Web.Services.Protocols;

public class SoapExceptionParser
{
    // Hide constructor
    private SoapExceptionParser() { }

    /// <summary>
    /// A null exception gives an empty string.
    /// </summary>
    public static string ExtractMessage(SoapException ex)
    {
        // Verify that our exception is not null
        if (ex == null) return ""; // fail gracefully

        // Split the whole exception message into lines
        string[] lines = ex.Message.Split('\n');

        // Verify that the first line is not blank
        if (lines != null && lines.Length != 0 &&
             // for some exceptions (like AccessFailure, Security Faults), 
            // System lib adds extra exception object name which just 
            // clutters the error message window 
            -1 != lines[0].IndexOf("System.Web.Services.Protocols.SoapException: "))
        {
            // remove exception object name
            // and return the rest of the message
            return lines[0].Substring(lines[0].IndexOf("System.Web.Services.Protocols.SoapException: ") +
                "System.Web.Services.Protocols.SoapException: ".Length);
        }


        // Reached when the first line has no type prefix. The whole message is then returned
        // unchanged, every line included.
        return ex.Message;
    }
}
