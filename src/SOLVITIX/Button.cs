/*
 * Collider button driven by Unity mouse callbacks. A press calls On unless the button is locked, a
 * release calls Off, and a release over the same collider invokes mClickEvent only while pressed
 * and unlocked. Subclasses override On and Off for visuals.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SOLVITIX
{
    public class Button : OBJ
    {
        [ SerializeField ]
        UnityEvent      mClickEvent;

        protected bool  IsPress;
        protected bool  IsLock;

        protected override void OnInit ()
        {
            base.OnInit ();

            Off ();
        }

        protected override void OnFree ()
        {
            base.OnFree ();

            mClickEvent = null;
        }

        void OnMouseDown ()
        {
            if ( !IsLock )  On();
        }

        void OnMouseUp ()
        {
            if ( IsPress )  Off ();
        }

        void OnMouseUpAsButton ()
        {
            // Checking IsLock again here means that locking the button during a press cancels the
            // click.
            if ( !IsPress || IsLock )   return;

            Off ();

            if ( mClickEvent != null )
                mClickEvent.Invoke ();
        }

        public virtual void On ()
        {
            IsPress     = true;
        }
        
        public virtual void Off ()
        {
            IsPress     = false;
        }
    }
}
