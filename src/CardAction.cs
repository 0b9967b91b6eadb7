/*
 * Handles one card's interaction on top of its CardView: SetCard stores the Card and redraws the
 * view, Selected raises or lowers the card 40 units with a DOTween move and a sound, MovePoker
 * tweens it to a layout position, and PressPoker toggles the pressed tint unless the view is
 * disabled.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 卡牌操作。
/// </summary>
[RequireComponent(typeof(CardView))]
public class CardAction : MonoBehaviour
{
    public Card Data { get; private set; }

    Tween _tween;

    public CardView View;

    bool _selected;

    public Vector3 Position
    {
        get { return this.transform.localPosition; }
        set { this.transform.localPosition = value; }
    }

    public bool Selected
    {
        get { return _selected; }
        // Returning on an unchanged value keeps the sound and the offset from repeating: without
        // it, setting true twice would lift the card 80 units.
        set
        {
            if (this._selected == value)
                return;
            this._selected = value;
            DarkTonic.MasterAudio.MasterAudio.PlaySound("tounch_card"); 
            if (value)
                this.MoveUp();
            else
                this.MoveBack();
        }
    }

    void Awake()
    {
    }

    void MoveUp()
    {
        this.StopPreviousTween();
        this.transform.DOLocalMoveY(40, 0.2f).SetRelative(true);
    }

    /// <summary>
    /// DOKill(true) completes the running tween before killing it, so a half-finished lift snaps to
    /// +40 first and the following -40 returns the card exactly to its start height.
    /// </summary>
    void StopPreviousTween()
    {
        this.transform.DOKill(true);
    }

    void MoveBack()
    {
        this.StopPreviousTween();
        this.transform.DOLocalMoveY(-40, 0.2f).SetRelative(true);
    }

    public void SetCard(Card data, bool isFront = true)
    {
        Data = data;
        this.View.SetView(data);
    }

    internal void MovePoker(Vector3 localPosition,float timeScale)
    {
        this.transform.DOKill(false);
        this.transform.DOLocalMove(localPosition, timeScale);
    }

    internal void SelectPoker()
    {
        Selected = !Selected;
    }

    public void PressPoker(bool isPress)
    {
        if (this.View.State == CardView.PokerState.Disable)
            return;

        if (isPress)
            this.View.SetPokerViewState(CardView.PokerState.Press);
        else
            this.View.SetPokerViewState(CardView.PokerState.Normal); 
    }

    public void Selecting()
    {
        this.PressPoker(this.View.State != CardView.PokerState.Press);
    }

}
