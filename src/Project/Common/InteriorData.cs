namespace Project.Common
{
  // インテリア
  public class InteriorData
  {
    // カテゴリー
    public enum Category
    {
    }
  }
}
