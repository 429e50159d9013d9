/*
 * Shows frames per second, refreshed about once per second of real time.
 */
using UnityEngine;

namespace SOLVITIX
{
    public class FPS : MonoBehaviour
    {


        [SerializeField]
        TextFont mTextFont;

        int mFrm;
        float mTime;

        void Update()
        {
            var tmp_realTime = Time.realtimeSinceStartup;
            mFrm++;

            if (tmp_realTime > mTime + 1)
            {
                // For example, 61 frames over 1.02 s gives 59.8, which is truncated to 59.
                int fps = (int)(mFrm / (tmp_realTime - mTime));
                mTextFont.TEXT = string.Format("FPS : {0}", fps); //fps 문자열로 표시
                mFrm = 0;
                mTime = tmp_realTime;
            }
        }
    }
}
