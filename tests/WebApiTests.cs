/*
 * Checks the three study-map parsers on hand-written raw replies. Each takes an ApiResult whose
 * JSON array starts with the response code and maps the later elements to fields by position. Each
 * gives null for a null result, an error code such as -2, or an item row of the wrong length. Also
 * checks ApiResult's response code and Reward.GetNum.
 */
using Project.Common;
using Xunit;

namespace Project.Common.Tests
{
  public class WebApiTests
  {
    [Fact]
    public void MajorGivesTheFiveClearRates()
    {
      var parsed = WebApiManager.StudyMapMajorResponse.ParseResult(new ApiResult("[0,80,70,60,50,40]"));

      Assert.Equal(new[] { 0, 80, 70, 60, 50, 40 }, new[] { parsed.responseCode, parsed.totalClearRate, parsed.questClearRate, parsed.storyClearRate, parsed.trainingClearRate, parsed.specialClearRate });
      Assert.Equal("[0,80,70,60,50,40]", parsed.responseRawData);
    }

    [Fact]
    public void MediumGivesItsItems()
    {
      // The second element is a list of four-number rows, one per medium item.
      var parsed = WebApiManager.StudyMapMediumResponse.ParseResult(new ApiResult("[0,[[1,2,30,1],[1,3,45,0]]]"));

      Assert.Equal(2, parsed.mediumItemList.Count);
      var item = parsed.mediumItemList[1];
      Assert.Equal(new[] { 1, 3, 45, 0 }, new[] { item.contentsId, item.subContentsId, item.clearRate, item.nextView });
    }

    [Fact]
    public void SmallGivesItsItems()
    {
      var parsed = WebApiManager.StudyMapSmallResponse.ParseResult(new ApiResult("[0,[[1,\"Lesson 1\",10,4],[2,\"Lesson 2\",8,8]]]"));

      Assert.Equal(2, parsed.smallItemList.Count);
      var item = parsed.smallItemList[0];
      Assert.Equal((1, "Lesson 1", 10, 4), (item.mapIndex, item.labelName, item.denominator, item.molecule));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("[-2]")]
    [InlineData("[0,[[1,2,30]]]")]
    public void ParsersGiveNullForNoResultFailureOrWrongShape(string raw)
    {
      var result = raw == null ? null : new ApiResult(raw);

      Assert.Null(WebApiManager.StudyMapMajorResponse.ParseResult(result));
      Assert.Null(WebApiManager.StudyMapMediumResponse.ParseResult(result));
      Assert.Null(WebApiManager.StudyMapSmallResponse.ParseResult(result));
    }

    [Fact]
    public void ResponseCodeIsNullForTextThatIsNoSuchArray()
    {
      Assert.Null(new ApiResult("{\"code\":0}").responseCode);
      // Code -2 maps to ERROR_SERVER_ERROR.
      Assert.Equal(WebApiManager.ResponseCode.ERROR_SERVER_ERROR, new ApiResult("[-2]").responseCode);
    }

    [Fact]
    public void GetNumIsPointNumForType1ElseItemNum()
    {
      // Type 1 gives pointNum; any other type gives itemNum.
      Assert.Equal(5, new Reward { itemType = 1, pointNum = 5, itemNum = 7 }.GetNum());
      Assert.Equal(7, new Reward { itemType = 0, pointNum = 5, itemNum = 7 }.GetNum());
    }
  }
}
