/*
 * Dims this button's label while it is pressed: pointer down fades the child named "Text" to half
 * alpha over 0.1 seconds, and pointer up fades it back to full.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

public class ButtonTextFade : MonoBehaviour {
    
    void Start () {
        var text = gameObject.Child("Text").GetComponent<Text>();
        var btn = GetComponent<Button>();

        btn.OnPointerDownAsObservable()
            .Subscribe(_ =>
            {
                text.DOFade(0.5f, 0.1f);
            });
        btn.OnPointerUpAsObservable()
            .Subscribe(_ =>
            {
                text.DOFade(1, 0.1f);
            });
    }

}
