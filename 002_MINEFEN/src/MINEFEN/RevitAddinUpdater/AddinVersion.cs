/*
 * Parses release tags into up to four numeric parts and orders versions by comparing those parts
 * from most to least significant.
 */
namespace MINEFEN.RevitAddinUpdater
{
	public class AddinVersion
	{
		public int Major { get; }

		public int Minor { get; }

		public int Version { get; }

		public int Build { get; }

		public AddinVersion(string tag)
		{
			// Strips v, V and spaces at both ends and splits on . , ; |, so "v2.1" becomes
			// 2,1,0,0; parts past the fourth are ignored and non-numeric ones make int.Parse
			// throw.
			string[] partiVersione = tag.Trim('v', 'V', ' ').Split('.', ',', ';', '|');
			for (int i = 0; i < partiVersione.Length; i++)
			{
				if (i == 0)
				{
					Major = int.Parse(partiVersione[i]);
				}
				if (i == 1)
				{
					Minor = int.Parse(partiVersione[i]);
				}
				if (i == 2)
				{
					Version = int.Parse(partiVersione[i]);
				}
				if (i == 3)
				{
					Build = int.Parse(partiVersione[i]);
				}
			}
		}

		public bool IsGreaterOrEqual(AddinVersion v)
		{
			if (Major != v.Major)
			{
				return Major > v.Major;
			}
			if (Minor != v.Minor)
			{
				return Minor > v.Minor;
			}
			if (Version != v.Version)
			{
				return Version > v.Version;
			}
			return Build >= v.Build;
		}
	}
}
