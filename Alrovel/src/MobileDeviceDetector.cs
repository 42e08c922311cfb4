using System;
using System.Linq;
using System.Web;

/// <summary>
/// Мобильное устройство может быть распознано двумя способами:
/// - определением специфичного значения в заголовке HTTP User-Agent
/// - определением специфичного значения в заголовке HTTP Accept
/// В данной реализации используется только первый способ, так как второй не определяет точно тип устройства (мобильный браузер или стандартный)
/// </summary>
public static class MobileDeviceDetector
{
    #region mobileDeviceUserAgent
    static string[] mobileDeviceUserAgent =
	{
		"midp", "240x320", "blackberry", "netfront", "nokia", "panasonic", "iphone", 
        "mobile", "windows ce", "opera mini", "palm", "portalmmm", "sharp", "sie-", 
        "sonyericsson", "symbian", "symbos", "windows ce", "benq", "mda", "mot-", "opera mini", 
        "opera mob", "philips", "pocket pc", "sagem", "samsung", "sda", "sgh-", "vodafone", 
        "xda", "palm", "iphone", "ipod", "android"
	};
    #endregion
    
    /// <summary>
    /// В методе используется расширение для выяснения типа устройства, отправившего запрос
    /// Для этого тип запроса получается из заголовка запроса (хедера) HTTP_USER_AGENT
    /// Анализируется содержание строки, каждое значение которой переносится в нижний регистр
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public static bool IsMobileDeviceRequest(this HttpRequest request)
    {
        // Without a User-Agent header the request is never treated as mobile, even if the browser
        // capabilities would say so.
        var strUserAgent = request.UserAgent != null ? request.UserAgent.ToLower() : null;

        if (strUserAgent != null)
        {
            // Browser capabilities are checked first. The list below only catches agents they do
            // not flag.
            if (request.Browser.IsMobileDevice)
            {
                return true;
            }
            // Matching is by substring of the lowercased agent, so list entries must be lowercase.
            // A broad entry such as "mobile" matches any agent that contains it, and duplicate
            // entries change nothing.
            if (mobileDeviceUserAgent.FirstOrDefault(item => strUserAgent.Contains(item)) != null)
            {
                return true;
            }
        }

        return false;
    }    
}
