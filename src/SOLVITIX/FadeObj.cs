/*
 * Drives a full-screen image that fades to opaque and shows a loading popup, then later fades back
 * out and hides both. A single instance is cached in mInst, either found in the scene or loaded
 * from a prefab on first access. State tells other code which fade is running. Each fade advances
 * by FRAME_DELTA_TIME per yielded frame, not by measured time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace SOLVITIX
{

    public class FadeObj : OBJ
    {

        public enum eSTATE
        {
            NONE,
            IN,
            OUT,
        }

        static FadeObj mInst = null;
        static public FadeObj Instance
        {
            get
            {
                if (mInst == null)
                {
                    // An object already in the scene is used first, and the prefab is loaded only
                    // when none exists.
                    mInst = (FadeObj)FindObjectOfType(typeof(FadeObj));
                    if (mInst == null)
                    {
                        GameObject tmp_obj = (GameObject)Instantiate(Resources.Load("Prefab/FadeObj"));
                        mInst = tmp_obj.GetComponent<FadeObj>();
                    }
                }

                return mInst;
            }
        }

        [SerializeField]
        Image mImg;

        static public eSTATE State { get; private set; }

        override protected void OnInit()
        {
            base.OnInit();
            mInst = this;
            State = eSTATE.NONE;
            IsActive = false;
            // The image stays hidden until a fade turns it on.
            mImg.gameObject.SetActive(false);
        }


        void SetAlpha(Image _img, float _a)
        {
            var tmp_color = _img.color;
            tmp_color.a = _a;
            _img.color = tmp_color;
        }

        public void StartFadeIn(int _type , System.Action _onFinish)
        {
            IsActive = true;
            // Wraps FadeIn for callers that cannot yield on it themselves.
            StartCoroutine(FadeIn(_type , _onFinish));
        }

        public IEnumerator FadeIn(int _type , System.Action _onFinish = null)
        {
            IsActive = true;
            State = eSTATE.IN;
            
            
            mImg.gameObject.SetActive(true);
            SetAlpha(mImg, 0);



            float tmp_tcnt = 0;
            float max_tcnt = 0.1f;
            // Mathf.Lerp clamps t, so overshoot is harmless: with a step of 0.03, the counts 0.03,
            // 0.06, 0.09 and 0.12 give four frames that end at alpha 1.
            while (tmp_tcnt < max_tcnt)
            {
                yield return EndOfFrame;

                tmp_tcnt += FRAME_DELTA_TIME;
                SetAlpha(mImg, Mathf.Lerp(0f, 1f, tmp_tcnt / max_tcnt));
            }

            SetAlpha(mImg, 1);

            // IsActive stays true and the image stays opaque here, so the overlay remains until
            // FadeOut runs.
            State = eSTATE.NONE;
            PopupLoading.Instance.Show(_type);
            yield return EndOfFrame;


            if (_onFinish != null)
                _onFinish.Invoke();
        }

        public IEnumerator FadeOut(System.Action _onFinish= null)
        {


            State = eSTATE.OUT;
            IsActive = true;

            mImg.gameObject.SetActive(true);
            SetAlpha(mImg, 1f);



            float tmp_tcnt = 0;
            float max_tcnt = 0.2f;
            while (tmp_tcnt < max_tcnt)
            {
                yield return EndOfFrame;

                tmp_tcnt += FRAME_DELTA_TIME;
                SetAlpha(mImg, Mathf.Lerp(1f, 0f, tmp_tcnt / max_tcnt));
            }

            // Hides the loading popup shown at the end of FadeIn, only after the image has faded.
            PopupLoading.Instance.Hide();
            SetAlpha(mImg, 0);
            
            State = eSTATE.NONE;

            mImg.gameObject.SetActive(false);

            IsActive = false;
            yield return EndOfFrame;

            if (_onFinish != null)
                _onFinish.Invoke();
        }

    }

}
