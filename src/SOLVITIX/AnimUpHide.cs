/*
 * Floats an effect from origin to target over half a second while fading every child
 * SpriteRenderer from opaque to clear. It then calls Stop to hide the effect and fire the
 * callback.
 */
using System.Collections;
using UnityEngine;

namespace SOLVITIX
{
    public class AnimUpHide : Anim
    {
        public void     Play ( Vector3 _origin , Vector3 _target , FuncCallback _onFinish = null )
        {
            // base.Play stops all coroutines, so UpdateShow must start after it.
            base.Play ( _origin , _onFinish );
            StartCoroutine( UpdateShow ( _origin , _target ) );         
        }

        IEnumerator     UpdateShow ( Vector3 _origin , Vector3 _target )
        {
            float t     = 0;
            float max_t = 0.5f;

            SpriteRenderer[] srs   = SELF.GetComponentsInChildren<SpriteRenderer> ();
            SetAlpha ( srs , 0 );

            while ( t < max_t )
            {
                yield return EndOfFrame;
                t   += FRAME_DELTA_TIME;

                // Example: at t 0.25, per is 0.5, giving the midpoint and alpha 0.5. A last step
                // past 0.5 s is clamped by both Lerps.
                float per   = t / max_t;
                SELF.position   = Vector3.Lerp ( _origin , _target , per );
                SetAlpha ( srs , Mathf.Lerp ( 1 , 0 , per ) );
            }

            Stop ();            
        }

        void    SetAlpha ( SpriteRenderer[] _renderers , float _alpha )
        {
            for ( int i = 0 ; i < _renderers.Length ; i++ )
            {
                Color col   = _renderers[ i ].color;
                col.a       = _alpha;
                _renderers[ i ].color   = col;
            }
        }
    }
}
