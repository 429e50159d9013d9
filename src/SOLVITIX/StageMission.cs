/*
 * Mission banner shown at stage start. Show resets its flags, hides every reused icon and lays out
 * the goals. It then slides the panel up to rest, waits one second and slides it away, setting
 * IsFinish once hidden, or at once for an empty list. Icons are children of the prefab's parent,
 * cloned on demand; mGroups[0] holds the icons and mGroups[1] the score line. OnClick skips the
 * wait by jumping to the hide slide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SOLVITIX
{
    public class StageMission : OBJ
    {
        /// <summary>
        /// Spacing between plain goal icons.
        /// </summary>
        private const float OFFSET_X = 1.5f;
        /// <summary>
        /// Extra distance added beyond the screen-derived offset when sliding in and out.
        /// </summary>
        private const float HEIGHT = 2.5f;

        [SerializeField]
        Transform   mPanel;

        [SerializeField]
        GameObject[]    mGroups;

        [SerializeField]
        Transform   mBubbleTargetPrefab;

        [SerializeField]
        Transform   mImgScore;

        [SerializeField]
        TextFont    mTextScore;

        /// <summary>
        /// Set by OnClick and when hiding completes, so a second click is ignored.
        /// </summary>
        bool        IsNext;

        public bool     IsFinish { get; private set; }

        protected override void OnInit ()
        {
            base.OnInit ();

            IsActive    = false;
        }

        /// <summary>
        /// Adds at most one clone per call, so _idx may be at most the current child count; a
        /// reused child is reactivated and returned as is.
        /// </summary>
        MissionObj      GetMissionObj ( int _idx )
        {
            Transform Parent    = mBubbleTargetPrefab.parent;

            if ( _idx >= Parent.childCount )
            {
                Transform obj_child = Instantiate<Transform>( mBubbleTargetPrefab );
                obj_child.SetParent( mBubbleTargetPrefab.parent );
                obj_child.localScale    = Vector3.one;
                obj_child.localPosition = Vector3.zero;
                obj_child.SetAsLastSibling ();
            }

            Transform child       = Parent.GetChild( _idx );
            child.gameObject.SetActive( true );

            return child.GetComponent<MissionObj> ();
        }

        public IEnumerator      Show ( List<MissionData> _list )
        {
            IsNext      = false;
            IsFinish    = false;

            // With no goals, the flags are set at once so anything waiting on IsFinish moves on.
            if ( _list == null || _list.Count <= 0 )
            {
                IsNext      = true;
                IsFinish    = true;
                IsActive    = false;
                yield break;
            }

            IsActive    = true;
            
            mGroups[ 0 ].SetActive( false );
            mGroups[ 1 ].SetActive( false );

            Transform obj_parent    = mBubbleTargetPrefab.parent;

            for ( int i = 0 ; i < obj_parent.childCount ; i++ )
            {
                obj_parent.GetChild( i ).gameObject.SetActive( false );
            }

            Vector3 pos     = mPanel.localPosition;
            // Parks the panel below the screen before layout; UpdateShow then sets its own start
            // height.
            pos.y           = -( Screen.height * 0.5f ) - HEIGHT;

            mPanel.localPosition    = pos;

            // Centres plain goals: with 3 goals sx is -1.5, so with OFFSET_X 1.5 the icons sit at
            // -1.5, 0 and 1.5.
            float sx    = ( _list.Count - 1 ) * - 0.75f;
            MissionObj obj_target   = null;

            for ( int i = 0 ; i < _list.Count ; i++ )
            {
                MissionData data    = _list[ i ];

                // A score goal or a special-block goal (RAINBOW and up, as Game.InitMission reads it)
                // ends the loop, so later entries are not shown.
                if ( data.type == eMISSION_TYPE.SCORE ) 
                {
                    mGroups[ 1 ].SetActive( true );

                    // "#,#" groups digits, e.g. 12000 as "12,000", and formats 0 as an empty
                    // string.
                    mTextScore.TEXT         = data.param.ToString( "#,#" );
                    pos                     = mImgScore.localPosition;
                    // Centres the score line: the image sits half the text width left of centre,
                    // and the text is placed 0.45 to the image's right.
                    pos.x                   = -( mTextScore.WIDTH * 0.5f );
                    mImgScore.localPosition = pos;

                    pos             = mTextScore.POS;
                    pos.x           = mImgScore.localPosition.x + 0.45f;
                    mTextScore.POS  = pos;
                    break;
                }
                else if ( data.type >= eMISSION_TYPE.RAINBOW )
                {
                    mGroups[ 0 ].SetActive( true );
                    
                    obj_target          = GetMissionObj ( i );
                    obj_target.IsActive = true;
                    obj_target.POS      = Vector3.zero;
                    obj_target.Init ( MissionData.GetColor ( data.type ) , string.Format( "x{0:#,#}" , data.param ) );
                    break;
                }
                else if ( data.type == eMISSION_TYPE.MARBLE )
                {
                    mGroups[ 0 ].SetActive( true );

                    int nMarbleColorMaxCnt    = Game.MAX_MARBLE_COLOR;
                    // Example with 4 colours: sx is -1.125 and the icons sit at -1.125, -0.375,
                    // 0.375 and 1.125, 0.75 apart; only the last icon shows the count.
                    sx          = ( nMarbleColorMaxCnt - 1 ) * - 0.375f;

                    for ( int j = 0 ; j < nMarbleColorMaxCnt ; j++ )
                    {
                        obj_target          = GetMissionObj ( j );
                        obj_target.IsActive = true;
                        obj_target.POS      = new Vector3( sx + 0.75f * j , 0 , 0 );

                        if ( j < nMarbleColorMaxCnt - 1 )
                        {
                            obj_target.Init ( Game.mMakeMarbleColors[ j ] , string.Empty );
                        }
                        else
                        {
                            obj_target.Init( Game.mMakeMarbleColors[ j ] , string.Format( "x{0:#,#}" , data.param ) );
                        }
                    }
                } 
                else if ( data.type == eMISSION_TYPE.MARBLE_MAGIC )
                {
                    mGroups[ 0 ].SetActive( true );

                    int MarbleColorMaxCnt = Game.MAX_MARBLE_COLOR;
                    sx          = ( MarbleColorMaxCnt - 1 ) * - 0.375f;

                    for ( int j = 0 ; j < MarbleColorMaxCnt ; j++ )
                    {
                        obj_target          = GetMissionObj ( j );
                        obj_target.IsActive = true;
                        obj_target.POS      = new Vector3( sx + 0.75f * j , 0 , 0 );

                        if ( j < MarbleColorMaxCnt - 1 )
                        {
                            // Same layout as MARBLE, but each colour value is shifted by 10 enum
                            // steps before Init picks its sprite.
                            obj_target.Init ( Game.mMakeMarbleColors[ j ]  + 10 , string.Empty );
                        }
                        else
                        {
                            obj_target.Init( Game.mMakeMarbleColors[ j ] + 10 , string.Format( "x{0:#,#}" , data.param ) );
                        }
                    }
                }
                else
                {
                    mGroups[ 0 ].SetActive( true );

                    obj_target          = GetMissionObj ( i );
                    obj_target.IsActive = true;
                    obj_target.POS      = new Vector3( sx + OFFSET_X * i , 0 , 0 );
                    obj_target.Init ( MissionData.GetColor ( data.type ) , string.Format( "x{0:#,#}" , data.param ) );
                }
            }
            
            // Runs in order: slide in, hold for one second, slide out.
            yield return StartCoroutine( UpdateShow () );
            yield return StartCoroutine( WaitForSeconds ( 1 ) );
            yield return StartCoroutine( UpdateHide () );
        }

        IEnumerator     UpdateShow ()
        {
            // Starts below rest by half the screen height times 0.01 plus HEIGHT; for example,
            // 1280 pixels give 6.4 + 2.5 = 8.9.
            float sy    = -( Screen.height * 0.005f ) - HEIGHT;
            Vector3 pos = mPanel.localPosition;
            pos.y       = sy;
            mPanel.localPosition    = pos;
            
            float t     = 0;
            float max_t = 0.2f;

            while ( t < max_t )
            {
                yield return EndOfFrame;
                // t is added after the lerp, so the first frame stays at sy, and the final
                // position is snapped to zero below.
                pos.y                   = Mathf.Lerp ( sy , 0 , t / max_t );
                mPanel.localPosition    = pos;

                t   += FRAME_DELTA_TIME;
            }

            // Also resets x and z to 0.
            mPanel.localPosition    = Vector3.zero;
        }

        IEnumerator     UpdateHide ()
        {
            // Starts from the panel's current height, so a hide triggered mid-slide by OnClick
            // carries on from there. The object is deactivated afterwards, so falling short of ey
            // on the last step is never seen.
            float ey    = Screen.height * 0.005f + HEIGHT;

            Vector3 pos = mPanel.localPosition;
            float sy    = pos.y;

            float t     = 0;
            float max_t = 0.1f;

            while ( t < max_t )
            {
                yield return EndOfFrame;
                pos.y                   = Mathf.Lerp ( sy , ey , t / max_t );
                mPanel.localPosition    = pos;

                t   += FRAME_DELTA_TIME;
            }

            IsActive    = false;
            IsNext      = true;
            IsFinish    = true;
        }

        public void     OnClick ()
        {
            if ( IsNext )
                return;

            IsNext  = true;

            // Stops the running slide or the one-second wait before sliding out.
            StopAllCoroutines ();
            StartCoroutine( UpdateHide () );
        }
    }
}
