/*
 * Empty component: it has no fields or methods of its own.
 */
using UnityEngine;

public class UIReconnectNetwork : MonoBehaviour
{
    #region 方法
    #endregion
}
