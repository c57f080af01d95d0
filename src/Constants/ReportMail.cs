namespace Constants
{
    /// <summary>
    /// The mail server the bug and cheater reports are sent through. Static fields, so a run can
    /// point both reports at another server.
    /// </summary>
    public static class ReportMail
    {
        public static string SmtpHost = "smtp.gmail.com";
        public static int SmtpPort = 587;
    }
}
