/*
 * Shows the player's past game records as a paged, scrollable list. Start hides the tips and calls
 * RequestRecord, which sends getRecords with skip set to the number of records already held. The
 * response handler copies new rounds and their players into DataContext, skipping IDs it already
 * holds, then builds up to ten more list items from where the shown items stop. When a drag ends
 * at the bottom of the list while a tip is showing, OnDragFinished asks for the next page, so the
 * tips also serve as the "more data" flag. Mask covers the window from each request until a
 * response or a timeout arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// 查看战绩窗口
/// </summary>
public class UICheckHistoryWindow : MonoBehaviour
{
    //表格预设
    public UIGrid ContainerCdd;
    //预设
    public UICddRoundInfo TemplateCdd;
    //滑动组件
    public UIScrollView Scroll_Cdd;
    //更多提示
    public GameObject[] Tips;
    //遮罩
    public GameObject Mask;
    //派点结算
    public UILabel TotalScore;
    /// <summary>
    /// Set from each successful response, so the label shows the server's latest total rather than
    /// a sum over pages.
    /// </summary>
    private int _totalScore_Cdd;

    //条目
    private List<UICddRoundInfo> _itemsCdd = new List<UICddRoundInfo>();

    //数据容器
    public List<BhpkRoomRecordData> DataContext=new List<BhpkRoomRecordData>();
   

    //初始化调用
    void Start()
    {
        //隐藏提示
        foreach (var tip in Tips)
        {
            tip.gameObject.SetActive(false);
        }
        //请求战绩
        RequestRecord();
        //获取中
        this.TotalScore.text = "获取中...";
    }

    //请求战绩
    private void RequestRecord()
    {
        //遮罩开启
        Mask.SetActive(true);
        //如果数据容器为空，初始化
        if (DataContext == null)
        {
            DataContext = new List<BhpkRoomRecordData>();
        }
        //构造网络请求
        GameManager.Network.Request("connector.gameHandler.getRecords")
           .Add("skip", DataContext.Count)
           .OnResponse(delegate(NetworkRequest response, JsonObject data)
               {
                   //如果请求成功
                   if (JsonObjectUtility.IsOK(data))
                   {
                       //获取rounds table
                       JsonArray rounds_Cdd = JsonObjectUtility.GetArray(data, "results");
                       _totalScore_Cdd= JsonObjectUtility.Get<int>(data, "totalScore") ;
                       TotalScore.text = _totalScore_Cdd.ToString();
                       if (rounds_Cdd != null)
                       {
                           foreach (JsonObject round_Cdd in rounds_Cdd)
                           {
                               //自定义结构负责存储服务器端数据
                               BhpkRoomRecordData record = new BhpkRoomRecordData();
                               record.ID = JsonObjectUtility.Get<string>(round_Cdd, "_id");
                               // A round whose _id is already held is dropped, so a page that
                               // overlaps earlier ones adds no duplicates.
                               if (DataContext.Any(p => p.ID == record.ID))
                               {
                               }
                               else
                               {
                                   //给自定义结构负赋值
                                   record.RecordID = JsonObjectUtility.Get<string>(round_Cdd, "recordId");
                                   record.TableID = JsonObjectUtility.Get<string>(round_Cdd, "tableId");
                                   record.Type = JsonObjectUtility.Get<string>(round_Cdd, "gameType");
                                   record.Step = JsonObjectUtility.Get<int>(round_Cdd, "step");
                                   record.Date = JsonObjectUtility.Get<string>(round_Cdd, "timestamp");
                                   record.OwnerUID = JsonObjectUtility.Get<int>(round_Cdd, "owner");
                                   //获取players table
                                   JsonArray allPlayer_Cdd = JsonObjectUtility.GetArray(round_Cdd, "results");
                                   if (allPlayer_Cdd != null)
                                   {
                                       foreach (JsonObject player_Cdd in allPlayer_Cdd)
                                       {
                                           PlayerRecordData player = new PlayerRecordData();
                                           player.UID = JsonObjectUtility.Get<int>(player_Cdd, "uid");
                                           player.NickName = JsonObjectUtility.Get<string>(player_Cdd, "nickName");
                                           player.Avatar = JsonObjectUtility.Get<string>(player_Cdd, "avatar");
                                           // win is this round's score and totalWin the running
                                           // total; group becomes GroupCode, the value
                                           // UIPlayerScoreItemBhdz switches on to choose card
                                           // icons.
                                           player.Score = JsonObjectUtility.Get<int>(player_Cdd, "win");
                                           player.TotalScore = JsonObjectUtility.Get<int>(player_Cdd, "totalWin");
                                           player.GroupCode = JsonObjectUtility.Get<int>(player_Cdd, "group");
                                           record.Players.Add(player);
                                       }
                                   }
                                   DataContext.Add(record);       
                               } 
                           }
                       }
                       //条目创建
                       int start = _itemsCdd.Count;
                       //创建新条目(加载10个条目，内容不足10个，创建现有）
                       for (int j = 0; j < 10; j++)
                       {
                           if ((start + j) < DataContext.Count())
                           { 
                           CreateItems(DataContext[start + j]);
                           // Only the first item of the first batch lays out the grid and resets
                           // the scroll view to its start; later batches keep the current scroll
                           // position.
                           if (start == 0 && j == 0)
                           {
                               ContainerCdd.Reposition();
                               Scroll_Cdd.ResetPosition();
                           }
                           }
                       }
                       //获取满页时显示更多提示
                       if (rounds_Cdd != null)
                       {
                           foreach (var tip in Tips)
                           {
                               // Tips show only if this page returned at least ten rounds and at
                               // least ten items exist; e.g. a page of 7 rounds hides them, which
                               // stops OnDragFinished from asking for more.
                               tip.SetActive(rounds_Cdd.Count >= 10 && !(_itemsCdd.Count < 10));
                           }
                       }
                       else
                       {
                           foreach (var tip in Tips)
                           {
                               tip.gameObject.SetActive(false);
                           }
                       }
                   // Laid out again so the items added in this batch get their grid positions.
                   ContainerCdd.Reposition();
                       //遮罩隐藏
                       Mask.SetActive(false);
                   }
                   else
                   {
                       // On failure, and on timeout below, the tips are hidden too, so later drags
                       // send no new request.
                       this.TotalScore.text = "获取失败";
                       Mask.SetActive(false);

                       foreach (var tip in Tips)
                       {
                           tip.gameObject.SetActive(false);
                       }
                   }
               })
           .OnTimeOut(delegate(NetworkRequest response)
           {
               this.TotalScore.text = "请求超时...";
               Mask.SetActive(false);
               foreach (var tip in Tips)
               {
                   tip.gameObject.SetActive(false);
               }
           });

    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// 拖动上一，下一加载
    /// </summary>
    public void OnDisable()
    {
        //注销拖动结束回调
        this.Scroll_Cdd.onDragFinished -= this.OnDragFinished;
    }

    /// <summary>
    /// 拖动上一，下一加载
    /// </summary>
    public void OnEnable()
    {
        //注册拖动结束回调
        this.Scroll_Cdd.onDragFinished += this.OnDragFinished;
    }

    /// <summary>
    /// Runs when a drag on Scroll_Cdd ends; it is hooked up in OnEnable and removed in OnDisable.
    /// </summary>
    public void OnDragFinished()
    {
        //获得scrollview的边界(Y)
        UIScrollView scrollView_Cdd = this.Scroll_Cdd;
        // With the content's lower bound passed as both corners, a zero y offset means the bottom
        // of the content already lies inside the panel's visible area.
        Vector3 offset = scrollView_Cdd.panel.CalculateConstrainOffset(scrollView_Cdd.bounds.min, scrollView_Cdd.bounds.min);
        //完毕为0 ：请求数据
        if (offset.y == 0.0)
        {
           // Active tips mean the last page was full, so only then is another page requested.
           if(this.Tips.Any(p=>p.activeSelf))
           {
               this.RequestRecord();
           }
        }
    }

    //创建项目
    private void CreateItems(BhpkRoomRecordData data)
    {
       GameObject container = this.ContainerCdd.gameObject;
       GameObject template = TemplateCdd.gameObject;
       // Each item is a clone of TemplateCdd placed under the grid and then activated.
       GameObject go = NGUITools.AddChild(container, template);
       go.SetActive(true);
       UICddRoundInfo item = go.GetComponent<UICddRoundInfo>();
       item.SetData(data);
       // Names are zero-padded to three digits, e.g. Item_007, so they sort in creation order up
       // to 999 items.
       item.name = "Item_" + this._itemsCdd.Count.ToString("D3");
       this._itemsCdd.Add(item);
    }

    //分享按钮操作
    public void OnClickShare()
    {
        // Share reads screenShot.Message only after the message has gone through GameManager, so
        // any value set on it during handling is what gets shared.
        GameScreenShotMessage screenShot = new GameScreenShotMessage("History");
        GameManager.SendGameMessage(screenShot);
        PlatformManager.Current.Share(null, null, null, screenShot.Message);
    }
}
