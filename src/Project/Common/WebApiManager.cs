/*
 * Declares the server connection targets, the numeric response codes the server returns, and
 * parsers that turn an ApiResult into study-map response objects, followed by plain data holders
 * for user, currency, reward, item, collection, guild, news and settings values. Each ParseResult
 * returns null when the result is null or unsuccessful, reads responseData by position starting at
 * index 1, and logs and returns null if any cast or index fails. The row parsers walk one JSON
 * array of rows and read each row's columns by position, so the server's column order is what
 * fixes the field mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.JSON.LitJson;
using Project.Common;
using UnityEngine;

namespace Project.Common
{
  public partial class WebApiManager : MonoBehaviour
  {
    // 接続先種別
    public enum ConnectionType
    {
      /// <summary>
      /// Development is 0 and the others follow in order, so Staging is 1, Production 2 and Local
      /// 3.
      /// </summary>
      Development = 0,
      Staging,
      Production,
      Local,
      /// <summary>
      /// MAX equals 4, the count of the targets above it, and can serve as an array size or loop
      /// bound.
      /// </summary>
      MAX,
    };

    #region レスポンスコード定義

    /// <summary>
    /// Zero means success and every error is negative, grouped by feature in ranges: -1 and -2
    /// server, -10 and -11 session, -100s client version, -1000s request, -2000s database, -10000s
    /// auth, -20000s home comments, and so on down to the -90000s for billing. ERROR_AUTH_NGQORD
    /// and ERROR_AUTH_NGWORD share -10000, so they compare equal and ToString on that value may
    /// return either name.
    /// </summary>
    public enum ResponseCode
    {
      // 成功
      SUCCESSFUL = 0,

      // Server Maintenance
      ERROR_SERVER_MAINTENANCE = -1,
      // Server Error
      ERROR_SERVER_ERROR = -2,

      // session not found
      ERROR_SESSION_NOTFOUND = -10,
      // session time out
      ERROR_SESSION_TIMEOUT = -11,

      // クライアントアプリバージョンエラー
      ERROR_CL_APP_VERSION = -100,
      // クライアントデータバージョンエラー
      ERROR_CL_DATA_VERSION = -101,
      // クライアントデータバージョンエラー(苦情対応)
      ERROR_CL_APPLE_REVIEW = -102,
      // ステージングモードエラー
      ERROR_CL_STAGING = -103,

      // Request不明
      ERROR_REQUEST_NOTFOUND = -1000,
      // Request不正
      ERROR_REQUEST_ILLEGAL = -1001,

      // ＤＢ接続エラー
      ERROR_DB_CONNECT_ERROR = -2000,
      // ＳＱＬ実行時エラー
      ERROR_DB_SQL_ERROR = -2001,

      // 認証エラー（NGワード）
      ERROR_AUTH_NGQORD = -10000,
      // 認証エラー（NGワード）
      ERROR_AUTH_NGWORD = -10000,
      // 認証エラー（禁止文字）
      ERROR_AUTH_NGCHAR = -10001,
      // 認証エラー（ログイン不正）
      ERROR_AUTH_NOTFOUND = -10002,
      // 認証エラー（長さ）
      ERROR_AUTH_OVERLEN = -10003,
      // 認証エラー（アカウント凍結）
      ERROR_AUTH_BANNED = -10004,
      // 認証エラー（引継コード不正）
      ERROR_AUTH_MIGRATION = -10005,

      // ホーム（コメント）エラー（長さ）
      ERROR_HOME_OVERLEN = -20000,
      // ホーム（コメント）エラー（NGワード）
      ERROR_HOME_NGWORD = -20001,
      // ホーム（コメント）エラー（禁止文字）
      ERROR_HOME_NGCHAR = -20002,

      // プレゼントエラー（受取上限）
      ERROR_PBOX_OVER_STACK = -21000,
      // プレゼントエラー（空欄）
      ERROR_PBOX_EMPTY = -21001,

      // フレンドエラー（フレンド上限）
      ERROR_FRIEND_OVER_LIMIT = -30000,
      // フレンドエラー（申請相手のフレンド上限）
      ERROR_FRIEND_OVER_LIMIT_PTNR = -30001,
      // フレンドエラー（フレンドコート不正）
      ERROR_FRIEND_CODE_NOT_FOUND = -30002,
      // フレンドエラー（フレンド申請済み）
      ERROR_FRIEND_CODE_ALREADY = -30003,
      // フレンドエラー（自身のフレンドコート）
      ERROR_FRIEND_CODE_MYSELF = -30004,

      // インベントリエラー（スタミナ上限）
      ERROR_INVENTORY_MAX_STAMINA = -40000,
      // インベントリエラー（スタック不正）
      ERROR_INVENTORY_STACK_MISMATCH = -40001,
      // インベントリエラー（マイセットが見つからない）
      ERROR_INVENTORY_MYSET_NOTFOUND = -40002,
      // インベントリエラー（マイセットの名前の長さが不正）
      ERROR_INVENTORY_MYSET_OVERLENGTH = -40003,
      // インベントリエラー（マイセットの名前にNGワードが含まれている）
      ERROR_INVENTORY_MYSET_NGWORD = -40004,

      // ガチャエラー
      // ガチャ不正
      ERROR_GACHA_NOTFOUND = -50000,
      // ガチャ期限切れ
      ERROR_GACHA_EXPIRED = -50001,
      // アイテム（石）足りず
      ERROR_GACHA_NOT_ENOUGH = -50002,
      // ガチャ引く失敗
      ERROR_GACHA_PLAY_FAILED = -50003,
      // ポイント不正（石つかった数計算不一致）
      ERROR_GACHA_POINT_STRANGE = -50004,

      // クエストエラー（リンクの内容が違う）
      ERROR_QUEST_INVALID_PARAM = -60000,

      // プロフィールエラー（入力文字数が長すぎ）
      ERROR_PROFILE_BADLEN = -70000,
      // プロフィールエラー（操作キャラを固定にしてくるなどのありえない選択肢を選択してきた）
      ERROR_PROFILE_INVALID_CHARTYPE = -70001,
      // プロフィールエラー（プレミアムアイコンを未所持で使用）
      ERROR_PROFILE_PREMIUM_ICON = -70002,

      // ギルドエラー（ギルドに入っていない（一人もいないギルドが消えた判定）
      ERROR_GUILD_NOTMEMBER = -80000,
      // ギルドBANユーザのデータアクセス禁止
      ERROR_GUILD_BANNED = -80001,
      // ギルド作成時のギルド名入力なし
      ERROR_GUILD_NAME_EMPTY = -80002,
      // ギルド名の長さが不正
      ERROR_GUILD_OVERLEN = -80003,
      // ギルド名禁止文字
      ERROR_GUILD_NGCHAR = -80004,
      // ギルドIDが指定されていない
      ERROR_GUILD_CODE_EMPTY = -80005,
      // 指定したギルドIDの期限切れ
      ERROR_GUILD_CODE_EXPIRE = -80006,
      // 指定したギルドIDが見つからない
      ERROR_GUILD_CODE_NOTFOUND = -80007,
      // ギルドに入りすぎ
      ERROR_GUILD_MEMBER_MAX = -80008,
      // ギルドの申請が可能でない
      ERROR_GUILD_CLOSED = -80009,
      // 既に申請しているギルド
      ERROR_GUILD_ALREADY_JOIN = -80010,

      // 課金エラー
      // レシート不正
      ERROR_BILLING_INVALID_RECEIPT = -90000,
      // キャンセル
      ERROR_BILLING_CANCELED = -90001,
      // 重複したレシート
      ERROR_BILLING_DUPLICATION_ERCEIPT = -90002,
    }

    #endregion // レスポンスコード定義

    public partial class StudyMapMajorResponse
    {
      /// <summary>
      /// Raw response text kept next to the parsed values; it stays empty until ParseResult copies
      /// it in.
      /// </summary>
      public string responseRawData = "";

      /// <summary>
      /// Reads five integers from responseData positions 1 to 5 into the total, quest, story,
      /// training and special clear rates; position 0 is not read. Example: responseData [x, 80,
      /// 90, 70, 60, 50] gives totalClearRate 80 and specialClearRate 50.
      /// </summary>
      public static StudyMapMajorResponse ParseResult(ApiResult result)
      {
        // A missing or unsuccessful result gives null rather than an object carrying an error
        // code, so callers must null-check before reading fields.
        if (result == null || !result.isSuccess)
          return null;
        try
        {
          // The response code is read through .Value and cast to int; any failure here falls to
          // the catch and yields null.
          StudyMapMajorResponse parsedData = new StudyMapMajorResponse() { responseCode = (int)result.responseCode.Value };
          int dataIdx = 1;
          // dataIdx is incremented after each read, so these five lines must stay in this order to
          // match positions 1 to 5.
          parsedData.totalClearRate = (int)result.responseData[dataIdx++];
          parsedData.questClearRate = (int)result.responseData[dataIdx++];
          parsedData.storyClearRate = (int)result.responseData[dataIdx++];
          parsedData.trainingClearRate = (int)result.responseData[dataIdx++];
          parsedData.specialClearRate = (int)result.responseData[dataIdx++];
          // Copied last, so it is set only when every field before it parsed without throwing.
          parsedData.responseRawData = result.responseRawData;

          return parsedData;
        }
        catch (Exception e)
        {
          // Exceptions from casts or out-of-range indexes are logged and swallowed, and any partly
          // filled object is discarded.
          Debug.LogError(e);
        }

        return null;
      }
    }

    /// <summary>
    /// The attribute lets Unity's serializer handle this class's public fields.
    /// </summary>
    [System.Serializable]
    public class StudyMapMediumResponse
    {
      public int responseCode;
      public List<Project.Common.StudyChartMediumItem> mediumItemList;

      public string responseRawData = "";

      /// <summary>
      /// Expects responseData[1] to be an array of rows, each row being [contentsId, subContentsId,
      /// clearRate, nextView]. Example: the row [3, 12, 75, 1] becomes contentsId 3, subContentsId
      /// 12, clearRate 75 and nextView 1.
      /// </summary>
      public static StudyMapMediumResponse ParseResult(ApiResult result)
      {
        if (result == null || !result.isSuccess)
          return null;
        try
        {
          StudyMapMediumResponse parsedData = new StudyMapMediumResponse();
          parsedData.responseCode = (int)result.responseCode.Value;
          // Position 1 holds the row array; only that one array is read, and nothing after it is
          // used.
          int dataIdx = 1;

          parsedData.mediumItemList = new List<Project.Common.StudyChartMediumItem>();
          // Each row becomes one list item in array order; an empty row array yields an empty list
          // rather than null.
          foreach (JsonData data in result.responseData[dataIdx++].OfType<JsonData>())
          {
            int column = 0;
            StudyChartMediumItem item = new Project.Common.StudyChartMediumItem();
            // column advances after each read, so the order of these four statements is the column
            // mapping, and swapping two lines swaps the fields they fill.
            item.contentsId = (int)data[column++];
            item.subContentsId = (int)data[column++];
            item.clearRate = (int)data[column++];
            item.nextView = (int)data[column++];
            parsedData.mediumItemList.Add(item);
          }
          // Set only after every row parsed; one bad row returns null and no raw text is kept.
          parsedData.responseRawData = result.responseRawData;

          return parsedData;
        }
        catch (Exception e)
        {
          Debug.LogError(e);
        }

        return null;
      }
    }

    [System.Serializable]
    public class StudyMapSmallResponse
    {
      /// <summary>
      /// Plain int copy of the response code taken from the ApiResult during parsing.
      /// </summary>
      public int responseCode;
      public List<Project.Common.StudyChartSmallItem> smallItemList;

      public string responseRawData = "";

      /// <summary>
      /// Uses the same row scheme with the columns [mapIndex, labelName, denominator, molecule].
      /// Example: the row [2, "A", 10, 4] gives mapIndex 2, labelName "A", denominator 10 and
      /// molecule 4.
      /// </summary>
      public static StudyMapSmallResponse ParseResult(ApiResult result)
      {
        if (result == null || !result.isSuccess)
          return null;
        try
        {
          StudyMapSmallResponse parsedData = new StudyMapSmallResponse();
          parsedData.responseCode = (int)result.responseCode.Value;
          int dataIdx = 1;

          parsedData.smallItemList = new List<Project.Common.StudyChartSmallItem>();
          foreach (JsonData data in result.responseData[dataIdx++].OfType<JsonData>())
          {
            int column = 0;
            StudyChartSmallItem item = new Project.Common.StudyChartSmallItem();
            item.mapIndex = (int)data[column++];
            // The second column is cast to string, so a non-string value there throws and the
            // whole parse returns null.
            item.labelName = (string)data[column++];
            // The third column is denominator and the fourth is molecule, so the pair arrives with
            // the denominator first.
            item.denominator = (int)data[column++];
            item.molecule = (int)data[column++];
            parsedData.smallItemList.Add(item);
          }
          // Copied after the loop, so the raw text is present only when every row parsed.
          parsedData.responseRawData = result.responseRawData;

          return parsedData;
        }
        catch (Exception e)
        {
          Debug.LogError(e);
        }

        return null;
      }
    }
  }

  /// <summary>
  /// User status snapshot with zeroed defaults; errorCode and errorMessage start as empty strings
  /// rather than null.
  /// </summary>
  public class ResponseUserInfo
  {
    public int level = 0;
    public int battery = 0;
    public int maxBattery = 0;
    public int batteryDate = 0;
    public int nowExp = 0;
    public int maxExp = 0;
    /// <summary>
    /// Each instance creates its own Currency, so its fields can be set without a null check and
    /// are not shared between users.
    /// </summary>
    public Currency currency = new Currency();
    public string errorCode = "";
    public string errorMessage = "";
  }

  // 通貨
  public class Currency
  {
    //マテリアル
    public int material = 0;
    //ゴールド
    public int gold = 0;
    //イーネポイント
    public int iinePoint = 0;
  }

  // 報酬
  public class Reward
  {
    //0 =コイン,1 =石（課金)2 =石（無料)
    public int itemType = 1;
    // コイン/石のID 100:コイン
    public int itemId = 0;
    //報酬個数
    public int itemNum = 0;
    //報酬ポイントタイプ
    public int pointType = 1;
    //報酬ポイント数
    public int pointNum = 0;
    //受け取り済みフラグ
    public bool isGet = false;

    /// <summary>
    /// Picks which count to report from itemType: type 1 returns pointNum and any other type
    /// returns itemNum. Example: itemType 1 with itemNum 3 and pointNum 50 returns 50; itemType 0
    /// with the same values returns 3.
    /// </summary>
    public int GetNum()
    {
      if (itemType == 1)
        return pointNum;
      else
        return itemNum;
    }
  }

  // アイテム
  public class Item
  {
    //ユニークID
    public int uniqueId = 0;
    //アイテムID
    public int itemId = 0;
    //アイテム名
    public string itemName = "";
    //レアリティ
    public int rarity = 0;
    //カテゴリー
    public int category = 0;
    //アイテム種別
    public int classification = 0;
    //説明文
    public string description = "";
    //所持数量
    public int num = 0;
    //最大所持数
    public int maxNum = 99;
    //表示順位
    public int displayOrder = 0;
  }

  // マイセット
  public class MySet
  {
    /// <summary>
    /// Has no initializer and so starts at 0, while the name and interiorData start as empty
    /// strings.
    /// </summary>
    public int mySetNo;
    public string mySetName = "";
    public string interiorData = "";
  }

  public class CollectionData
  {
    public int index = 0;
    public int id = 0;
    public bool isOpen = false;
    /// <summary>
    /// Has no initializer, so it takes the enum value 0 until set.
    /// </summary>
    public InteriorData.Category category;
  }

  //レベルアップ報酬
  public class LevelUpReward
  {
    //レベルアップ前のレベル値
    public int baseLevel = 0;
    //レベルアップ後のレベル値
    public int updateLevel = 0;
    //報酬情報リスト
    public List<Reward> rewardList = new List<Reward>();
  }

  //ユーザープロフィールデータENT 
  public class ProfileView
  {
    //レベル値
    public int userLevel = 0;
    //アイコン配列
    public List<Item> iconList = new List<Item>();
    //利用中ユーザアイコンID
    public int userIconId = 0;
    //利用中アイコン保持数
    public int userIconNum = 0;
    //ユーザ名
    public string userName = "";
    //ユーザーコード
    public string userCode = "";
    //引き継ぎコード使用状態 0:引き継ぎコードを使用していない、1:使用していた
    public int takeOverFlg = 0;
    // 有料会員フラグ
    public int isPurchase = 0;
    // ストア
    public int storeCount = 1;
    // 通貨
    public Currency currency = new Currency();
    // イーネで「いいね」された数
    public int iineCount = 0;
  }

  //ユーザー学習成果
  public class Grade
  {
    //発音度
    public int pronunciationEval;
    //印象度
    public int impressionEval;
    //流暢性
    public int fluencyEval;
    //正誤判定
    public int judgement;
    //クエストプレイ回数
    public int questPlayCount;
    //クエストクリア数
    public int questClearCount;
    //ストーリープレイ回数
    public int storyPlayCount;
    //ストーリークリア数
    public int storyClearCount;
    //ミニレッスンプレイ回数
    public int miniLessonPlayCount;
    //ミニレッスンクリア数
    public int miniLessonClearCount;
    //スピートレプレイ回数
    public int speechTrainingPlayCount;
    //スピートレクリア数
    public int speechTrainingClearCount;
    //サイイットプレイ回数
    public int sayItPlayCount;
    //サイイットクリア数
    public int sayItClearCount;
    //ロプレ会話プレイ回数
    public int rolePlayPlayCount;
    //ロプレ会話クリア数
    public int rolePlayClearCount;
    //スペシャルプレイ回数
    public int specialPlayCount;
    //スペシャルクリア数
    public int specialClearCount;

  }

  // 成績
  public class History
  {
    // リストに表示するレッスン名
    public string contentName = string.Empty;
    // 正答文字表示
    public string correctNum = string.Empty;
    // コンテンツカテゴリー
    public int contentCategory;
    // モード ※動かすコンテンツ種別も識別できる。
    public int mode;
    // 発音
    public int pronunciation;
    // 印象
    public int impression;
    // 流暢
    public int fluency;
    // トーク
    public int talkScore;
    // 総合
    public int overall;
    // プレイ時間
    public int playTime;
  }

  // プレゼント
  public class PresentData
  {
    // セルNo
    public int cellNo;
    // ページNo
    public int pageNo;
    // 報酬種別
    public int itemType;
    // 報酬ID ※アイテムギフトの時だけ送られる
    public int itemId;
    // 報酬数量
    public int itemNum;
    // 報酬ポイント種別
    public int pointType;
    // 報酬ポイント数
    public int pointNum;
    // ギフトタイトル
    public string presentTitle = string.Empty;
  }

  // お知らせ
  public class News
  {
    // 未読フラグ : 0:未読, 1:既読
    public bool isNew;
    // お知らせ種別 : 通常、イベントなど
    public int newsType;
    // 受付日時 : 昇順で送られる
    public string updateDate;
    // メッセージ本文 : 1000文字程度
    public string newsText;
    // 件名 : 各行10文字程度
    public string newsTitle;
  }

  //ガチャ情報ENT
  public class GachaItem
  {
    //ガチャID
    public int gachaID = 0;
    //ガチャ名
    public string gachaName;
    //ガチャタイプ
    public int type = 0;
    //単発価格
    public int simplePrice = 0;
    //連続価格
    public int continuousPrice;
    //画像ID
    public int imageID = 0;
    //表示順番
    public int displayOrder = 0;
    //初期選択フラグ
    public int initalSelectionflg = 0;
    //GachaEndTime
    public int endTime;
    //表示アイテムリスト
    public List<int> itemID = new List<int>();
  };

  // ギルド
  public class Guild
  {
    //ギルドID
    public int guildId = 0;
    //ギルド名
    public string guildName = "";
    //ギルドランク
    public int guildRank = 0;
    //公式チーム
    public bool isOfficial = false;
    //メンバー登録状態
    public bool isJoin = false;
    //ギルドマスター名
    public string guildMasterName = "";
  }

  // ギルドメンバー情報
  public class GuildMemberInfo
  {
    //ギルドマスター数（申請中も含む、00名固定）
    public int masterNum = 0;
    //副マスター数（申請中も含む、00名固定）
    public int subMasterNum = 0;
    //一般メンバー数（申請中も含む、00名固定）
    public int memberNum = 0;
    //表示最大ページ数
    public int maxPage = 0;
    //表示ページ数
    public int nowPage = 0;
    //総数量
    public int allMemberNum = 0;
    //現メンバー上限
    public int memberLimit = 0;
    //メンバーリスト
    public List<GuildMember> memberList = new List<GuildMember>();
  }

  // ギルドメンバー
  public class GuildMember
  {
    //会員ID
    public int userId = 0;
    //ニックネーム
    public string nickName = "";
    //アイコンID
    public int iconId = 0;
    //アイコン変更後数量
    public int iconStackNum = 0;
    //レベル
    public int level = 0;
    //権限値
    public int authority = 0;
  }

  // ギルドTOP情報
  public class GuildTopInfo
  {
    // 自分のメンバー登録上の肩書
    public int position = 0;
    // 公式チーム
    public bool isOfficial = false;
    // ギルドランク
    public int guildRank = 0;
    // 表示最大ページ数
    public int maxPage = 0;
    // 表示ページ数
    public int nowPage = 0;
    // クエスト総数
    public int questNum = 0;
    // ギルド名
    public string guildName = "";
    // ギルドメッセージ本文
    public string guildMessage = "";
    // ギルドクエストリスト
    public List<GuildQuest> guildQuestList = new List<GuildQuest>();
  }

  // ギルドクエスト
  public class GuildQuest : SmallItem
  {
    // クエストID
    public int questId { get { return id; } set { id = value; } }
    // クエスト名
    public string questName { get { return smallItemName; } set { smallItemName = value; } }
    // クエスト作成者
    public string createrName = "";
    // ギルドクエスト状態表示
    public bool newFlg = false;
    //期限日時
    public string limitDate = "";
  }

  // ギルドミッション
  public class GuildMission
  {
    // ミッションID
    public int missionId = 0;
    // ミッション内容
    public string missionContents = "";
    // 学習コンテンツ種別
    public int contentsType = 0;
    // ミッション期限
    public string limitDate;
    // 進行状況
    public int missionStatus;
    // 達成分子
    public int numerator;
    // 達成分母
    public int denominator;
    // 報酬
    public Reward reward = new Reward();
    //報酬トークン
    public string rewardToken = "";
    // 新規フラグ
    public bool isNew = false;
  }

  // 設定情報
  public class SettingInfo
  {
    // 課金状態
    public bool isBilling = false;
    // 辞書の表示
    public bool isDict = false;
    // プッシュ通知
    public bool isPushNotification;
  }
}
