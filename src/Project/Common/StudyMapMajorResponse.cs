/*
 * Major study-map result: ParseResult fills the code and five clear rates in array order, so
 * [0,80,70,60,50,40] gives total 80.
 */
namespace Project.Common
{
  public partial class WebApiManager
  {
    [System.Serializable]
    public partial class StudyMapMajorResponse
    {
      public int responseCode;
      // 総合クリア率
      public int totalClearRate;
      // クエストクリア率
      public int questClearRate;
      // ストーリークリア率
      public int storyClearRate;
      // トレーニングクリア率
      public int trainingClearRate;
      // スペシャルクリア率
      public int specialClearRate;
    }
  }
}
