/*
 * Plays a named Animator state as an Anim. Init looks for an Animator on this object, else in its
 * children; in the child case it also grabs that child's Anim. Play hands the child this object's
 * hide setting and OnFinish, so when the child stops, this object stops too and fires its own
 * callback.
 */
using UnityEngine;

namespace SOLVITIX
{
    public class AnimUnity : Anim
    {
        private     Anim        mAnim;
        private     Animator    mAnimator;
                    
        public      float       Speed  = 1f;

        protected override void OnInit ()
        {
            base.OnInit ();

            mAnimator   = GetComponent<Animator> ();

            if ( mAnimator == null )
            {
                mAnimator   = GetComponentInChildren<Animator> ();
                mAnim       = mAnimator.GetComponent<Anim>();
            }
        }

        protected override void OnFree ()
        {
            base.OnFree ();

            mOnFinish       = null;
            mAnim           = null;
            mAnimator       = null;
        }

        public void     Play ( string _name )
        {
            Play ( _name , POS , null );
        }

        public override void    Play ( string _name , Vector3 _pos , FuncCallback _onFinish = null )
        {
            base.Play ( _name , _pos , _onFinish );

            if ( mAnim != null )
            {
                mAnim.IsStopHide    = IsStopHide;
                mAnim.IsActive      = true;
                mAnim.mOnFinish     = OnFinish;
            }

            mAnimator.speed     = Speed;
            // Layer -1 and normalized time 0 restart the state from its beginning, even if it is
            // already playing.
            mAnimator.Play ( _name , -1 , 0f );
        }

        public void SetInteger ( string _name , int _value )
        {
            mAnimator.SetInteger ( _name , _value );
        }
    }
}
