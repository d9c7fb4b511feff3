/*
 * Small tween helpers for button feedback, plus shared yield instructions for coroutines.
 */
using UnityEngine;
using DG.Tweening;

public class Utillity : MonoBehaviour {

    void Awake() {
    }

    public static void ButtonDown(Transform tr) {
        tr.DOScale(Vector3.one * 1.2f, 0.025f);
    }

    /// <summary>
    /// DOKill(true) completes running tweens first, and the scale is reset so every punch starts
    /// from one.
    /// </summary>
    public static void Punch(Transform tr) {
        tr.DOKill(true);
        tr.localScale = Vector3.one;
        tr.DOPunchScale(Vector3.one * 1.2f, 0.2f, 1, 1);
    }

    public static void ButtonUp(Transform tr) {
        tr.DOScale(Vector3.one, 0.025f);
    }
}
public static class Yielders {
    static System.Collections.Generic.Dictionary<float, WaitForSeconds> _timeInterval = new System.Collections.Generic.Dictionary<float, WaitForSeconds>(100);
    static WaitForEndOfFrame _endOfFrame = new WaitForEndOfFrame();
    static WaitForFixedUpdate _fixedUpdate = new WaitForFixedUpdate();

    /// <summary>
    /// Each duration gets one WaitForSeconds, created on first request and reused afterwards.
    /// </summary>
    public static WaitForSeconds Get(float seconds) {
        if (!_timeInterval.ContainsKey(seconds))
            _timeInterval.Add(seconds, new WaitForSeconds(seconds));
        return _timeInterval[seconds];
    }

    public static WaitForEndOfFrame EndOfFrame {
        get {
            return _endOfFrame;
        }
    }

    public static WaitForFixedUpdate FixedUpdate {
        get {
            return _fixedUpdate;
        }
    }
}
