// Stand-in for LeanTween: the members that take UI components (RectTransform, CanvasGroup).
using UnityEngine;

public partial class LTDescr
{
    public RectTransform rectTransform => trans as RectTransform;
}

public partial class LeanTween
{
    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) => scale(rectTrans.gameObject, to, time);

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) =>
        Add(canvasGroup.gameObject, time, d =>
        {
            var a = d.hasFrom ? d.from.x : canvasGroup.alpha;
            return t => canvasGroup.alpha = Mathf.LerpUnclamped(a, to, t);
        });
}
