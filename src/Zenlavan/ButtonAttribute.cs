namespace Zenlavan
{
	/// <summary>
	/// Marks a field as an inspector button that calls Method with Args; Label is the caption.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class ButtonAttribute : System.Attribute
	{
		public string Method { get; private set; }
		public string Label { get; private set; }
		public object[] Args { get; private set; }

		public ButtonAttribute(string method, string label, object[] args)
		{
			Method = method;
			Label = label;
			Args = args;
		}
	}
}
