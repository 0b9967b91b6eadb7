/*
 * Holds a MyCards list and a MyPlayCards play; both are null until assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayContext
{
    public PlayContext()
    {

    }

    public List<Card> MyCards
    {
        get;
        set;
    }

    public PlayCards MyPlayCards
    {
        get;
        set;
    }

}
