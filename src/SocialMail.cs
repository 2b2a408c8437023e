/*
 * Builds a mailto URL from an address, subject and body and opens it with Application.OpenURL.
 * Both public Send overloads go through Send_Common, which inserts the parts as given, without
 * escaping. linefeed holds a percent-encoded CR LF that can be placed in a body.
 */
using UnityEngine;

public static class SocialMail
{
    public static readonly string linefeed = "%0D%0A";

    private static readonly string format = "mailto:{0}?subject={1}&body={2}";
    private static readonly string format_body_only = "mailto:?body={0}";

    public static void Send(string body)
    {
        // A null address selects the body-only format, so no recipient or subject is added.
        Send(null, null, body);
    }

    public static void Send(string mailaddress, string mailsubject, string body)
    {
        Send_Common(mailaddress, mailsubject, body);
    }

    private static void Send_iOS(string mailaddress, string mailsubject, string body)
    {
        string argument;
        if (mailaddress != null)
        {
            argument = string.Format(format, mailaddress, WWW.EscapeURL(mailsubject), WWW.EscapeURL(body));
        }
        else
        {
            argument = string.Format(format_body_only, WWW.EscapeURL(body));
        }
        Application.OpenURL(argument);
    }

    private static void Send_Common(string mailaddress, string mailsubject, string body)
    {
        string argument;
        if (mailaddress != null)
        {
            argument = string.Format(format, mailaddress, mailsubject, body);
        }
        else
        {
            argument = string.Format(format_body_only, body);
        }
        Application.OpenURL(argument);
    }

}
