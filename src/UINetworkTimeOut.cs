/*
 * Empty component: it has no fields or methods of its own.
 */
using UnityEngine;

public class UINetworkTimeOut : MonoBehaviour
{
    #region 方法

    #endregion
}
