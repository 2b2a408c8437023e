namespace App
{
	/// <summary>
	/// The phases PUNManager runs through, in order.
	/// </summary>
	public enum PunPhase
	{
		None,
		Prepare,
		Instance,
		Setup,
		InMatching,
		Ready,
		Play,
		End,
	}
}
