// BestHTTP の LitJson の代役(stand-in)。どのレジストリにもないため、使うメンバーだけを置き、
// 解析は System.Text.Json に任せる。
using System.Collections;
using System.Linq;
using System.Text.Json;

namespace BestHTTP.JSON.LitJson
{
  public class JsonData : IEnumerable
  {
    readonly JsonElement element;

    internal JsonData(JsonElement element)
    {
      this.element = element;
    }

    public JsonData this[int index] { get { return new JsonData(element[index]); } }

    public static explicit operator int(JsonData data)
    {
      // LitJson throws InvalidCastException for non-int data; GetInt32 throws
      // InvalidOperationException or FormatException.
      return data.element.GetInt32();
    }

    public static explicit operator string(JsonData data)
    {
      return data.element.GetString();
    }

    // 配列の要素を順に返す
    public IEnumerator GetEnumerator()
    {
      return element.EnumerateArray().Select(e => new JsonData(e)).GetEnumerator();
    }
  }

  public static class JsonMapper
  {
    public static JsonData ToObject(string json)
    {
      return new JsonData(JsonSerializer.Deserialize<JsonElement>(json));
    }
  }
}
