using System;
using System.IO;
using System.Net;
using System.Threading;

/// <summary>
/// Runs a web request off the main thread and hands its response, or the exception that ended
/// it, to the caller's callbacks; the callbacks run on that worker thread.
/// </summary>
public static class BELLATIAHelpers
{
    public static void WithHttpResponseDo(WebRequest request, Action<HttpWebResponse> onResponse, Action<Exception> onError)
    {
        ThreadPool.QueueUserWorkItem(delegate
        {
            try
            {
                // The request's Timeout holds only for the synchronous call.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    onResponse(response);
                }
            }
            catch (Exception ex)
            {
                onError(ex);
            }
        });
    }

    /// <summary>
    /// Hands over the request's body stream; the callback writes the body, closes the stream
    /// and then asks for the response.
    /// </summary>
    public static void WithHttpResponseDoUpload(WebRequest request, Action<Stream> onRequestStream, Action<Exception> onError)
    {
        ThreadPool.QueueUserWorkItem(delegate
        {
            try
            {
                onRequestStream(request.GetRequestStream());
            }
            catch (Exception ex)
            {
                onError(ex);
            }
        });
    }
}
