/*
 * Pulses the object's scale every frame between mMinScale and mMaxScale. Each half of mDuration
 * lerps from the start value to the end value, then the two swap, so a full cycle grows and
 * shrinks back.
 */
using UnityEngine;
namespace SOLVITIX
{
    public class AnimScale : OBJ
    {
        float   mTime;

        [ SerializeField ]
        float   mDuration   = 1.0f;

        [ SerializeField ]
        float   mMinScale   = 1.0f;

        [ SerializeField ]
        float   mMaxScale   = 1.1f;

        float   mScaleStart = 1.0f;
        float   mScaleEnd   = 1.1f;

        protected override void OnInit ()
        {
            base.OnInit();

            mTime       = 0.0f;
            mScaleStart = mMinScale;
            mScaleEnd   = mMaxScale;
        }

        void    Update()
        {
            float   scale       = 1.0f;

            float   halfTime    = mDuration * 0.5f;
            float   per         = mTime / halfTime;

            // With the defaults and mDuration 1, halfTime is 0.5; at mTime 0.25, per is 0.5 and
            // the scale is 1.05. Lerp clamps, so a per above 1 just holds the end value.
            scale               = Mathf.Lerp( mScaleStart , mScaleEnd , per );
            
            SCALE               = new Vector2 ( scale, scale );

            mTime               += FRAME_DELTA_TIME;

            if ( mTime > halfTime )
            {
                mTime               = 0.0f;

                float   tempScale   = mScaleStart;
                mScaleStart         = mScaleEnd;
                mScaleEnd           = tempScale;
            }
        }  
    }
}
