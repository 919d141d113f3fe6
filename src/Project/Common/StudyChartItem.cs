/*
 * Serializable row types for the medium and small study-map levels; the parsers fill them from
 * JSON arrays in field order.
 */
namespace Project.Common
{
  // 学習マップ(中項目)
  [System.Serializable]
  public class StudyChartMediumItem
  {
    public int contentsId;
    public int subContentsId;
    public int clearRate;
    public int nextView;
  }

  // 学習マップ(小項目)
  [System.Serializable]
  public class StudyChartSmallItem
  {
    public int mapIndex;
    public string labelName;
    // 分母
    public int denominator;
    // 分子
    public int molecule;
  }
}
