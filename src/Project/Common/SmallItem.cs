/*
 * Plain holder pairing a small-item id with its name.
 */
namespace Project.Common
{
  // 小項目
  public class SmallItem
  {
    public int id = 0;
    public string smallItemName = "";
  }
}
