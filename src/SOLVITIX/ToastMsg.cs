/*
 * Pops up a short message on a singleton that is built from a Resources prefab on first access.
 * Show sets the text and sizes the background to fit it. It then restarts a coroutine that fades
 * in for 0.1 s, holds for the delay, fades out for 0.1 s and deactivates the object. Timing uses
 * unscaled time. OnDestroy clears the instance so the next access builds a new one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
  public class ToastMsg : MonoBehaviour
  {
    const int SORTING_ORDER = 10;
    const float BG_MAX_ALPHA = 0.5f;

    private static ToastMsg mInst = null;
    public static ToastMsg Instance
    {
      get
      {
        if (mInst == null)
        {
          GameObject go = Instantiate(Resources.Load("Popup/ToastMsg")) as GameObject;
          mInst = go.GetComponent<ToastMsg>();
        }
        return mInst;
      }

    }

    [SerializeField]
    private Canvas mCanvas;
    [SerializeField]
    private Image mBG;
    [SerializeField]
    private UITextFont mUITextFont;

    private GameObject mGo;

    void Awake()
    {
      mGo = gameObject;
    }

    void OnDestroy()
    {
      mInst = null;
      mGo = null;
    }

    public void Show(string _msg, float _delay = 1.0f)
    {
      mGo.SetActive(true);
      mCanvas.sortingOrder = SORTING_ORDER;
      mUITextFont.TEXT = _msg;
      // The background is 100 units wider and 50 units taller than the text.
      mBG.GetComponent<RectTransform>().sizeDelta = new Vector2(mUITextFont.WIDTH+100 , mUITextFont.HEIGHT + 50);

      // Stops any earlier fade, so a repeated Show restarts the timing and an old run cannot hide
      // the new message early.
      StopAllCoroutines();
      StartCoroutine(UpdateShow(_delay));
    }

    IEnumerator UpdateShow(float _delay)
    {
      SetAlpha(0.0f);

      // 이펙트
      float t = 0.0f;
      float max_t = 0.1f;

      while (t < max_t)
      {
        yield return new WaitForEndOfFrame();
        t += Time.unscaledDeltaTime;
        SetAlpha(Mathf.Lerp(0.0f, 1.0f, t / max_t));
       
      }

      // 켜져 있는 시간
      yield return new WaitForSecondsRealtime(_delay);

      t = 0.0f;
      while (t < max_t)
      {
        yield return new WaitForEndOfFrame();
        t += Time.unscaledDeltaTime;
        SetAlpha(Mathf.Lerp(1.0f, 0.0f, t / max_t));
      }

      mGo.SetActive(false);
    }

    void SetAlpha(float _a)
    {
      Color c = mBG.color;
      // The background alpha is capped at 0.5 while the text alpha follows the value. For example,
      // 0.8 gives the background 0.5 and the text 0.8.
      c.a = _a < BG_MAX_ALPHA ? _a : BG_MAX_ALPHA;
      mBG.color = c;
      mUITextFont.ALPHA = _a;
    }
  }
}
