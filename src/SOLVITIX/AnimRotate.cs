/*
 * Spins the transform about Vector3.back at AnglePerSec degrees per second, with Clockwise
 * choosing the sign. The class has no Update of its own, so it turns only when UpdateRotate is
 * called, and each call advances one frame's step. Start restores the rotation captured at Init.
 */
using UnityEngine;

namespace SOLVITIX
{
    public class AnimRotate : OBJ
    {
        public  int AnglePerSec;
        public  bool Clockwise      = true;
        public  float   TimeScale   = 1;

        float       mAngle;
        float       mAngleOffset;

        Quaternion  mInitQuaternion = Quaternion.identity;

        protected override void OnInit ()
        {
            mInitQuaternion = SELF.localRotation;
        }

        void Start ()
        {
            SELF.localRotation    = mInitQuaternion;
            StartRotate ();
        }

        void OnEnable ()
        {
            StartRotate ();
        }

        public void StartRotate ()
        {
            StopAllCoroutines ();

            // Zero or negative AnglePerSec leaves the previous offset in place, which is 0 at
            // first.
            if ( AnglePerSec > 0 )
                mAngleOffset    = AnglePerSec * ( Clockwise ? 1 : -1 );

        }

        public void     UpdateRotate ()
        {
            // Example: offset 90, frame delta 0.016 and TimeScale 1 give a 1.44 degree step.
            float offset    = mAngleOffset * FRAME_DELTA_TIME_FOR_SCALE * TimeScale;

            SELF.Rotate ( Vector3.back , offset );
            mAngle  += offset;

            if ( mAngle <= -360 || mAngle >= 360 )
            {
                mAngle  = 0;
            }
        }
    }
}
