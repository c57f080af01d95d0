namespace Constants
{
    /// <summary>
    /// The mail server the bug and cheater reports are sent through, and the account they log in
    /// with. Static fields, so a run or a deployment can point both reports at another server and
    /// account.
    /// </summary>
    public static class ReportMail
    {
        public static string SmtpHost = "smtp.gmail.com";
        public static int SmtpPort = 587;
        public static string SmtpUser = "bugreporter@mail.example";
        public static string SmtpPassword = "SMTP_PASSWORD_PLACEHOLDER";
    }
}
