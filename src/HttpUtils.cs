/*
 * GET puts the query after a '?', and POST sends the body as UTF-8 form data; both read the whole
 * response as UTF-8 through ReadBody.
 */
using System.IO;
using System.Net;
using System.Text;

/// <summary>
/// Synchronous HTTP calls for worker threads; they return the response body and throw on failure.
/// </summary>
public static class HttpUtils
{
    public static string HttpGet(string url, string query)
    {
        // The query is appended exactly as given, so callers must URL-encode it, and an empty
        // query still leaves a trailing '?'.
        return ReadBody(WebRequest.Create(url + "?" + query));
    }

    public static string HttpPost(string url, string body)
    {
        WebRequest request = WebRequest.Create(url);
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";
        byte[] data = Encoding.UTF8.GetBytes(body);
        using (Stream stream = request.GetRequestStream())
        {
            stream.Write(data, 0, data.Length);
        }
        return ReadBody(request);
    }

    private static string ReadBody(WebRequest request)
    {
        // GetResponse throws a WebException for an error status, so no body is returned in that
        // case.
        using (WebResponse response = request.GetResponse())
        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
        {
            return reader.ReadToEnd();
        }
    }
}
