/*
 * Shows a ranking list in a scroll view. Start adopts the rows already under the container, then
 * InitRanking fills them and MyRank from a new RankingListData. Each finished drag whose constrain
 * offset has zero y appends up to ten more rows cloned from MyRank.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRankingPanel : MonoBehaviour
{
    #region 公开字段

    public string RankId; //排行榜的Id
    public UIRankItem MyRank;    //自己的
    public UIGrid Container;                //排行容器

    public UIScrollView ScrollView;
    #endregion

    #region 非公开字段

    private RankingListData _dataContext;
    private List<UIRankItem> _items = new List<UIRankItem>();
    #endregion

    #region 属性

    public RankingListData DataContext
    {
        get { return _dataContext; }
        private set { _dataContext = value; }
    }
    #endregion

    #region Unity方法
    void Start()
    {
        // Existing children become the first items in child order, so their count sets how many
        // entries UpdateRanking reads.
        var childs = Container.GetChildList();
        foreach (var child in childs)
        {
            _items.Add(child.GetComponent<UIRankItem>());
        }
        Container.repositionNow = true;

        InitRanking();
    }

    public void OnDisable()
    {
        ScrollView.onDragFinished -= OnDragFinished;
    }

    public void OnEnable()
    {
        // Subscribed here and removed in OnDisable so re-enabling does not add the handler twice.
        ScrollView.onDragFinished += OnDragFinished;
    }


    void Update()
    {
    }
    #endregion

    #region 方法

    public void UpdateRanking()
    {
        MyRank.SetRankData(DataContext.MyRank);
        // Ranking must have at least as many entries as there are items, or the indexing throws.
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].SetRankData(DataContext.Ranking[i]);
        }
    }
    public void InitRanking()
    {
        DataContext = new RankingListData();
        DebugOutput.LogError("DataContext.Ranking.Count:" + DataContext.Ranking.Count);
        if (DataContext != null)
        {
            UpdateRanking();
        }
    }

    public void CreateItems(RankData data)
    {
        GameObject child = NGUITools.AddChild(Container.gameObject, MyRank.gameObject);
        var item = child.GetComponent<UIRankItem>();
        item.SetRankData(data);
        _items.Add(item);
    }

    public void OnStoppedMoving()
    {
        Debug.Log("onStoppedMoving");
    }

    public void OnDragFinished()
    {
        const int pageCount = 10;
        var constrain = ScrollView.panel.CalculateConstrainOffset(ScrollView.bounds.min, ScrollView.bounds.min);
        if (constrain.y == 0)
        {
            DebugOutput.LogError("CreateItems");
            // Example: with 25 items and 30 ranking entries, entries 25 to 29 are appended and the
            // rest of the ten slots are skipped.
            var count = _items.Count;
            for (int i = 0; i < pageCount; i++)
            {
                if (count + i < DataContext.Ranking.Count)
                {
                    CreateItems(DataContext.Ranking[count + i]);
                }
            }
            Container.repositionNow = true;
        }
    }
    #endregion
}
