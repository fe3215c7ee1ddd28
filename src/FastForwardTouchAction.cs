/*
 * Tells GameManager to fast-forward when this object is clicked.
 */
using UnityEngine;

public class FastForwardTouchAction : MonoBehaviour {

    private void OnMouseDown()
    {
        GameManager.instance.FastForward();
    }
}
