namespace App
{
	/// <summary>A text of the ADV data, kept as written in its source.</summary>
	public class AdvText
	{
		/// <summary>The text as written, placeholders ({0}, ...) included.</summary>
		public string OrgContent { get; private set; }

		/// <summary>A text from its source string (null is kept as an empty text).</summary>
		public static AdvText Create(string content)
		{
			return new AdvText { OrgContent = content ?? string.Empty };
		}
	}
}
