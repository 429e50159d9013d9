/*
 * Flip-book animation on a SpriteRenderer. Play activates the object and restarts UpdateAnim,
 * which steps through m_Sprites at even intervals; a non-looping run stops and hides the object
 * after its last frame. mIndex survives between plays, so a new play resumes at the stored frame.
 * OnEnable restarts the coroutine when the object comes back while still marked as playing.
 */
using System.Collections;
using UnityEngine;

namespace SOLVITIX
{
    public class AnimSprite : OBJ
    {
        public bool IsPlaying { get; private set; }

        [ SerializeField ]
        bool m_IsLoop;

        [ SerializeField ]
        Sprite[] m_Sprites;

        int mIndex;
        SpriteRenderer mSpriteRenderer;

        [ SerializeField ]
        float m_TimeScale   = 1;

        [ SerializeField ]
        float m_PlayTime    = 1;

        /// <summary>
        /// Write-only; ignored until a SpriteRenderer has been found.
        /// </summary>
        public Color COLOR
        {
            set
            {
                if ( mSpriteRenderer != null )
                {
                    mSpriteRenderer.color = value;
                }
            }
        }

        protected override void OnInit ()
        {
            IsPlaying           = false;
            mSpriteRenderer     = GetComponent<SpriteRenderer> ();
        }

        protected override void OnFree ()
        {
            if ( mSpriteRenderer != null )
            {
                mSpriteRenderer.sprite  = null;
            }

            mSpriteRenderer = null;

            if ( m_Sprites != null )
            {
                for ( int i = 0 ; i < m_Sprites.Length ; i++ )
                {
                    m_Sprites[ i ]  = null;
                }
            }
        }

        void OnEnable ()
        {
            if ( IsPlaying )
            {
                Play ( SELF.position );
            }
        }

        public void Play ()
        {
            IsActive        = true;

            StopAllCoroutines ();

            if ( mSpriteRenderer == null )
            {
                mSpriteRenderer     = GetComponent<SpriteRenderer> ();
            }

            // Without frames or a positive play time, the object is shown but nothing animates,
            // and IsPlaying keeps its old value.
            if ( m_PlayTime > 0 && m_Sprites != null && m_Sprites.Length > 0 )
            {
                IsPlaying       = true;
                StartCoroutine( UpdateAnim () );
            }
        }

        public void Play ( Vector3 _pos )
        {
            IsActive        = true;

            SELF.position   = _pos;
            StopAllCoroutines ();

            if ( mSpriteRenderer == null )
            {
                mSpriteRenderer     = GetComponent<SpriteRenderer> ();
            }

            if ( m_PlayTime > 0 && m_Sprites != null && m_Sprites.Length > 0 )
            {
                IsPlaying       = true;
                StartCoroutine( UpdateAnim () );
            }
        }

        public void Stop ()
        {
            IsPlaying = false;
            StopAllCoroutines ();
            IsActive = false;
        }

        IEnumerator UpdateAnim ()
        {
            var max_cnt     = m_Sprites.Length;

            // Example: 10 sprites, m_PlayTime 1 and m_TimeScale 2 give 0.05 s per frame, so one
            // pass lasts half a second.
            var delay       = m_PlayTime / ( max_cnt * m_TimeScale );
            mSpriteRenderer.sprite  = m_Sprites[ mIndex ];

            while ( true )
            {
                yield return StartCoroutine( WaitForSeconds ( delay ) );

                mIndex++;

                // On a non-looping wrap, the loop breaks before assigning a sprite, so the last
                // frame stays visible until Stop hides the object, and mIndex is left at 0 for the
                // next play.
                if ( mIndex >= max_cnt )
                {
                    mIndex  = 0;

                    if ( !m_IsLoop )    break;
                }

                mSpriteRenderer.sprite  = m_Sprites[ mIndex ];
            }

            Stop ();
        }
    }
}
