namespace Zenlavan.WebAPI.Response
{
	/// <summary>
	/// Common part of the response data classes (named by PaymentProductList and PaymentResult).
	/// </summary>
	[System.Serializable]
	public class CommonResponse
	{
	}
}
