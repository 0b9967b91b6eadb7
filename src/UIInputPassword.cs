/*
 * Component with empty Start and Update that holds no state.
 */
using UnityEngine;

public class UIInputPassword : MonoBehaviour {


    void Start() {

    }

    void Update() {

    }
}
