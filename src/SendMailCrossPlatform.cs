/*
 * Opens a mailto link with percent-encoded subject and body.
 */
using UnityEngine;

public class SendMailCrossPlatform
{
    public static void SendEmail(string email, string subject, string body)
    {
        subject = MyEscapeURL(subject);
        body = MyEscapeURL(body);
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    // Alternative method replacing WWW.EscapeURL
    public static string MyEscapeURL(string url)
    {
        // EscapeURL writes spaces as '+', which mailto does not read as a space.
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
