/*
 * Emails a report about another player after resolving that player's display name to an account id
 * through UserManager. SendReport stores the name and message in static fields and subscribes to
 * the lookup's success and failure events. Whichever event fires detaches both handlers, sets the
 * id and sends the email; the success path also runs a server-side script on that id first. The
 * body is built from the shared static fields, which each call replaces, and HackerReportSent is
 * raised only after a send that did not throw.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Text;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using Snails;

public static class HackerReporter
{
  private static string _userMessage;
  private static string _reportedUser;
  private static string _reportedUserId;

  /// <summary>
  /// Backing delegate for HackerReportSent; it stays null while nobody is subscribed, which
  /// SendReportEmail checks before invoking.
  /// </summary>
  private static event Action _hackerReportSent;

  /// <summary>
  /// Event sent after the report is sent
  /// </summary>
  public static event Action HackerReportSent
  {
    add => _hackerReportSent += value;
    remove => _hackerReportSent -= value;
  }

	/// <summary>
	/// Send a hacker report
	/// </summary>
	/// <param name="reportedUser">Display name of the reported user</param>
	/// <param name="userMessage">Message written by the reporting user</param>
	public static void SendReport(string reportedUser, string userMessage)
  {
    Debug.Log("Sending Hacker Report");
    _reportedUser = reportedUser;
    _userMessage = userMessage;

    // Handlers are attached before the fetch starts, so a result delivered during the call is
    // still caught.
    UserManager.RemoteUserInfoFetchSucceeded += OnRemoteUserInfoFetched;
    UserManager.DisplayNameFetchFailed += OnFetchInfoFailed;

    UserManager.FetchUserInfoFromDisplayName(_reportedUser);
  }

  private static void OnRemoteUserInfoFetched(UserAccountInfo info)
  {
    // Both handlers are detached on either outcome, so a later lookup made by other code does not
    // trigger another report.
    UserManager.DisplayNameFetchFailed -= OnFetchInfoFailed;
    UserManager.RemoteUserInfoFetchSucceeded -= OnRemoteUserInfoFetched;

    _reportedUserId = info.PlayFabId;

    CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.ReportHacker, new GameDataRequest<string>(_reportedUserId));

    SendReportEmail();
  }

  private static void OnFetchInfoFailed(string error)
  {
    UserManager.DisplayNameFetchFailed -= OnFetchInfoFailed;
    UserManager.RemoteUserInfoFetchSucceeded -= OnRemoteUserInfoFetched;

    Debug.Log("Failed to get userID from username.");
    // A fixed marker replaces the id, so the email still goes out and shows that the lookup
    // failed.
    _reportedUserId = "FailedToFetch";
    SendReportEmail();
  }
	
	private static void SendReportEmail()
	{
		// Send runs synchronously, so an exception leaves this block and HackerReportSent is not
		// raised.
		using(MailMessage mail = new MailMessage()) 
		{
			mail.From = new MailAddress("bugreporter@mail.example");
			mail.To.Add("devadmin@studio.example");
			// {0:g} is the short date and short time in the current culture.
			mail.Subject = string.Format("Epic Snails Hacker Report - {0:g}", DateTime.Now);
			mail.IsBodyHtml = true;
			mail.Body = ConstructMessageBody();

			SmtpClient smtpServer = new SmtpClient(Constants.ReportMail.SmtpHost);	
			smtpServer.Port = Constants.ReportMail.SmtpPort;
			smtpServer.UseDefaultCredentials = false;
			smtpServer.Credentials = new NetworkCredential(Constants.ReportMail.SmtpUser, Constants.ReportMail.SmtpPassword);
			smtpServer.EnableSsl = true;
			
			// This callback is set on the process-wide ServicePointManager and accepts a server
			// certificate only when no SSL policy errors were reported.
			ServicePointManager.ServerCertificateValidationCallback = 
				delegate(object s, 
				         System.Security.Cryptography.X509Certificates.X509Certificate certificate, 
				         System.Security.Cryptography.X509Certificates.X509Chain chain, 
				         System.Net.Security.SslPolicyErrors sslPolicyErrors) 
				{
					return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
				};

			// Disposing the client closes its connection, also when Send throws.
			using (smtpServer)
			{
				smtpServer.Send(mail);
			}
			Debug.Log("Hacker Report Sent");
		}

		if (_hackerReportSent != null)
		{
			_hackerReportSent();
		}
	}

	private static string ConstructMessageBody()
	{
    var sb = new StringBuilder();

    // Player-supplied text is HTML-encoded because the body is sent as HTML; Photon states,
    // versions and the scene name are appended as they are.
    sb.AppendLine("Hacker report from user <b>" + WebUtility.HtmlEncode(UserManager.CurrentUser.GamerTag) + "</b> - " + WebUtility.HtmlEncode(UserManager.CurrentUser.UserId) + "<br>");
    sb.AppendLine("<br>");
    sb.AppendLine("<b>Reported User: </b>" + WebUtility.HtmlEncode(_reportedUser) + "<br>");
    sb.AppendLine("<b>Reported UserId: </b>" + WebUtility.HtmlEncode(_reportedUserId) + "<br>");
    sb.AppendLine("<br>");
    sb.AppendLine("<b><u>User Report:</u></b><br>");
    sb.AppendLine(WebUtility.HtmlEncode(_userMessage) + "<br>");
    sb.AppendLine("<br>");
    sb.AppendLine("<b><u>Photon Info:</u></b><br>");
    sb.AppendLine("<b>Connection State: </b>" + PhotonNetwork.connectionState + "<br>");
    sb.AppendLine("<b>Connection Details: </b>" + PhotonNetwork.connectionStateDetailed + "<br>");
    sb.AppendLine("<b>Reporting Users Loadout: </b>" + WebUtility.HtmlEncode(GetLoadoutFromPhoton(PhotonNetwork.player)) + "<br>");
    sb.AppendLine("<b>Reported Users Loadout: </b>" + WebUtility.HtmlEncode(TryGetReportedUsersLoadout()) + "<br>");
    sb.AppendLine("<br>");
    sb.AppendLine("<b>Game Version: </b>" + Application.version + "<br>");
    sb.AppendLine("<b>Photon Version: </b>" + Snails.GameManager.PhotonNetworkGameVersion + "<br>");
    sb.AppendLine("<b>Scene: </b>" + SceneManager.GetActiveScene().name + "<br>");

    return sb.ToString();
  }

  private static string GetLoadoutFromPhoton(PhotonPlayer photonPlayer)
  {
    var hash = photonPlayer.CustomProperties;
    if (hash == null)
    {
      return "No Loadout Set";
    }
    
    // A value that is not a string, or is empty, yields the fallback text.
    var loadout = hash["CurrentLoadout"] as string;
    if (!string.IsNullOrEmpty(loadout))
    {
      return loadout;
    }

    return "No Loadout Set";
  }

  private static string TryGetReportedUsersLoadout()
  {
    if (PhotonNetwork.connected)
    {
      var players = PhotonNetwork.playerList.ToList();
      // Matches the Photon nickname against the reported display name and takes the first such
      // player.
      var reportedPlayer = players.Where(x => x.NickName == _reportedUser).FirstOrDefault();
      if (reportedPlayer != null)
      {
        return GetLoadoutFromPhoton(reportedPlayer);
      }
    }
    // Returned both when not connected and when no player has that nickname.
    return "Failed To Fetch Loadout";
  }
}
