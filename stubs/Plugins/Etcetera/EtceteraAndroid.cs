// Stand-in for Prime31's EtceteraAndroid device plug-in (global): there is no mail app here, so it keeps what it
// was last asked to compose.
public static class EtceteraAndroid
{
    public static string LastEmailTo, LastEmailSubject, LastEmailBody;
    public static bool LastEmailIsHTML;
    public static int EmailsComposed;

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
    {
        LastEmailTo = toAddress;
        LastEmailSubject = subject;
        LastEmailBody = text;
        LastEmailIsHTML = isHTML;
        EmailsComposed++;
    }
}
