/*
 * Shows one ranking row: SetRankData stores the data and fills the rank, name, value and rank
 * change labels from it.
 */
using UnityEngine;

public class UIRankItem : MonoBehaviour
{
    #region 公开字段

    public UILabel Index;

    public UILabel Name;

    public UILabel Value;

    public UILabel DeltaRank;
    #endregion

    #region 非公开字段

    private RankData _data;
    #endregion

    #region 属性

    #endregion

    #region Unity方法

    void Start()
    {

    }

    void Update()
    {
    }
    #endregion

    #region 方法
    public void SetRankData(RankData data)
    {
        _data = data;
        UpdateItem();
    }
    public void UpdateItem()
    {
        // With no data set, the labels keep their current text; calling UpdateItem again refreshes
        // from the stored object.
        if (_data != null)
        {
            Index.text = _data.Rank.ToString();
            Name.text = _data.Name;
            Value.text = _data.Value.ToString();
            DeltaRank.text = _data.DeltaRank.ToString();
        }
    }
    #endregion
}
