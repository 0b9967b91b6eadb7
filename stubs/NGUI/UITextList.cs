// Stand-in for NGUI's UITextList (a scrolling list of text lines). src only keeps one as a field
// and shows or hides its object, so it holds nothing.
using UnityEngine;

public class UITextList : MonoBehaviour
{
}
