/*
 * Presents the available chows as clickable rows of small cards, with up to two further levels of
 * follow-up choices, and reports the final choice through _chowEvent. Init stores the chow list
 * and rebuilds the first view, and Update reads clicks by raycasting into the card colliders.
 * Selecting an option covers its row, uncovers the previous pick at that level and clears every
 * deeper level. An option with no follows ends the choice and invokes the event with the Type of
 * each selected level, using -1 for levels not reached.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;

/// <summary>
/// Serializable so that listeners can be wired in the Inspector; the three ints are the Types of
/// the chow, the first follow and the second follow.
/// </summary>
[System.Serializable]
public class ChowUIChowEvent : UnityEvent<int, int, int>
{
}

public class ChowUI : MonoBehaviour
{
    /// <summary>
    /// Used by UpdatePositionsOfCardsUIsInView as the local y of every row and as the gap between
    /// neighbouring rows.
    /// </summary>
    private const float YOfCardsUI = 60;               // cardsUI离底部的y值
    private const float DistanceBetweenTwoCardsUIs = 36;    // 两个cardsUI之间的距离

    public GameObject _chowView;            // 牌的吃法
    public GameObject _followView1;         // 如果牌有后续，则view1为第1种后续的吃法
    public GameObject _followView2;         // 如果有第2种后续吃法(目前最多两种后续吃法)

    public ChowUIChowEvent _chowEvent;

    /// <summary>
    /// Set by Init and read by UpdateChowView, so Init must be called before the view is used.
    /// </summary>
    private List<Declaration> _chows;
    private List<CardsUI> _cardsUIsInChowView = new List<CardsUI>();
    private List<CardsUI> _cardsUIsInFollowView1 = new List<CardsUI>();
    private List<CardsUI> _cardsUIsInFollowView2 = new List<CardsUI>();

    // 这三个field是让本次选择的CardUI变灰，同时将上一次选择的CardUI恢复
    private CardsUI _selectedCardsUIInChowView;
    private CardsUI _selectedCardsUIInFollowView1;
    private CardsUI _selectedCardsUIInFollowView2;

    public ChowUI() { }

    private void Update()
    {
        // Polls input every frame while the object is active; Hide stops the polling by
        // deactivating the object.
        UpdateInput();
    }

    public void Init(List<Declaration> chows)
    {
        _chows = chows;
        // Resets the selection chain and hides both follow views before rebuilding, so a new chow
        // list never shows the follow-ups of the old one.
        ClearChow();
        UpdateChowView();
    }

    public void OnCancelButtonClicked()
    {
        // Only hides the view; the rows and the selection stay until the next Init.
        Hide();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void ClearChow()
    {
        _selectedCardsUIInChowView = null;
        // Clearing a level clears every deeper one: the chow level clears follow 1, which clears
        // follow 2.
        ClearFollow1();
    }

    private void ClearFollow1()
    {
        _selectedCardsUIInFollowView1 = null;
        _followView1.SetActive(false);
        ClearFollow2();
    }

    private void ClearFollow2()
    {
        _selectedCardsUIInFollowView2 = null;
        _followView2.SetActive(false);
    }

    private void UpdateChowView()
    {
        // Destroys the old rows before building new ones from the declarations.
        ClearView(_cardsUIsInChowView);
        AddContent(_chows, _chowView.gameObject, _cardsUIsInChowView);
        UpdatePositionsOfCardsUIsInView(_cardsUIsInChowView);
    }

    private void UpdateFollowView1(Declaration chow)
    {
        ClearView(_cardsUIsInFollowView1);
        AddContent(chow.Follows, _followView1.gameObject, _cardsUIsInFollowView1);
        UpdatePositionsOfCardsUIsInView(_cardsUIsInFollowView1);
    }

    private void UpdateFollowView2(Declaration follow1)
    {
        ClearView(_cardsUIsInFollowView2);
        AddContent(follow1.Follows, _followView2.gameObject, _cardsUIsInFollowView2);
        UpdatePositionsOfCardsUIsInView(_cardsUIsInFollowView2);
    }

    private static void ClearView(List<CardsUI> list)
    {
        foreach (var x in list) {
            Destroy(x.gameObject);
        }
        list.Clear();
    }

    private static void AddContent(List<Declaration> declarations, GameObject parent, List<CardsUI> collection)
    {
        foreach (var x in declarations) {
            var cardsUI = CreateCardsUI(parent);
            cardsUI.Declaration = x;

            foreach (var y in x.PlayCards.Cards) {
                var cardUI = cardsUI.Add(y, CardUISizeType.Small);   

                // The key card is found by reference and drawn masked, which sets it apart within
                // its row.
                if (y != x.PlayCards.KeyCard) continue;
                cardUI.Mask = true;
            }

            collection.Add(cardsUI);
        }
    }

    private static CardsUI CreateCardsUI(GameObject parent)
    {
        var cardsUI = CardsUI.Create(parent);
        // Down orientation stacks each row's cards vertically; the Depth setter relayouts the row
        // while it is still empty.
        cardsUI._orientation = CardsUIOrientation.Down;
        cardsUI.Depth = 4;                                          // (0~3层: 准备发牌时的牌，发牌过程时的牌+底牌, 决策是否出牌时的牌，吃碰牌时的牌+胡点显示)

        return cardsUI;
    }

    private static void UpdatePositionsOfCardsUIsInView(List<CardsUI> cardsUIs)
    {
        if (cardsUIs.Count == 0) return;

        // (大牌之间的距离若简单地认为是DistanceBetweenTwoCardsUIs，则和中央对齐的方案矛盾)
      var width = cardsUIs[0].GetSize().x;         // 认为每个CardsUI的宽度是一致的
        // Example: three rows 40 wide give allWidth 40 × 3 + 36 × 2 = 192 and startX −76, so the
        // rows sit at −76, 0 and 76, centered on the view.
        var allWidth = width * cardsUIs.Count + DistanceBetweenTwoCardsUIs * (cardsUIs.Count - 1);
        var startX = -1 * (allWidth / 2) + (width / 2);

        for (var i = 0; i < cardsUIs.Count; i++) {
            cardsUIs[i].transform.localPosition = new Vector3(startX + (width + DistanceBetweenTwoCardsUIs) * i, YOfCardsUI);
        }
    }

    private void UpdateInput()
    {
        Vector3 position;

        // A touch that has just begun takes priority over a mouse press; on any other frame the
        // method returns without a raycast.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            position = Input.GetTouch(0).position;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            position = Input.mousePosition;
        }
        else
        {
            return;
        }

        var ray = UICamera.mainCamera.ScreenPointToRay(position);
        RaycastHit hit;
        // Physics.Raycast reports the nearest collider hit, so the collider z set by CardUI
        // decides which card wins where cards overlap.
        if (!Physics.Raycast(ray, out hit)) return;

        // The collider may sit on a child of the card, so the search climbs up to the owning
        // CardUI.
        var cardUI = hit.collider.GetComponentInParent<CardUI>();
        if (cardUI == null) return;

        var cardsUIOfChow = FindCardsUIWithCardUIInCardsUIs(_cardsUIsInChowView, cardUI);
        if (cardsUIOfChow != null && !cardsUIOfChow.Covered)    // 已选中的吃法不再重复选择
        {
            SelectCardsUIOfChow(cardsUIOfChow);
            return;
        }

        // A click on a covered chow row falls through to these lookups, which cannot contain its
        // card, so the click does nothing.
        var cardsUIOfFollow1 = FindCardsUIWithCardUIInCardsUIs(_cardsUIsInFollowView1, cardUI);
        if (cardsUIOfFollow1 != null)
        {
            SelectCardsUIOfFollow1(cardsUIOfFollow1);
            return;
        }

        var cardsUIOfFollow2 = FindCardsUIWithCardUIInCardsUIs(_cardsUIsInFollowView2, cardUI);
        if (cardsUIOfFollow2 != null)
        {
            SelectCardsUIOfFollow2(cardsUIOfFollow2);
            return;
        }
    }

    private static CardsUI FindCardsUIWithCardUIInCardsUIs(List<CardsUI> cardsUIs, CardUI cardUI)
    {
        return cardsUIs.FirstOrDefault(x => x.ContainsCardUI(cardUI));
    }

    private void SelectCardsUIOfChow(CardsUI selected)
    {
        // Clearing follow 1 first hides both follow views and forgets their picks, since those
        // belonged to the previous chow.
        ClearFollow1();
        IndicateSelectedCardsUI(selected, ref _selectedCardsUIInChowView);

        PlaySoundOfClick();

        var chow = selected.Declaration;
        // A chow with no follows ends the choice at once; otherwise the player must pick a follow.
        if (chow.Follows.Count == 0) {
            Chow(chow);
        } else {
            ShowFollowView1(chow);
        }

    }

    private void SelectCardsUIOfFollow1(CardsUI selected)
    {
        ClearFollow2();
        IndicateSelectedCardsUI(selected, ref _selectedCardsUIInFollowView1);

        PlaySoundOfClick();

        var follow1 = selected.Declaration;
        if (follow1.Follows.Count == 0) {
            // Uses the chow row chosen earlier, which is set whenever follow view 1 is visible.
            Chow(_selectedCardsUIInChowView.Declaration, follow1);
        } else {
            ShowFollowView2(follow1);
        }

    }

    private void SelectCardsUIOfFollow2(CardsUI selected)
    {
        IndicateSelectedCardsUI(selected, ref _selectedCardsUIInFollowView2);

        PlaySoundOfClick();

        // Both earlier levels are set whenever follow view 2 is visible.
        Chow(_selectedCardsUIInChowView.Declaration, _selectedCardsUIInFollowView1.Declaration, selected.Declaration);
    }

    private static void IndicateSelectedCardsUI(CardsUI current, ref CardsUI previous)
    {
        // Covered greys out the row as the current pick; the previous pick at the same level is
        // restored first.
        if (previous != null) {
            previous.Covered = false;
        }
        current.Covered = true;
        previous = current;
    }

    private static void PlaySoundOfClick()
    {
        MasterAudio.PlaySound(GameConstants.CardClickSoundName);
    }

    private void ShowFollowView1(Declaration chow)
    {
        UpdateFollowView1(chow);
        _followView1.SetActive(true);
    }

    private void ShowFollowView2(Declaration follow1)
    {
        UpdateFollowView2(follow1);
        _followView2.SetActive(true);
    }

    private void Chow(Declaration chow, Declaration follow1 = null, Declaration follow2 = null)
    {
        if (_chowEvent == null) return;

        // Missing levels are sent as -1; for example, a chow with one follow sends (chow.Type,
        // follow1.Type, -1).
        _chowEvent.Invoke(chow.Type, follow1 == null ? -1 : follow1.Type, follow2 == null ? -1 : follow2.Type);
    }
}
