/*
 * Moves a cannon ball straight up, one step per frame in a coroutine. Each frame it removes every
 * removable bubble it touches that sits at or above it and for which IsOverlap on the object layer
 * mask returns false. It stops after passing a fixed height, then resets and deactivates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 대포 볼.
/// </summary>
namespace SOLVITIX
{
	public class CannonBall : Bullet
	{
		/// <summary>
		/// 이동.
		/// </summary>
		/// <returns>The move.</returns>
		/// <param name="_spd">Spd.</param>
		public IEnumerator UpdateMove(float _spd)
		{
			IsActive = true;

			// The collision radius is three quarters of a bubble size, so a SIZE of 1 gives a
			// radius of 0.75.
			float bubble_size = Bubble.SIZE * 1.5f;
			float radius = bubble_size * 0.5f;
			int obj_layer = 1<<Game.OBJ_LAYER;

			List<Bubble> remove_list = new List<Bubble>();


			while(true)
			{
				yield return OBJ.EndOfFrame;

				float temp_spd = _spd * OBJ.FRAME_DELTA_TIME_FOR_SCALE;

				Vector3 self_pos = SELF.position;

				// 위치 갱신.
				remove_list.Clear();
				List<Bubble> bubble_list = Game.Instance.GetCollisionBubbleList(self_pos, radius, temp_spd);
				if(bubble_list.Count > 0)
				{
					for(int i=0; i<bubble_list.Count; ++i)
					{
						Bubble bubble = bubble_list[i];
						if(bubble.IsEnableRemove())
						{
							if (bubble.SELF.position.y >= self_pos.y)
							{
								bool is_front = false;
								bool is_back = false;
								if (bubble.IsOverlap(obj_layer, ref is_front, ref is_back) == false)
								{
									remove_list.Add(bubble);
								}
							}
						}
					}
				}

				bubble_list.Clear();
				bubble_list = null;



				// 폭발 연출.
				if(remove_list.Count > 0)
				{
					SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_MATCH, false);
					Game.Instance.RemoveBubbles(remove_list);
				}

				self_pos += Vector3.up * temp_spd;
				// Breaking before the position is written means the ball never shows above the
				// limit and is reset to zero instead.
				if(self_pos.y >= 5.4f)
				{
					remove_list = null;
					break;
				}

				SELF.position = self_pos;

			}

			POS = Vector3.zero;
			IsActive = false;


		}
	}
}
