/*
 * Treats any HTTP status from 200 to 299 inclusive as success.
 */
using System.Net;

public static class Extensions
{
    public static bool IsSuccessStatusCode(this HttpWebResponse httpWebResponse)
    {
        return httpWebResponse.StatusCode >= HttpStatusCode.OK && httpWebResponse.StatusCode <= (HttpStatusCode)299;
    }
}
