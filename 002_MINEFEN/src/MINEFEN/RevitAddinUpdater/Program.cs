/*
 * Runs as a command-line updater: one argument carries owner, repository name and current version,
 * the repository's API token comes from the registry, and the configured API is asked for the
 * latest release. When the release tag is newer, the first asset is downloaded to a tag-named file
 * under the user's application data and started with /VERYSILENT. A missing token shows a message
 * and exits; any failure during the check or download is shown in a message box.
 */
using Microsoft.Win32;
using Octokit;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MINEFEN.RevitAddinUpdater
{
	internal static class Program
	{
		private static readonly string baseUrl = ConfigurationManager.AppSettings["baseUrl"];

		[System.STAThread]
		private static async Task Main(string[] args)
		{
			if (args.Length == 0)
			{
				return;
			}
			// Expects all three values inside args[0], e.g. "owner repo 1.2.0" passed as one
			// quoted argument; fewer than three parts throws IndexOutOfRangeException before the
			// try block.
			string[] row = args[0].Split(' ');
			string owner = row[0];
			string repositoryName = row[1];
			AddinVersion thisVersion = new AddinVersion(row[2]);
			string productHeaderValue = "MINEFEN";
			string personalToken = Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\MINEFEN\\" + repositoryName, "MinefenApiKey", null) as string;
			if (personalToken == null)
			{
				MessageBox.Show(repositoryName + "\nImpossibile contattare il server:\nhttp key mancante, provare a reinstallare l'addin.");
				return;
			}
			GitHubClient client = new GitHubClient(new Octokit.ProductHeaderValue(productHeaderValue), new System.Uri(baseUrl));
			client.Credentials = new Credentials(personalToken);
			string updateFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), productHeaderValue);
			try
			{
				Release latestRelease = await client.Repository.Release.GetLatest(owner, repositoryName);
				AddinVersion versioneAggiornata = new AddinVersion(latestRelease.TagName);
				if (thisVersion.IsGreaterOrEqual(versioneAggiornata))
				{
					return;
				}
				string localFolder = Path.Combine(updateFolder, repositoryName);
				if (!Directory.Exists(localFolder))
				{
					Directory.CreateDirectory(localFolder);
				}
				// Putting the tag in the file name gives each release its own file, e.g.
				// repo_v1.3.0.exe.
				string doveSalvare = localFolder + "\\" + repositoryName + "_" + latestRelease.TagName + ".exe";
				int id = latestRelease.Assets.First().Id;
				string url = $"{baseUrl}/repos/{owner}/{repositoryName}/releases/assets/{id}";
				HttpClient httpClient = new HttpClient();
				httpClient.DefaultRequestHeaders.Add("Authorization", "token " + personalToken);
				httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/octet-stream"));
				httpClient.DefaultRequestHeaders.Add("User-Agent", "test devuser github api c#");
				using (Stream stream = await httpClient.GetStreamAsync(url))
				using (FileStream fs = File.Create(doveSalvare))
				{
					await stream.CopyToAsync(fs);
				}
				System.Diagnostics.Process.Start(doveSalvare, "/VERYSILENT");
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
	}
}
