/*
 * Posts one in-app analytics event per call as a hand-built JSON body to a remote HTTPS endpoint.
 * SendAppsFlyerEvent assembles the JSON, with JsonEscape guarding each string, and registers a
 * process-wide certificate check that accepts only error-free TLS. It then uploads through
 * BELLATIAHelpers and routes failures of either the upload or the response to LogAppsFlyerError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

public static class ServerAppsflyerInterface
{
    public static void SendAppsFlyerEvent(string deviceID, string IP, int userID, string eventName, string currency, Dictionary<string, object> parameters)
    {
        // Opens the JSON object with the device ID, the IP (a null IP falls back to the loopback
        // address), the event name, the currency and a UTC timestamp with milliseconds; the
        // trailing comma expects eventValue to follow.
        var parameterString = @"{""appsflyer_id"": """ + JsonEscape(deviceID) + @""",
""ip"": """ + JsonEscape(IP ?? "127.0.0.1") + @""",
""eventName"": """ + JsonEscape(eventName) + @""",
""eventCurrency"": """ + JsonEscape(currency) + @""",
""eventTime"": """ + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + @""",
";

        if (parameters != null)
        {
            var jsonPairs = new string[parameters.Count];
            var i = 0;
            foreach (var kvp in parameters)
            {
                // Every value is turned into a string, so numbers arrive as JSON strings, and a
                // null value becomes an empty string through JsonEscape.
                jsonPairs[i++] = "\"" + JsonEscape(kvp.Key) + "\": \"" + JsonEscape(kvp.Value != null ? kvp.Value.ToString() : null) + "\"";
            }

            parameterString += "\"eventValue\":\n{\n" + String.Join(",", jsonPairs) + "\n}\n";
        }
        else
        {
            // Without parameters eventValue is the string "0", which keeps the object valid after
            // the trailing comma.
            parameterString += "\"eventValue\": \"0\"\n";
        }

        parameterString += "}";
        
        var dataByteArray = Encoding.UTF8.GetBytes(parameterString);
        // The handler is removed before it is added, so the static callback list holds it at
        // most once.
        ServicePointManager.ServerCertificateValidationCallback -= ServerCertificateValidationCallback;
        ServicePointManager.ServerCertificateValidationCallback += ServerCertificateValidationCallback;
        var request = WebRequest.Create("https://api2.appsflyer.com/inappevent/APP_ID_PLACEHOLDER");
        // The request times out after 1000 ms, and ContentLength must match the UTF-8 byte count,
        // not the string length.
        request.Timeout = 1000;
        request.Headers.Add("authentication: DEV_KEY_PLACEHOLDER");
        request.ContentType = "application/json";
        request.Method = "POST";
        request.ContentLength = dataByteArray.Length;
        ((HttpWebRequest)request).Accept = "application/json";

        BELLATIAHelpers.WithHttpResponseDoUpload(request, (stream) =>
            {
                // The response is requested only after the body has been written and the stream
                // closed, and its content is ignored.
                stream.Write(dataByteArray, 0, dataByteArray.Length);
                stream.Close();
                stream.Dispose();
                BELLATIAHelpers.WithHttpResponseDo(request, (response) => { }, LogAppsFlyerError);
            }, LogAppsFlyerError);
    }

    private static string JsonEscape(string value)
    {
        if (value == null)
        {
            return string.Empty;
        }

        var sb = new StringBuilder(value.Length);
        foreach (var c in value)
        {
            switch (c)
            {
                case '"':
                    sb.Append("\\\"");
                    break;
                case '\\':
                    sb.Append("\\\\");
                    break;
                default:
                    if (c < ' ')
                    {
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        sb.Append(c);
                    }
                    break;
            }
        }
        return sb.ToString();
    }

    private static void LogAppsFlyerError(Exception ex)
    {
        var webException = ex as WebException;
        if (webException != null)
        {
            var errorResponse = webException.Response as HttpWebResponse;
            if (errorResponse != null)
            {
                using (var responseStream = errorResponse.GetResponseStream())
                {
                    if (responseStream != null)
                    {
                        using (new StreamReader(responseStream))
                        {
                        }
                    }
                }
            }
        }
    }

    private static bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        // Accepts a certificate only when the platform reports no TLS policy errors.
        return sslPolicyErrors == SslPolicyErrors.None;
    }
}
