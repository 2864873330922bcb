/*
 * Sends a feedback mail over SMTP from a Unity panel. SendFeedback reads three UI Text components
 * and hands their text to Send. Send builds the message and sends it with the static host, port,
 * SSL and password settings, then clears the two input fields and hides the panel. The input
 * fields are looked up from the parents of the Text components on the first successful send and
 * are kept after that.
 */
using UnityEngine;
using UnityEngine.UI;

public class EMailService : MonoBehaviour
{
    [SerializeField]
    private Text mailText;

    [SerializeField]
    private Text mailSenderText;

    [SerializeField]
    private Text mailPasswordText;

    // Where the feedback is sent; a test points these at a local SMTP sink.
    public static string SmtpHost = "smtp.gmail.com";
    public static int SmtpPort = 587;
    public static bool SmtpSsl = true;
    // The account's password is not kept in the client: it comes from the SMTP_PASSWORD
    // environment variable where one is set.
    public static string SmtpPassword = System.Environment.GetEnvironmentVariable("SMTP_PASSWORD");

    /// <summary>
    /// Cached on the first successful Send and reused after that.
    /// </summary>
    private InputField inputfieldText;
    private InputField inputfieldSenderText;

    public void SendFeedback()
    {
        Send(mailText.text, mailSenderText.text, mailPasswordText.text);
    }

    public void Send(string message, string sender, string topic)
    {
        System.Net.Mail.MailMessage mForMessage = new System.Net.Mail.MailMessage();
        mForMessage.From = new System.Net.Mail.MailAddress("feedback@mailer.example");
        mForMessage.To.Add("feedback@mailer.example");
        mForMessage.Subject = "Rate Feedback";
        // The sender text comes first, then an empty line, then the message, so sender "S" and
        // message "M" give "S", a blank line, "M".
        mForMessage.Body = sender+System.Environment.NewLine+System.Environment.NewLine+message;

        System.Net.Mail.SmtpClient SmtpServer = new System.Net.Mail.SmtpClient(SmtpHost);
        SmtpServer.Port = SmtpPort;
        SmtpServer.Credentials = new System.Net.NetworkCredential("feedback@mailer.example", SmtpPassword) as System.Net.ICredentialsByHost;
        SmtpServer.EnableSsl = SmtpSsl;

        // This replaces the process-wide certificate check on ServicePointManager before the send.
        // The delegate accepts a server certificate only when there are no SSL policy errors.
        System.Net.ServicePointManager.ServerCertificateValidationCallback =
        delegate (object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

        // Send blocks until the server takes the mail. If it throws, the steps below don't run, so
        // the fields keep their text and the panel stays open.
        SmtpServer.Send(mForMessage);

        // Both fields are looked up together, so a null inputfieldText means neither has been
        // cached yet.
        if (inputfieldText == null)
        {
            GetInputFieldComponents();
        }

        inputfieldText.text = string.Empty;
        inputfieldSenderText.text = string.Empty;

        // Hides the panel's GameObject and all its children.
        this.gameObject.SetActive(false);
    }

    private void GetInputFieldComponents()
    {
        // Each Text is taken to be a child of its InputField, so the InputField is read from the
        // parent's components.
        inputfieldText = mailText.transform.parent.GetComponent<InputField>();
        inputfieldSenderText = mailSenderText.transform.parent.GetComponent<InputField>();
    }
}
