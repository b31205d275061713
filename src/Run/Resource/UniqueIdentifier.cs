/*
 * Builds a text identifier once, at construction, from a prefix, optional complements and an
 * optional numeric suffix, all joined by underscores. ToString returns that stored text.
 * GetComplement gives back a single complement part.
 */
using System.Text;

namespace Kingdom.Run.Resource
{
    public class UniqueIdentifier
    {
		private const string Separator = "_";

		private string prefix;
		/// <summary>
		/// int.MinValue is the marker for "no suffix", so BuildId leaves the number out.
		/// </summary>
		private int suffix = int.MinValue;
		private string[] complements;

		private string id;

		public int Suffix => suffix;

		public UniqueIdentifier(string prefix, int suffix = int.MinValue, params string[] complements)
		{
			this.prefix = prefix;
			this.suffix = suffix;
			this.complements = complements;
			BuildId();
		}

		public override string ToString()
		{
			return id;
		}

		/// <summary>
		/// Returns an empty string when there are no complements at all; otherwise it indexes the
		/// array directly.
		/// </summary>
		public string GetComplement(int i)
		{
			if (complements == null || complements.Length == 0)
				return string.Empty;

			return complements[i];
		}

		/// <summary>
		/// Example: prefix "Wood", complements {"A"}, suffix 3 gives "Wood_A_03". With no suffix
		/// the result keeps its trailing separator: "Wood_A_".
		/// </summary>
		private void BuildId()
		{
			StringBuilder builder = new StringBuilder(prefix).Append(Separator);

			if (complements != null && complements.Length > 0)
			{
				foreach (string str in complements)
				{
					builder.Append(str).Append(Separator);
				}
			}

			if(suffix != int.MinValue)
			{
				// The "00" format pads single digits, so 3 becomes "03" and 12 stays "12".
				builder.Append(suffix.ToString("00"));
			}

			id = builder.ToString();
		}
	}
}
