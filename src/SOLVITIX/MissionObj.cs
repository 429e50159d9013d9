/*
 * One mission goal icon with an optional count label. Init activates the icon, picks a tk2d sprite
 * for the colour type and shows the label only for non-empty text. For CHAMELEON, BARRIER and IRON
 * it starts UpdateBubbleColor, which cycles the icon through Game.mMakeMarbleColors every two real
 * seconds. A colour type not listed keeps whatever sprite was already set.
 */
using System.Collections;
using UnityEngine;

namespace SOLVITIX
{
    public class MissionObj : OBJ
    {
        [SerializeField]
        tk2dSprite  mTk2dImg;
        [SerializeField]
        TextFont    mTextFont;

        public void     Init ( eCOLOR_TYPE _ecolor , string _value )
        {
            IsActive = true;
            
            // The checks run in order and stop at the first match; each colour type has a fixed
            // sprite name.
            if      ( _ecolor == eCOLOR_TYPE.RED )              mTk2dImg.SetSprite( "target_icon00" );
            else if ( _ecolor == eCOLOR_TYPE.YELLOW )           mTk2dImg.SetSprite( "target_icon01" );
            else if ( _ecolor == eCOLOR_TYPE.BLUE )             mTk2dImg.SetSprite( "target_icon02" );
            else if ( _ecolor == eCOLOR_TYPE.GREEN )            mTk2dImg.SetSprite( "target_icon03" );
            else if ( _ecolor == eCOLOR_TYPE.PURPLE )           mTk2dImg.SetSprite( "target_icon04" );
            
            else if ( _ecolor == eCOLOR_TYPE.RED_MAGIC )        mTk2dImg.SetSprite( "target_icon05" );
            else if ( _ecolor == eCOLOR_TYPE.YELLOW_MAGIC )     mTk2dImg.SetSprite( "target_icon06" );
            else if ( _ecolor == eCOLOR_TYPE.BLUE_MAGIC )       mTk2dImg.SetSprite( "target_icon07" );
            else if ( _ecolor == eCOLOR_TYPE.GREEN_MAGIC )      mTk2dImg.SetSprite( "target_icon08" );
            else if ( _ecolor == eCOLOR_TYPE.PURPLE_MAGIC )     mTk2dImg.SetSprite( "target_icon09" );
        
            else if ( _ecolor == eCOLOR_TYPE.BLACK )            mTk2dImg.SetSprite( "target_icon10" );
            else if ( _ecolor == eCOLOR_TYPE.FAIRY )            mTk2dImg.SetSprite( "target_goldengear00" );

            else if( _ecolor == eCOLOR_TYPE.CHAMELEON)          mTk2dImg.SetSprite( "target_icon18");
            else if( _ecolor == eCOLOR_TYPE.BARRIER)            mTk2dImg.SetSprite( "target_icon12");
            else if( _ecolor == eCOLOR_TYPE.IRON)               mTk2dImg.SetSprite( "target_icon23");
            else if( _ecolor == eCOLOR_TYPE.STONE)              mTk2dImg.SetSprite( "target_icon17" );

            // An empty value hides the label object instead of showing blank text.
            if ( !string.IsNullOrEmpty( _value ) )
            {
                mTextFont.gameObject.SetActive( true );
                mTextFont.TEXT  = _value;
            }
            else
            {
                mTextFont.gameObject.SetActive( false );                
            }

            // Cycling starts at colour index 0.
            if ( _ecolor == eCOLOR_TYPE.CHAMELEON || _ecolor == eCOLOR_TYPE.BARRIER || _ecolor == eCOLOR_TYPE.IRON) StartCoroutine( UpdateBubbleColor(0, _ecolor));
        }

        public void     SetValue ( string _value )
        {
            // Only updates the text; a label hidden by Init stays hidden.
            mTextFont.TEXT  = _value;
        }

        private     int     GetColorIndex ( eCOLOR_TYPE _ecolor )
        {
            // Subtracts 1 so an enum value of 1 maps to offset 0; for example, a value of 3 gives
            // 2.
            return ( int )_ecolor - 1;
        }

        /// <summary>
        /// Sprite names are built as a base number plus colour offset, e.g. a barrier with offset 2
        /// shows "target_icon14". _idx wraps at Game.MAX_MARBLE_COLOR, so Game.mMakeMarbleColors
        /// must hold at least that many entries.
        /// </summary>
        IEnumerator UpdateBubbleColor ( int _idx , eCOLOR_TYPE _ecolor)
        {
            while ( true )
            {
                if ( _ecolor == eCOLOR_TYPE.CHAMELEON )
                {
                    // With offset 0 this yields "target_icon18", the sprite Init sets for
                    // CHAMELEON.
                    mTk2dImg.SetSprite( "target_icon" + ( 18 + GetColorIndex( Game.mMakeMarbleColors[_idx] ) ) );
                }
                else if ( _ecolor == eCOLOR_TYPE.BARRIER )
                {
                    mTk2dImg.SetSprite( "target_icon" + ( 12 + GetColorIndex( Game.mMakeMarbleColors[_idx] ) ) );
                }
                else if(_ecolor == eCOLOR_TYPE.IRON)
                {
                    // With offset 0, base 23 yields the same sprite Init sets for IRON.
                    mTk2dImg.SetSprite( "target_icon" + ( 23 + GetColorIndex( Game.mMakeMarbleColors[_idx] ) ) );
                }

                // Real-time wait, so the cycling goes on when Time.timeScale is 0.
                yield return new WaitForSecondsRealtime( 2f );
                _idx++;

                if ( _idx >= Game.MAX_MARBLE_COLOR )
                {
                    _idx = 0;
                }
            }
        }
    }
}
