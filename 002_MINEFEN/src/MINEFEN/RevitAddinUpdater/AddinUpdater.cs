/*
 * Uses Octokit against the API at the configured baseUrl to find a repository's latest release
 * and, when its tag is newer than the version set by ImpostaVersione, downloads the release's
 * first asset as an .exe into a per-repository folder under the user's application data and starts
 * it. The constructor reads the repository's API token from the current user's registry and
 * attaches it as client credentials when one exists. ImpostaVersione must run before UpdateAddin,
 * which compares against versioneCorrente. UpdateAddin catches any failure and shows its message
 * in a message box.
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
	internal class AddinUpdater
	{
		private static readonly string baseUrl = ConfigurationManager.AppSettings["baseUrl"];

		private const string owner = "minefen-srls";

		private const string variableName = "MinefenKey";

		private GitHubClient _client;

		private string _updateFolder;

		private const string productHeaderValue = "MINEFEN";

		private string _personalToken = "";

		internal AddinVersion versioneCorrente;

		public AddinUpdater(string repoName)
		{
			// Reads the value MinefenApiKey under the current user's SOFTWARE\MINEFEN\<repoName>
			// key; the as-cast gives null when it is missing, and the client then stays
			// unauthenticated.
			this._personalToken = Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\MINEFEN\\" + repoName, "MinefenApiKey", null) as string;
			Octokit.ProductHeaderValue productInformation = new Octokit.ProductHeaderValue(productHeaderValue);
			this._client = new GitHubClient(productInformation, new System.Uri(baseUrl));
			if (this._personalToken != null)
			{
				this._client.Credentials = new Credentials(this._personalToken);
			}
			this._updateFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), productHeaderValue);
		}

		public async Task<Repository> GetRepository(string repoName)
		{
			return await this._client.Repository.Get(owner, repoName);
		}

		public async Task<Release> GetLatestRelease(Repository repository)
		{
			return await this._client.Repository.Release.GetLatest(repository.Id);
		}

		public async Task<Release> GetLatestRelease(string owner, string repoName)
		{
			return await this._client.Repository.Release.GetLatest(owner, repoName);
		}

		public async Task<ReleaseAsset> GetFirstAsset(Repository repository, Release release)
		{
			// First() throws when the release has no assets.
			int assetId = release.Assets.First().Id;
			return await this._client.Repository.Release.GetAsset(repository.Id, assetId);
		}

		public async Task UpdateAddin(string repoName, string currentVersion, string repoOwner = owner)
		{
			try
			{
				string localFolder = Path.Combine(this._updateFolder, repoName);
				if (!Directory.Exists(localFolder))
				{
					Directory.CreateDirectory(localFolder);
				}
				string doveSalvare = localFolder + "\\" + repoName + ".exe";
				Release latestRelease = await this._client.Repository.Release.GetLatest(repoOwner, repoName);
				AddinVersion versioneAggiornata = new AddinVersion(latestRelease.TagName);
				// Stops without downloading when the installed version is at least the released
				// one, e.g. current 1.2.0 against tag v1.2.0.
				if (this.versioneCorrente.IsGreaterOrEqual(versioneAggiornata))
				{
					return;
				}
				int assetId = latestRelease.Assets.First().Id;
				string url = $"{baseUrl}/repos/{repoOwner}/{repoName}/releases/assets/{assetId}";
				HttpClient httpClient = new HttpClient();
				httpClient.DefaultRequestHeaders.Add("Authorization", "token " + this._personalToken);
				// Asking for application/octet-stream makes the asset endpoint return the file's
				// bytes rather than its JSON description.
				httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/octet-stream"));
				httpClient.DefaultRequestHeaders.Add("User-Agent", "Update Addin Minefen");
				using (Stream stream = await httpClient.GetStreamAsync(url))
				using (FileStream fs = File.Create(doveSalvare))
				{
					await stream.CopyToAsync(fs);
				}
				System.Diagnostics.Process.Start(doveSalvare);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		internal void ImpostaVersione(string version)
		{
			this.versioneCorrente = new AddinVersion(version);
		}
	}
}
