/*
 * Base for one-shot effects that run and then notify a caller. Every Play overload leads to the
 * name-and-position one, which cancels pending invokes and coroutines, moves the object, stores
 * the finish callback and activates the object. Stop undoes this, hides the object when IsStopHide
 * is set and fires the callback once. Stop(float) and subclass timers end a play through
 * coroutines, so a new Play cancels them.
 */
using UnityEngine;

namespace SOLVITIX
{
    public class Anim : OBJ
    {
        public          bool            IsPlaying { get; private set; }
        /// <summary>
        /// When false, Stop leaves the object visible; AnimUnity copies this setting to its child
        /// Anim.
        /// </summary>
        public          bool            IsStopHide  = true;

        public          FuncCallback    mOnFinish;

        protected   string              ANIM_NAME   = string.Empty;

        protected override void OnFree ()
        {
            base.OnFree ();

            IsPlaying   = false;
            mOnFinish   = null;
        }

        public virtual void             Play ( FuncCallback _onFinish = null )
        {
            Play ( ANIM_NAME , SELF.position , _onFinish );
        }

        public virtual void             Play ( Vector3 _pos , FuncCallback _onFinish = null )
        {
            Play ( ANIM_NAME , _pos , _onFinish );
        }

        public virtual void             Play ( string _name , Vector3 _pos , FuncCallback _onFinish = null )
        {
            CancelInvoke ();
            StopAllCoroutines ();

            IsPlaying           = true;
            ANIM_NAME           = _name;

            SELF.position       = _pos;
            mOnFinish           = _onFinish;
            
            IsActive            = true;
        }

        public virtual void         Stop ()
        {
            CancelInvoke ();
            StopAllCoroutines ();

            IsPlaying     = false;

            if ( IsStopHide )
            {
                IsActive      = false;
            }

            // Taking the callback and clearing the field before invoking means a second Stop fires
            // nothing, and a callback that starts a new Play with its own callback keeps that new
            // callback.
            FuncCallback    onFinish    = mOnFinish;
            mOnFinish   = null;

            if ( onFinish != null )
            {
                onFinish.Invoke ();
            }
        }

        public void     Stop ( float _delay )
        {
            StartCoroutine( WaitForDelay ( _delay , Stop ) );
        }

        public virtual void OnFinish () 
        {
            Stop ();
        }
    }
}
