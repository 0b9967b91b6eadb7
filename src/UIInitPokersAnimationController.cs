/*
 * Plays the deal in stages from a single coroutine. First a stack of deck layers flies in; then
 * the dice panel rolls random faces before landing on the dice result; then card templates fly to
 * each seat's target in turn while deck layers are removed. GameManager is sent OnDealStart for
 * each card, OnDeal when a card lands on seat 0, and OnDealComplate at the end.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class UIInitPokersAnimationController : MonoBehaviour
{
    public int NumberOfDeckLayers = 5;
    public Transform DeckRoot;
    public GameObject DeckTemplate;
    public Vector3 DeckStartPosition = new Vector3(0, 550);
    public Vector3 DeckLayerOffset = new Vector3(0, 3);
    public float DeckScale = 1.5f;
    public float DeckDuration = 0.3f;
    public float DeckDelay = 0.05f;

    public float NextStepDelay = 0.5f;

    public Transform DiceRoot;
    public UISprite DiceNumber;
    public float DiceDuration = 2;
    public float DiceDelay = 1;
    private UIPanel dicePanel;
    /// <summary>
    /// DealTemplates and DealTargetPosition are paired by index, one pair per seat, and the length
    /// of DealTemplates sets the seat count.
    /// </summary>
    public GameObject[] DealTemplates = new GameObject[4];
    public GameObject[] DealTargetPosition = new GameObject[4];
    public int NumbersToDeal = 13;
    public float DealDuration = 0.3f;
    public float DealDelay = 0.1f;

    // Use this for initialization
    void Start ()
    {
        dicePanel = DiceRoot.GetComponent<UIPanel>();
        if (dicePanel != null)
        {
            dicePanel.alpha = 0;
        }
    }

    void Update ()
    {

    }

    [ContextMenu("TEST")]
    public void TestAnimation()
    {
        BeginAnimation(0, 0);
    }

    public void BeginAnimation(int startIndex, int dice)
    {
        StartCoroutine(DoAnimation(startIndex, dice));
    }

    IEnumerator DoAnimation(int startIndex, int dice)
    {
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < NumberOfDeckLayers; i++)
        {
            GameObject newObj = NGUITools.AddChild(DeckRoot.gameObject, DeckTemplate);
            UISprite deck = newObj.GetComponent<UISprite>();
            deck.transform.localPosition = DeckStartPosition;
            deck.name = "Deck" + i;
            deck.depth = i;
            deck.gameObject.SetActive(true);
            // Layer i ends at DeckLayerOffset * i, so with the defaults five layers stack 3 units
            // apart, from 0 to 12.
            deck.transform.DOLocalMove(DeckLayerOffset * i, DeckDuration);
            yield return new WaitForSeconds(DeckDelay);
        }
        yield return new WaitForSeconds(NextStepDelay);

        if (dicePanel != null)
        {
            dicePanel.transform.localScale = Vector3.one;
            dicePanel.transform.DOScale(1.2f, 0.5f).From();
            dicePanel.DOAlpha(1, 0.5f);
        }
        int count = 0;
        // The tweened integer climbs from 0 to 40 over DiceDuration, and each step shows a random
        // face and plays a sound. On completion the face for dice + 1 is shown, so dice is
        // 0-based.
        DOTween.To(() => {
            return count;
        }, (int value) =>
        {
            if (count != value)
            {
                DiceNumber.spriteName = "point_" + Random.Range(1, 7);
                count = value;
                MasterAudio.PlaySound("sezi");
            }
        }, 40, DiceDuration)
            .OnComplete(() =>
            {
                DiceNumber.spriteName = "point_" + (dice + 1);
            });

        yield return new WaitForSeconds(DiceDuration + DiceDelay);
        if (dicePanel != null)
        {
            dicePanel.transform.DOScale(1.2f, 0.5f);
            dicePanel.DOAlpha(0, 0.5f);
        }

        int total = NumbersToDeal * DealTemplates.Length;

        // With 13 cards for 4 seats, total is 52 and delta is floor(52 / 5) = 10, so a layer is
        // destroyed after the cards at i = 10, 20, 30, 40 and 50.
        int delta = (int) System.Math.Floor((float) total / (float) NumberOfDeckLayers);
        count = delta;
        for (int i = 0; i < total; i++)
        {
            // For example, startIndex 1 with dice 2 sends the first card to seat 3, and the cards
            // then go to 0, 1, 2 and repeat.
            int index = (i + startIndex + dice) % DealTemplates.Length;
            GameObject deck = DealTemplates[index];
            GameObject pos = DealTargetPosition[index];
            deck.name = "Deal" + index;

            deck.gameObject.SetActive(true);
            // The start position is captured so that the template can be put back and hidden for
            // the next card to this seat.
            Vector3 startPosition = deck.transform.localPosition;
            DoDealAnimation(index, deck, pos, startPosition);

            yield return new WaitForSeconds(DealDelay);

            if (i >= count)
            {
                if (DeckRoot.childCount > 0)
                {
                    Transform topLayer = DeckRoot.GetChild(DeckRoot.childCount - 1);
                    Destroy(topLayer.gameObject);
                }
                count += delta;
            }
        }

        // Any layers the interval did not remove are cleared before completion is announced.
        Utility.ClearChildren(DeckRoot);
        GameManager.SendGameMessage("OnDealComplate");
    }

    private void DoDealAnimation(int index, GameObject deck, GameObject pos, Vector3 startPosition)
    {
        GameManager.SendGameMessage("OnDealStart");
        // Moves in world space to the target, then returns the template to its start and hides it.
        deck.transform.DOMove(pos.transform.position, DealDuration)
            .OnComplete(() =>
            {
                deck.transform.localPosition = startPosition;
                deck.gameObject.SetActive(false);
                if (index == 0)
                {
                    GameManager.SendGameMessage("OnDeal");
                }
            });
    }
}
