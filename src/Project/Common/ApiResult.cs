/*
 * Wraps one raw Web API reply: it keeps the text, parses it as JSON and reads the first array
 * element as the response code, which isSuccess compares with SUCCESSFUL.
 */
using System;
using BestHTTP.JSON.LitJson;
using UnityEngine;

namespace Project.Common
{
  /// <summary>
  /// WebAPIのレスポンス
  /// 先頭がレスポンスコード、以降がデータのJSON配列
  /// </summary>
  public class ApiResult
  {
    // レスポンスコード(JSON配列でなければnull)
    public WebApiManager.ResponseCode? responseCode;
    // レスポンスデータ
    public JsonData responseData;
    // 受信した生データ
    public string responseRawData = "";

    public bool isSuccess { get { return responseCode == WebApiManager.ResponseCode.SUCCESSFUL; } }

    public ApiResult(string rawData)
    {
      responseRawData = rawData;
      try
      {
        responseData = JsonMapper.ToObject(rawData);
        // Text that is not a JSON array, or whose first element is not an integer, throws here, so
        // responseCode stays null; an object such as {"code":0} does this.
        responseCode = (WebApiManager.ResponseCode)(int)responseData[0];
      }
      catch (Exception e)
      {
        // The error is only logged, so a bad reply still gives an ApiResult and does not throw.
        Debug.LogError(e);
      }
    }
  }
}
