/*
 * Marker for placing points in the editor. It runs in edit mode, hides itself at Awake in play
 * mode, shows its position as text in world units or screen pixels, and turns green when selected.
 */
using UnityEngine;

namespace SOLVITIX
{
    [ ExecuteInEditMode ]
    public class WayPoint : MonoBehaviour
    {
        public enum eDIS_TYPE
        {
            WORLD ,
            SCREEN ,
        }

        /// <summary>
        /// With 100 pixels per unit, GetScreenPos maps world (-3.6, 6.4) to (0, 0) and world (0, 0)
        /// to (360, 640), so screen y grows downward.
        /// </summary>
        const   float   SCREEN_CW   = 3.6f;
        const   float   SCREEN_CH   = 6.4f;

        [ SerializeField ]
        eDIS_TYPE       mDIS_TYPE;

        SpriteRenderer  mSpriteRenderer;
        TextMesh        mTextMesh;

        void Awake ()
        {
            mSpriteRenderer = GetComponent<SpriteRenderer>();
            mTextMesh       = GetComponentInChildren<TextMesh> ();
                
            if ( Application.isPlaying )
            {
                // The SpriteRenderer is on this object, so this deactivates the whole waypoint,
                // label included.
                mSpriteRenderer.gameObject.SetActive( false );
                mTextMesh.gameObject.SetActive( false );
            }
        }

        void OnDestroy ()
        {
            mSpriteRenderer = null;            
            mTextMesh       = null;
        }

        public  bool    IsSelect
        {
            set
            {
                if ( value )
                {
                    mSpriteRenderer.color   = Color.green;
                }
                else
                {
                    mSpriteRenderer.color   = Color.white;
                }
            }
        }

        public void     Display ( bool _isScreen )
        {
            if ( _isScreen )
            {
                Vector2 vec = GetScreenPos ( transform.position );
                // The int casts drop the fraction, so 359.9 shows as 359.
                mTextMesh.text  = string.Format ( "{0}, {1}" , ( int ) vec.x , ( int ) vec.y );
            }
            else
            {
                Vector2 vec = transform.position;
                // Shows two decimals, e.g. "1.25, -3.40".
                mTextMesh.text  = string.Format ( "{0:f2}, {1:f2}" , vec.x , vec.y );
            }
        }

        public void     SetVisibleText ( bool _b )
        {
            mTextMesh.gameObject.SetActive ( _b );
        }

        public static  Vector2     GetScreenPos ( Vector2 _pos )
        {
            float x    = ( SCREEN_CW + _pos.x ) * 100;
            float y    = ( SCREEN_CH - _pos.y  ) * 100;

            return new Vector2 ( x , y );
        }
    }
}
