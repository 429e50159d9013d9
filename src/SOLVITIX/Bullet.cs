/*
 * A fired ball that, once colored and sized, climbs straight up in a coroutine and hits the
 * nearest bubble it can join, or leaves through the top of the screen. Each frame UpdateMove asks
 * Game for nearby bubbles and tests each one with IsCollisionBubble, which uses IsEnableInsert and
 * the overlap helpers. On a hit the bullet passes its color to the bubble's MGR for insertion. On
 * leaving the screen it resets combo and seriality and starts game processing. Either way it then
 * deactivates and runs the callback set by SetCallback.
 */
namespace SOLVITIX {
    using UnityEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class Bullet : OBJ {
		[SerializeField]
		private Transform				mGroup				= null;
		[SerializeField]
		private MeshFilter				mMeshFilter			= null;

		[SerializeField]
		private GameObject				mMagicIcon			= null;
		[SerializeField]
		private SpriteRenderer			mImgMagicIcon		= null;
		[SerializeField]
		private Animator				mAnimatorMagicBg	= null;
		[SerializeField]
		private SpriteRenderer			mImgMagicBg			= null;
		[SerializeField]
		private Animator				mAnimatorMagicEnable= null;
		[SerializeField]
		private SpriteRenderer			mImgMagicEnable		= null;

		[SerializeField]
		private GameObject				mRainbow			= null;

		private Action					mOnCallback			= null;

		private Camera					mMainCam			= null;

		private Mesh					mMesh				= null;
		private GameObject				mMagicBg			= null;
		private GameObject				mMagicEnable		= null;

		private Vector3					mVecDir				= Vector3.zero;
		/// <summary>
		/// OnInit replaces this default with the world position of the screen's top-right corner;
		/// UpdateMove reads only its y, as the exit line.
		/// </summary>
		private Vector2					mScreenMax			= new Vector2(3.6f, 6.4f);

		public eCOLOR_TYPE COLOR { get; private set; }

		/// <summary>
		/// Needs a main camera; reading MeshFilter.mesh gives this renderer its own mesh, so the UV
		/// writes in SetColor change only this bullet.
		/// </summary>
		protected override void OnInit() {
			base.OnInit();

			if( mHitColliderObjs == null )
				mHitColliderObjs = new Collider2D[10];

			if( mMeshFilter != null )
				mMesh				= mMeshFilter.mesh;

			mMainCam				= Camera.main;
			mScreenMax				= mMainCam.ScreenToWorldPoint( new Vector3( Screen.width, Screen.height ) );

			if( mAnimatorMagicBg != null )
				mMagicBg			= mAnimatorMagicBg.gameObject;
			if( mAnimatorMagicEnable != null )
				mMagicEnable		= mAnimatorMagicEnable.gameObject;
		}

		protected override void OnFree() {
			base.OnFree();

			mOnCallback				= null;

			mMainCam				= null;

			mMesh					= null;
			mMagicBg				= null;
			mMagicEnable			= null;
		}

		public void SetCallback( Action _callback ) {
			mOnCallback			= _callback;
		}

		public void SetSize( float _size ) {
			// For example, a _size twice SPHERE_SIZE gives the group a scale of 2.
			float scale			= ( _size / Bubble.SPHERE_SIZE );
			mGroup.localScale	= Vector3.one * scale;
		}

		public void SetColor( eCOLOR_TYPE _ecolor ) {
			COLOR				= _ecolor;

			if( mRainbow != null )
				mRainbow.SetActive( false );

			// NONE or below deactivates and returns early, so the magic visuals keep whatever
			// state they had.
			if( _ecolor <= eCOLOR_TYPE.NONE ) {
				IsActive		= false;
				return;
			} else {
				IsActive		= true;
				if( _ecolor == eCOLOR_TYPE.RAINBOW ) {
					if( mRainbow != null )
						mRainbow.SetActive( true );
				} else {
					if( mMesh != null ) {
						mMesh.uv			= Game.BUBBLE_UVS[_ecolor];
						// Only colors below MAGIC_TRIANGLE get the icon sprite and tint, and only
						// when a mesh was cached.
						if( _ecolor < eCOLOR_TYPE.MAGIC_TRIANGLE ) {
							mImgMagicIcon.sprite= Game.BUBBLE_MAGIC_ICONS[_ecolor];
							mImgMagicBg.color	= Game.GetBubbleColor( _ecolor );
							mImgMagicEnable.color	= Game.GetBubbleColor( _ecolor );
						}
					}
				}
			}

			// Every active color leaves the magic icon, background and enable effects hidden until
			// one of the Show/Start methods below turns them on.
			mMagicIcon.SetActive( false );
			mMagicBg.SetActive( false );
			mMagicEnable.SetActive( false );
		}
		public void ShowMagicIcon( bool _ani = true ) {
			if( Bubble.IsMagicColor( COLOR ) == false ) return;
			
			mMagicIcon.SetActive( true );
			// With _ani false, only the icon appears, without the background animation.
			if( _ani ) {
				mMagicBg.SetActive( true );
				mAnimatorMagicBg.SetInteger( "State", 1 );
			}
		}
		public void StartAnimMagicIcon() {
			if( Bubble.IsMagicColor( COLOR ) == false ) return;
			
			mMagicIcon.SetActive( true );
			mMagicBg.SetActive( true );
			mAnimatorMagicBg.Play( "ef_itemready01" );
			mAnimatorMagicBg.SetInteger( "State", 1 );
		}
		/// <summary>
		/// Unlike the two methods above, this runs for any color; Play with time 0 restarts the
		/// effect from its start.
		/// </summary>
		public void StartAnimMagicEnabled() {
			mMagicEnable.SetActive( true );
			mAnimatorMagicEnable.Play( "ef_itemready00", -1, 0 );
			mAnimatorMagicEnable.SetInteger( "State", 0 );
		}

		public void StartMove( Vector2 _dir, float _spd ) {
			mVecDir				= _dir;
			StartCoroutine( UpdateMove( _spd ) );
		}

		/// <summary>
		/// This only halts the movement: IsActive and the callback are handled at the end of
		/// UpdateMove, so they are skipped here.
		/// </summary>
		public void Stop() {
			StopAllCoroutines();
		}
		private IEnumerator UpdateMove( float _spd ) {
			float bubble_size		= Bubble.SIZE;
			float bubble_radius		= bubble_size * 0.5f;
			float col_radius		= Bubble.COLLIDER_SIZE * 0.5f;
			// Bit mask of one layer; for example, OBJ_LAYER 8 gives 256.
			int obj_layer			= ( 1 << Game.OBJ_LAYER );
			while( true ) {
				yield return EndOfFrame;

				bool isOverlapFront		= false;
				bool isOverlapBack		= false;
				Bubble obj				= null;

				// Distance moved this frame; it is also passed to the bubble query as the
				// look-ahead reach.
				float temp_spd				= _spd * FRAME_DELTA_TIME_FOR_SCALE;

				float prev_distance			= 0;
				Vector3 self_pos			= SELF.position;

				// Distance : bullet - Bubble
				List<Bubble> bubble_list	= Game.Instance.GetCollisionBubbleList( self_pos, col_radius, temp_spd );
				if( bubble_list.Count > 0 ) {
					Vector2 colPos			= Vector2.zero;

					for( int n = 0; n < bubble_list.Count; ++n ) {
						Bubble bubble			= bubble_list[ n ];
						Vector3 bubble_pos		= bubble.SELF.position;

						// Only bubbles with Z at or below 0 that sit at or above the bullet are
						// tested.
						if( bubble.Z <= 0 ) {
							if( bubble_pos.y >= self_pos.y ) {
								bool overlapForward	= false;
								bool overlapBack	= false;
								Vector2 tempColPos		= self_pos;
								// The test segment is the bullet's vertical column from one bubble
								// radius below to one above its center.
								if( IsCollisionBubble( bubble, bubble_radius, col_radius, obj_layer, self_pos.x, self_pos.y - bubble_radius, self_pos.y + bubble_radius, ref overlapForward, ref overlapBack, ref tempColPos ) ) {
									Vector2 dis			= self_pos - bubble_pos;
									float sqrDistance	= dis.sqrMagnitude;

									// The nearest bubble that qualifies wins, by squared distance;
									// for hits at 0.5 and 0.2, the 0.2 one is kept along with its
									// front/back flags and contact point.
									if( obj == null || sqrDistance < prev_distance ) {
										obj				= bubble;
										prev_distance	= sqrDistance;
										isOverlapFront	= overlapForward;
										isOverlapBack	= overlapBack;

										colPos			= tempColPos;
									}
								}
							}
						}
					}

					bubble_list.Clear();
					bubble_list			= null;

					// With no MGR, the bullet does not stop and keeps climbing.
					if( obj != null ) {
						if( obj.MGR != null ) {
							SndMgr.PlayEff( eSOUND_TYPE.FX_MARBLE_HIT );
							// The insert angle points from the hit bubble's center to the bullet's
							// x at the contact height.
							obj.MGR.InsertBubble( COLOR, obj, self_pos, Math.GetLookAt( obj.SELF.position, new Vector2( self_pos.x, colPos.y ) ), isOverlapFront, isOverlapBack );
							break;
						}
					}
				}

				// The step is applied after the collision test, so each frame's test uses the
				// position from before the move.
				self_pos			+= Vector3.up * temp_spd;
				if( self_pos.y >= mScreenMax.y ) {
					Game.Instance.SetCombo( 0 );
					Game.Instance.SetSeriality( 0 );
					Game.Instance.StartProcess();
					break;
				}

				// Skipped on both breaks, so on a hit the bullet stays where it made contact.
				SELF.position		= self_pos;
			}

			IsActive				= false;
			if( mOnCallback != null )
				mOnCallback();
		}

		/// <summary>
		/// True only when the four points one radius up, down, left and right of _pos all lie
		/// inside colliders found by a circle query of that radius; at most 10 colliders fit in the
		/// shared buffer.
		/// </summary>
		public bool IsOverlap( Vector2 _pos, int _layer ) {
			float bubble_radius		= Bubble.SIZE * 0.5f;
			Vector2 pos				= _pos;

			Vector2 up				= pos + Vector2.up * bubble_radius;
			Vector2 down			= pos + Vector2.down * bubble_radius;
			Vector2 left			= pos + Vector2.left * bubble_radius;
			Vector2 right			= pos + Vector2.right * bubble_radius;

			bool overlapUp			= false;
			bool overlapDown		= false;
			bool overlapLeft		= false;
			bool overlapRight		= false;

			int count				= Physics2D.OverlapCircleNonAlloc( pos, bubble_radius, mHitColliderObjs, _layer );
			if( count > 0 ) {
				for( int n = 0; n < count; ++n ) {
					if( overlapUp == false && mHitColliderObjs[n].OverlapPoint( up ) ) {
						overlapUp		= true;
					}
					if( overlapDown == false && mHitColliderObjs[n].OverlapPoint( down ) ) {
						overlapDown		= true;
					}
					if( overlapLeft == false && mHitColliderObjs[n].OverlapPoint( left ) ) {
						overlapLeft		= true;
					}
					if( overlapRight == false && mHitColliderObjs[n].OverlapPoint( right ) ) {
						overlapRight	= true;
					}

					if( overlapUp && overlapDown && overlapLeft && overlapRight ) return true;
				}
			}
			return false;
		}
		/// <summary>
		/// True when any collider on the layer covers the point; it relies on an earlier OnInit
		/// having created the shared buffer.
		/// </summary>
		public static bool IsOverlapPoint( Vector2 _pos, int _layer ) {
			return ( Physics2D.OverlapPointNonAlloc( _pos, mHitColliderObjs, _layer ) > 0 );
		}

		/// <summary>
		/// If the bubble's DIR is NONE, the next direction counted from RIGHT is used. An angle
		/// over 90 degrees to _forceDir counts as the back side and is blocked by _isBack;
		/// otherwise it is the front, blocked by _isFront. For example, down against up is 180, the
		/// back side.
		/// </summary>
		private static bool IsEnableInsert( Bubble _bubble, Vector2 _forceDir, bool _isFront, bool _isBack ) {
			Vector2 dir			= Vector2.down;
			if( _bubble.DIR == (int)eBUBBLE_DIR.NONE )
				dir				= _bubble.GetNextDir( (int)eBUBBLE_DIR.RIGHT );
			else
				dir				= _bubble.GetNextDir( _bubble.DIR );
			
			float angle			= Vector2.Angle( dir, _forceDir );
			if( angle > 90 ) {
				if( _isBack ) return false;
			} else {
				if( _isFront ) return false;
			}

			return true;
		}
		public static bool IsCollisionBubble( Bubble _bubble, float _bubbleRadius, float _colRadius, int _objLayer, float _x, float _sy, float _ey, ref bool _isFront, ref bool _isBack, ref Vector2 _colPos ) {
			bool isOverlap		= _bubble.IsOverlap( _objLayer, ref _isFront, ref _isBack );
			// A bubble whose own IsOverlap reports true is rejected outright.
			if( isOverlap == false ) {
				Vector3 pos		= _bubble.SELF.position;

				float absDis	= Math.Abs( pos.x - _x );
				// For example, radii 0.5 and 0.4 with centers 1.0 apart horizontally give 1.0 >
				// 0.9, a miss.
				if( absDis > _bubbleRadius + _colRadius ) return false;

				Vector2 pos1				= Vector2.zero;
				Vector2 pos2				= Vector2.zero;
				int cnt				= Math.CircleLineIntersection( pos.x, pos.y, _bubbleRadius, _x, _sy, _x, _ey, ref pos1, ref pos2 );
				if( cnt == 1 ) {
					_colPos		= pos1;
					if( !IsOverlapPoint( _colPos, _objLayer ) ) {
						if( IsEnableInsert( _bubble, Math.GetLookAt( pos, new Vector2( _x, _colPos.y ) ), _isFront, _isBack ) ) {
							return true;
						}
					}
				} else if( cnt == 2 ) {
					// Of two crossings the lower one is taken, since an upward-moving bullet meets
					// it first.
					_colPos		= pos1.y < pos2.y ? pos1 : pos2;
					if( !IsOverlapPoint( _colPos, _objLayer ) ) {
						if( IsEnableInsert( _bubble, Math.GetLookAt( pos, new Vector2( _x, _colPos.y ) ), _isFront, _isBack ) ) {
							return true;
						}
					}
				} else {
					// The center column missed the circle, so the bullet edge nearer the bubble is
					// tried. For example, _x 0, radius 0.4 and bubble x 0.8 pick x2 = 0.4. The
					// look-at still aims at column _x.
					float x1	= _x - _colRadius;
					float x2	= _x + _colRadius;
					if( Math.Abs( pos.x - x1 ) < Math.Abs( pos.x - x2 ) ) {
						cnt				= Math.CircleLineIntersection( pos.x, pos.y, _bubbleRadius, x1, _sy, x1, _ey, ref pos1, ref pos2 );
						if( cnt == 1 ) {
							_colPos		= pos1;
							if( !IsOverlapPoint( _colPos, _objLayer ) ) {
								if( IsEnableInsert( _bubble, Math.GetLookAt( pos, new Vector2( _x, _colPos.y ) ), _isFront, _isBack ) ) {
									return true;
								}
							}
						} else if( cnt == 2 ) {
							_colPos		= pos1.y < pos2.y ? pos1 : pos2;
							if( !IsOverlapPoint( _colPos, _objLayer ) ) {
								if( IsEnableInsert( _bubble, Math.GetLookAt( pos, new Vector2( _x, _colPos.y ) ), _isFront, _isBack ) ) {
									return true;
								}
							}
						}
					} else {
						cnt				= Math.CircleLineIntersection( pos.x, pos.y, _bubbleRadius, x2, _sy, x2, _ey, ref pos1, ref pos2 );
						if( cnt == 1 ) {
							_colPos		= pos1;
							if( !IsOverlapPoint( _colPos, _objLayer ) ) {
								if( IsEnableInsert( _bubble, Math.GetLookAt( pos, new Vector2( _x, _colPos.y ) ), _isFront, _isBack ) ) {
									return true;
								}
							}
						} else if( cnt == 2 ) {
							_colPos		= pos1.y < pos2.y ? pos1 : pos2;
							if( !IsOverlapPoint( _colPos, _objLayer ) ) {
								if( IsEnableInsert( _bubble, Math.GetLookAt( pos, new Vector2( _x, _colPos.y ) ), _isFront, _isBack ) ) {
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Shared by every Bullet and the static checks; the first OnInit creates it and it is kept,
		/// since freeing one Bullet must not take it from the others.
		/// </summary>
		protected static Collider2D[] mHitColliderObjs		= null;
	}
}
