/*
 * Serializable master-data record holding one text under its textId, plus an empty list type built
 * on MasterDataListBase.
 */
namespace Zenlavan.WebAPI.Response
{
  [System.Serializable]
  public class LocalizedTextInfo : MasterDataRecord
  {
		public string textId;
		public string text;

    public LocalizedTextInfo()
    {
    }

    override public object PrimaryKey
    {
      get
      {
        // The base property is typed object, so textId serves as the record's key.
        return (object)textId;
      }
    }
  }

  [System.Serializable]
  public class LocalizedTextList : MasterDataListBase
  {
		public LocalizedTextList(){
		}
	}
}
