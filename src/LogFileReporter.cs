/*
 * Emails a bug report with the player's message, Photon and system details, and a copy of the
 * Unity log attached. SendLogFile first has GetLogFilePath copy the current platform's log to a
 * timestamped file, keeping its path in _copiedFilePath. It then attaches that copy if it exists,
 * sends the mail synchronously, deletes the copy and raises LogFileSent. On platforms other than
 * the Windows and macOS player or editor no path is set, so the mail goes without an attachment.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LogFileReporter
{
	/// <summary>
	/// Set by GetLogFilePath and read by TryDeleteFile; each call to SendLogFile replaces it.
	/// </summary>
	private static string _copiedFilePath;
	private static event Action _logFileSent;

	/// <summary>
	/// Event sent after the log file sends
	/// </summary>
	public static event Action LogFileSent
	{
		add => _logFileSent += value;
		remove => _logFileSent -= value;
	}

	/// <summary>
	/// Send a log file
	/// </summary>
	/// <param name="userMessage">Message written by the reporting user</param>
	public static void SendLogFile(string userMessage)
	{
		Debug.Log("Sending Log file");
		
		var filePath = GetLogFilePath();

		using (var mail = new MailMessage())
		{
			mail.From = new MailAddress("bugreporter@mail.example");
			mail.To.Add("devadmin@studio.example");
			mail.Subject = string.Format("Epic Snails Bug Report - {0:g}", DateTime.Now);
			mail.IsBodyHtml = true;
			mail.Body = ConstructMessageBody(userMessage);

			// The copy may be missing when the source log did not exist, since GetLogFilePath
			// returns the copy path without checking it.
			if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
			{
				mail.Attachments.Add(new System.Net.Mail.Attachment(@filePath));
			}

			SmtpClient smtpServer = new SmtpClient(Constants.ReportMail.SmtpHost);
			smtpServer.Port = Constants.ReportMail.SmtpPort;
			smtpServer.UseDefaultCredentials = false;
			smtpServer.Credentials = new NetworkCredential(Constants.ReportMail.SmtpUser, Constants.ReportMail.SmtpPassword);
			smtpServer.EnableSsl = true;

			ServicePointManager.ServerCertificateValidationCallback =
				delegate(object s,
				         System.Security.Cryptography.X509Certificates.X509Certificate certificate,
				         System.Security.Cryptography.X509Certificates.X509Chain chain,
				         System.Net.Security.SslPolicyErrors sslPolicyErrors)
				{
					return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
				};

			// If Send throws, the copy is not deleted and LogFileSent is not raised.
			smtpServer.Send(mail);
			Debug.Log("Log File Sent");
		}
		// Deletion comes after the using block, once disposing the message has disposed the
		// attachment that holds the copy open.
		TryDeleteFile();

		if (_logFileSent != null)
		{
			_logFileSent();
		}
	}

	private static void TryDeleteFile()
	{
		if (!string.IsNullOrEmpty(_copiedFilePath) && File.Exists(_copiedFilePath))
		{
			File.Delete(_copiedFilePath);
		}
	}

	private static string ConstructMessageBody(string userMessage)
	{
		var sb = new StringBuilder();

		sb.AppendLine("Error report from user <b>" + WebUtility.HtmlEncode(UserManager.CurrentUser.GamerTag) + "</b> - " + WebUtility.HtmlEncode(UserManager.CurrentUser.UserId) + "<br>");
		sb.AppendLine("<br>");
		sb.AppendLine("<b><u>User Report:</u></b><br>");
		sb.AppendLine(WebUtility.HtmlEncode(userMessage) + "<br>");
		sb.AppendLine("<br>");
		sb.AppendLine("<b><u>Photon Info:</u></b><br>");
		sb.AppendLine("<b>Connection State: </b>" + PhotonNetwork.connectionState + "<br>");
		sb.AppendLine("<b>Connection Details: </b>" + PhotonNetwork.connectionStateDetailed + "<br>");
		sb.AppendLine("<b>Loadout: </b>" + WebUtility.HtmlEncode(GetLoadoutFromPhoton()) + "<br>");
		sb.AppendLine("<br>");
		sb.AppendLine("<b>Game Version: </b>" + Application.version + "<br>");
		sb.AppendLine("<b>Photon Version: </b>" + Snails.GameManager.PhotonNetworkGameVersion + "<br>");
		sb.AppendLine("<b>Scene: </b>" + SceneManager.GetActiveScene().name + "<br>");
		sb.AppendLine("<b>Device Model: </b>" + SystemInfo.deviceModel + "<br>");
		sb.AppendLine("<b>Operating System: </b>" + SystemInfo.operatingSystem + "<br>");
		// Sizes are appended with an mb suffix as Unity reports them, in megabytes.
		sb.AppendLine("<b>Graphics: </b>" + SystemInfo.graphicsDeviceName + " | Memory Size - " + SystemInfo.graphicsMemorySize + "mb<br>");
		sb.AppendLine("<b>System Memory: </b>" + SystemInfo.systemMemorySize + "mb<br>");
		sb.AppendLine("<b>Processor: </b>" + SystemInfo.processorType + " | Count - " + SystemInfo.processorCount + "<br>");

		return sb.ToString();
	}

	private static string GetLoadoutFromPhoton()
	{
		var hash = PhotonNetwork.player.CustomProperties;
		if (hash == null)
		{
			return "No Loadout Set";
		}
    
		// A value that is not a string, or is empty, is reported as no loadout.
		var loadout = hash["CurrentLoadout"] as string;
		if (!string.IsNullOrEmpty(loadout))
		{
			return loadout;
		}

		return "No Loadout Set";
	}
	
	private static string GetLogFilePath()
  {
		var filePath = string.Empty;
		// Cleared first so an unsupported platform leaves both paths empty; File.Exists then
		// returns false on the empty path and the method returns an empty string.
		_copiedFilePath = string.Empty;

		if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
      filePath = Application.dataPath + "/output_log.txt";
      // The Windows player copies into the data folder next to output_log.txt.
      _copiedFilePath = Application.dataPath + GetTempFileName();
    }
    else if (Application.platform == RuntimePlatform.OSXPlayer)
		{
      filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library/Logs/Unity/Player.log");
      // The separator comes from GetTempFileName, so this yields
      // Library/Logs/Unity/log-<timestamp>.txt beside Player.log.
      _copiedFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library/Logs/Unity" + GetTempFileName());
    }
    else if (Application.platform == RuntimePlatform.WindowsEditor)
    {
      filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Unity/Editor/Editor.log");
      _copiedFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Unity/Editor" + GetTempFileName());
    }
    else if (Application.platform == RuntimePlatform.OSXEditor)
    {
      filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library/Logs/Unity/Editor.log");
      _copiedFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library/Logs/Unity" + GetTempFileName());
    }

    if (File.Exists(filePath))
		{
			// Overwrite is on, so a second report within the same second replaces the earlier
			// copy.
			File.Copy(filePath, _copiedFilePath, true);
    }

    return _copiedFilePath;
  }

	private static string GetTempFileName()
	{
		// The format is day, culture-dependent abbreviated month, four-digit year, then the hour
		// without padding and two-digit minutes and seconds, so 9:05:07 gives 9-05-07.
		return "/log-" + string.Format("{0:dd-MMM-yyyy-H-mm-ss}", DateTime.Now) + ".txt";
	}
}
