/*
 * Drives the player's launcher: each frame it reads mouse or touch input, moves the cannon
 * sideways, fires the loaded bubble, swaps it with the next one and runs the three items.
 * mColorLists is the shared ammunition queue. Index 0 is the loaded bullet and index 1 the next
 * one. ResetBullet, AddGauge, AddMagicColor, SetBomb and firing insert into it or remove from it,
 * and ResetBulletColor then repaints both bullets from it. ITEM_STATE gates input: while it is not
 * NONE, swapping and opening the item buttons are refused, and releases go to the lock-on or bomb
 * logic instead. Start must run before Update, because it measures the screen edges and the
 * bullet's resting height that the input checks use.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Magic;

namespace SOLVITIX
{
    public class Cannon : OBJ
    {
        /// <summary>
        /// Which item is armed. NONE means normal shooting. LOCKON waits for a tap on a bubble.
        /// BOMB keeps a NONE placeholder at the head of the colour queue until it is released.
        /// METEO lasts until PlayAnimMeteo finishes.
        /// </summary>
        public enum eITEM_STATE : byte
        {
            NONE,
            LOCKON,
            BOMB,
            METEO,
        }
        Cannon.eITEM_STATE ITEM_STATE;

        /// <summary>
        /// Minimum vertical travel, in world units, between press and release for a release to
        /// count as a swipe. An upward swipe swaps the bullets and a downward one opens the item
        /// buttons.
        /// </summary>
        const float LIMIT_DRAG_LEN = 0.5f;
        /// <summary>
        /// Horizontal spacing of the item buttons inside their wing. Button i sits at -0.85 + 0.85
        /// * i, so three buttons land at -0.85, 0 and 0.85.
        /// </summary>
        const float ITEM_BUTTON_OFFSET_X = 0.85f;

        /// <summary>
        /// Wing image widths for the closed and open states, and the local x an open wing moves to.
        /// ShowWing mirrors that x by the side sign.
        /// </summary>
        const float WING_MIN_LEN = 100f;
        const float WING_MAX_LEN = 360f;
        const float WING_XPOS_END = 2.6f;

        [SerializeField] UnityEngine.Camera mCam = null;
        [SerializeField] GameObject mGuideLineGroup = null;
        [SerializeField] UnityEngine.SpriteRenderer[] mSpriteGuideLines = null;
        [SerializeField] UnityEngine.Sprite[] mSpriteGuidePoints = null;
        [SerializeField] UnityEngine.Transform mGuidePointGroup = null;
        /// <summary>
        /// Two guide-point renderers: slot 0 gets sprite a and slot 1 gets sprite a+1 in
        /// UpdateGuidePoint.
        /// </summary>
        [SerializeField] UnityEngine.SpriteRenderer[] mRendererGuidePoints = null;
        [SerializeField] GameObject[] mGuidePoints = null;

        [Space]
        [SerializeField] tk2dClippedSprite mGauge = null;
        /// <summary>
        /// Parent that the loaded bullet returns to after each shot or reset.
        /// </summary>
        [SerializeField] Transform mBulletParent = null;
        [SerializeField] Bullet mBullet = null;
        [SerializeField] Bullet mNextBullet = null;
        [SerializeField] Transform[] mArm = null;
        [SerializeField] Transform[] mWing = null;
        [SerializeField] tk2dSlicedSprite[] mWingImg = null;
        /// <summary>
        /// Index 0 is the left wing's group and index 1 the right one's, matching the index
        /// ShowWing chooses.
        /// </summary>
        [SerializeField] Transform[] mItemGroup = null;
        [SerializeField] ItemButton[] mItemButtons = null;

        [Space]
        [SerializeField] AnimUnity mAnimLockon = null;
        [SerializeField] CannonBall mBombObj = null;

        /// <summary>
        /// World position of the last press, or of the last point inside the fire box while
        /// dragging. Swipe distances on release are measured from it.
        /// </summary>
        private Vector2 mClickPos = Vector2.zero;
        private bool IsPressed = false;
        /// <summary>
        /// Set only when a press lands within 0.9 units of the cannon. Dragging the cannon and
        /// firing both depend on it.
        /// </summary>
        private bool IsPressedInRect = false;

        /// <summary>
        /// Ammunition queue; ResetBulletColor needs at least two entries. Besides normal colours it
        /// can hold RAINBOW from the gauge, magic colours from AddMagicColor and a NONE placeholder
        /// while a bomb is armed.
        /// </summary>
        private List<eCOLOR_TYPE> mColorLists = new List<eCOLOR_TYPE>();
        /// <summary>
        /// Set at launch and cleared by ResetBullet. While it is set, a second shot is refused and
        /// AddMagicColor defers its repaint.
        /// </summary>
        private bool IsShoot = false;
        
        /// <summary>
        /// While true, Update ignores all other input, so a tap can only close the buttons.
        /// </summary>
        public bool IsShowItemButton = false;

        public bool IsLock { get; set; }

        /// <summary>
        /// Half of Bubble.SIZE, set in Start. It keeps the cannon's centre that far inside the
        /// screen edges.
        /// </summary>
        private float mCW;
        private float CURR_GAUGE { get; set; }
        
        /// <summary>
        /// Current guide-line opacity, pulsed between 0.6 and about 0.2 in Update.
        /// </summary>
        private float mGuideLineAlpha = 0.6f;

        /// <summary>
        /// Handle of the running auto-hide timer. It is kept so the timer can be stopped before a
        /// new one starts or when the buttons close.
        /// </summary>
        Coroutine mItemButtonHideCoroutine = null;

        /// <summary>
        /// Defaults only: Start replaces both with the camera's world-space corners.
        /// </summary>
        private Vector2 mScreenMin = new Vector2(-3.6f, -6.4f);
        private Vector2 mScreenMax = new Vector2(+3.6f, +6.4f);

        /// <summary>
        /// Creation particle attached to the loaded bullet. ResetBulletColor stops it before each
        /// repaint, so at most one is kept.
        /// </summary>
        AnimParticle mAnimParticle = null;

        /// <summary>
        /// Colour of the last fired bubble. GetRandomColor counts it as part of the current run.
        /// </summary>
        eCOLOR_TYPE mShotColor;

        /// <summary>
        /// World y of the loaded bullet, recorded in Start. Presses above it are aiming taps for
        /// lock-on or closing taps for the item buttons; presses below it control the cannon.
        /// </summary>
        private float BulletY;

        /// <summary>
        /// Position of the third item button, which InitItemButton binds to item type 3.
        /// </summary>
        public Vector3 TutorialItemButtonPos { get { return mItemButtons[2].SELF.position; } }

        /// <summary>
        /// True from the moment an item is taken until its effect ends: the lock-on callback, the
        /// bomb's landing or the end of the meteor loop.
        /// </summary>
        public bool IsItemUsing {get; private set; }

        void Start()
        {
            // Screen corners in world space. They are used to clamp the cannon and as the default
            // end of the guide line.
            mScreenMin = mCam.ScreenToWorldPoint(Vector3.zero);
            mScreenMax = mCam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

            this.mCW = Bubble.SIZE * 0.5f;
            BulletY = mBullet.SELF.position.y;

            this.Clear();
            SetVisibleGamma(false);

            this.mBullet.SetSize(Bubble.SIZE);
            // Registers ResetBullet as the bullet's callback, so the bullet itself triggers the
            // reload and the queue refill.
            this.mBullet.SetCallback(() =>
                                     {
                this.ResetBullet();
            });

            // Runs after Clear, so the buttons start hidden and the time scale is back to 1.
            InitItemButton();
        }

        protected override void OnFree()
        {
            base.OnFree();

            if (this.mColorLists != null)
            {
                this.mColorLists.Clear();
            }
            // The queue is dropped here, so Clear, ResetBullet or any other use of the queue after
            // OnFree would fail. The cannon must not be reused once it is freed.
            this.mColorLists = null;

            this.mItemButtonHideCoroutine = null;
            this.mAnimParticle = null;
        }

        public void InitPos()
        {
            // Puts the cannon back at x = 0 with no item armed, an empty gauge and the item
            // buttons closed. The shoot animation leaves the arms open until the next ResetBullet
            // closes them.
            this.SetVisibleGamma(false);
            this.X = 0;
            ITEM_STATE = Cannon.eITEM_STATE.NONE;
            ResetGauge();
            HideItemButton();
            StartCoroutine(this.PlayAnimArmShoot());
        }

        public void Clear()
        {
            // Returns the cannon to an unloaded idle state: no bullets showing, empty queue, empty
            // gauge, no press in progress and no pending auto-hide timer. ResetBullet must follow
            // before the cannon can fire again.
            this.SELF.localRotation = Quaternion.identity;

            this.IsItemUsing = false;

            Game.Instance.SetVisibleItemInfoText(false);
            this.mAnimLockon.Stop();
            this.mBombObj.IsActive = false;
            this.CURR_GAUGE = 0;

            this.mColorLists.Clear();

            this.IsPressed = false;
            this.IsPressedInRect = false;
            this.IsShoot = false;

            // A fired bullet sits under the game root, so it is parented back under the cannon
            // first.
            this.mBullet.SELF.SetParent(this.mBulletParent);
            this.mBullet.IsActive = false;
            this.mNextBullet.IsActive = false;
            this.mGuideLineGroup.SetActive(false);

            // A clip height of 0 hides the whole gauge; AddGauge raises it as a fraction of full.
            this.mGauge.ClipRect = new Rect(0, 0, 1, 0);

            if (mItemButtonHideCoroutine != null)
            {
                StopCoroutine(mItemButtonHideCoroutine);
            }
            mItemButtonHideCoroutine = null;
        }

        public void ResetBullet(eCOLOR_TYPE _tutorial = eCOLOR_TYPE.NONE)
        {
            // Reloads after a shot: the bullet comes back under the cannon at its local origin,
            // both bullets show and the queue is topped up to two entries. A tutorial colour is
            // forced into slot 0 only when the queue was short. With tutorial colour A, an empty
            // queue becomes [A, random] and [B] becomes [A, random]. A queue that already holds
            // two entries keeps them and ignores the tutorial colour.
            this.IsShoot = false;

            this.SELF.localRotation = Quaternion.identity;

            this.mBullet.SELF.SetParent(this.mBulletParent);
            this.mBullet.IsActive = true;
            this.mBullet.POS = new Vector3(0, 0, 0);

            this.mNextBullet.IsActive = true;

            if (this.mColorLists.Count < 2)
            {
                if (_tutorial != eCOLOR_TYPE.NONE)
                {
                    if (mColorLists.Count <= 0)
                    {
                        mColorLists.Add(_tutorial);
                    }
                    else
                    {
                        mColorLists[0] = _tutorial;
                    }
                }

                int cnt = 2 - this.mColorLists.Count;
                for (int i = 0; i < cnt; ++i)
                {
                    this.mColorLists.Add(GetRandomColor());
                }
            }
            ResetBulletColor();

            // Closes the arms that the shoot animation opened.
            this.StartCoroutine(this.PlayAnimArmClose());
        }

        private eCOLOR_TYPE GetRandomColor()
        {
            // Draws a colour that is present on the board while limiting runs; with an empty queue
            // any draw is accepted. Otherwise cnt counts the entries at the tail of the queue that
            // equal the draw, stopping at the first different one, plus one if the draw equals the
            // last shot colour. A draw is rejected while cnt reaches sameColorNum. Example with
            // sameColorNum 2 and queue [A]: drawing A gives cnt 1 and is accepted if the last shot
            // was B, but gives cnt 2 and is rejected if the last shot was A.
            if (mColorLists.Count <= 0)
            {
                return Game.Instance.GetExistRandomColor();
            }

            int sameColorNum = Game.BALANCE_DATA.LAUNCHER_SAME_MARBLE;
            if (Game.TutorialType == eTUTORIAL_TYPE.SWAP_BULLET)
            {
                // A draw equal to the tail colour or to the last shot is rejected here. This keeps
                // the two bullets different whenever the board offers another colour.
                sameColorNum = 1;
            }

            int end = mColorLists.Count - 1;
            eCOLOR_TYPE src;
            int cnt;
            // When the track holds only the rejected colour, every draw is rejected; the hundredth
            // draw is taken as it is.
            int tries = 0;
            do
            {
                src = Game.Instance.GetExistRandomColor();
                cnt = mShotColor == src ? 1 : 0;
                
                for (int i = end; i >= 0; --i)
                {
                    if (src == mColorLists[i])
                    {
                        cnt++;
                    }
                    else
                    {
                        break;
                    }
                }
            } while (cnt >= sameColorNum && ++tries < 100);

            return src;
        }

        // Update is called once per frame
        void Update()
        {
            // Input is handled only while the game runs and, during a tutorial, only at a step
            // strictly between 0 and 2. Otherwise nothing below runs, including the guide-line
            // updates.
            if (!this.enabled || Game.IsGameOver || Game.IsStageClear || (Game.TutorialType != eTUTORIAL_TYPE.NONE && (Game.TutorialStep <= 0 || Game.TutorialStep >= 2)))
            {
                return;
            }

            Vector2 mp = mCam.ScreenToWorldPoint(Input.mousePosition);

            if (IsShowItemButton)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Outside tutorials, a tap above the bullet line closes the buttons; taps
                    // below it, and every tap while lock-on is armed, leave them open. The return
                    // keeps the press from also starting a drag or a shot.
                    if (Game.TutorialType == eTUTORIAL_TYPE.NONE && mp.y > BulletY && ITEM_STATE != Cannon.eITEM_STATE.LOCKON)
                    {
                        HideItemButton();
                    }
                }
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                // IsPressed is set before any filter below. A press above the bullet line can
                // therefore still be read as a swipe when it is released.
                this.IsPressed = true;
                this.mClickPos = mp;

                if (Game.TutorialType == eTUTORIAL_TYPE.NONE || Game.TutorialType == eTUTORIAL_TYPE.ITEM)
                {
                    // With lock-on armed, a press above the bullet line aims it. Any press in this
                    // mode returns from Update for this frame.
                    if (ITEM_STATE == Cannon.eITEM_STATE.LOCKON)
                    {
                        if (mp.y > BulletY)
                        {
                            PlayAnimLockon(mp);
                        }
                        return;
                    }
                }

                if (mp.y > BulletY)
                {
                    return;
                }

                // The press zone is a circle of radius 0.9 around a point 0.1 above the cannon.
                // Comparing the squared length with 0.81 avoids a square root. Example: a press
                // 0.8 left of and 0.3 below that point gives 0.64 + 0.09 = 0.73, which is inside.
                Vector2 center = SELF.position + Vector3.up * 0.1f;

                Vector2 delta = mp - center;
                float len = delta.sqrMagnitude;

                if (len <= 0.9f * 0.9f)
                {
                    this.IsPressedInRect = true;
                }

                // The guide line appears only while a bullet is loaded.
                if (this.mBullet.IsActive)
                {
                    this.mGuideLineGroup.SetActive(true);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // While locked, a release only clears the press state, so no shot, swap or item
                // menu can start.
                if(IsLock)
                {
                    this.mClickPos = mp;
                    this.IsPressed = false;
                    this.IsPressedInRect = false;
                    return;
                }

                if (this.IsPressedInRect)
                {
                    // After a press on the cannon, releasing inside the fire box fires. Releasing
                    // outside it is read as a swipe with the same thresholds used for presses
                    // elsewhere.
                    if (ITEM_STATE == Cannon.eITEM_STATE.NONE)
                    {
                        if (Math.IsInRect(mp.x, mp.y,
                                          SELF.position.x - 1f,
                                          SELF.position.y - 1f + 0.26f,
                                          2f, 2f))
                        {
                            // The swap and item tutorials never fire here, and IsShoot blocks a
                            // second shot until ResetBullet reloads.
                            if (!(Game.TutorialType == eTUTORIAL_TYPE.SWAP_BULLET || Game.TutorialType == eTUTORIAL_TYPE.ITEM) && !IsShoot && this.mBullet.IsActive)
                            {
                                IsShoot = true;
                                // Firing the gauge's rainbow bullet empties the gauge again.
                                if (mColorLists[0] == eCOLOR_TYPE.RAINBOW)
                                {
                                    ResetGauge();
                                }
                                // The head leaves the queue at launch, so the queue holds one
                                // entry until ResetBullet refills it. mShotColor keeps the removed
                                // colour for GetRandomColor.
                                mShotColor = mColorLists[0];
								mColorLists.RemoveAt(0);
								
                                this.mBullet.enabled = true;
                                // Parented to the game root so that the flying bullet no longer
                                // follows the cannon's movement.
                                this.mBullet.SELF.SetParent(Game.Instance.SELF);
                                this.mBullet.StartMove(Vector2.up, Game.BALANCE_DATA.MARBLE_SHOT_SPD);
                                this.mGuideLineGroup.SetActive(false);

                                Game.Instance.IsGearAnim = true;
                                Game.Instance.SetSeriality(0);

                                // 애니메이션
                                this.StartCoroutine(this.PlayAnimArmShoot());

                                // The first shot in a tutorial closes its prompt, fixes the marble
                                // colours and starts the play clock.
                                if (Game.TutorialType != eTUTORIAL_TYPE.NONE)
                                {
                                    Game.Instance.HideTutorial();
                                    Game.Instance.TutorialMarbleColorFixed();
                                    Game.Instance.StartPlayTimeClock();
                                }
                                SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_FIRE);
                            }
                        }
                        else if (mp.y > mClickPos.y + LIMIT_DRAG_LEN)
                        {
                            SwapBulletColor();
                        }
                        else if (mp.y < mClickPos.y - LIMIT_DRAG_LEN)
                        {
                            ShowItemButton();
                        }
                    }
                    // The bomb fires once: its placeholder leaves the queue when it does.
                    else if (ITEM_STATE == Cannon.eITEM_STATE.BOMB && mColorLists[0] == eCOLOR_TYPE.NONE)
                    {
                        // Only a release that began on the cannon can fire the bomb. The release
                        // position is not checked against the fire box.
                        StartCoroutine(ShotBomb());
                    }
                }
                else if (this.IsPressed && ITEM_STATE != Cannon.eITEM_STATE.LOCKON)
                {
                    // Any other press still swaps or opens the items when the release travels far
                    // enough vertically. With the 0.5 limit, a press at y = -5 released at -4.3
                    // swaps, and one released at -5.4 does nothing.
                    if (mp.y > mClickPos.y + LIMIT_DRAG_LEN)
                    {
                        SwapBulletColor();
                    }
                    else if (mp.y < mClickPos.y - LIMIT_DRAG_LEN)
                    {
                        ShowItemButton();
                    }
                }

                // Resetting here ends the gesture; the next press starts a new one.
                this.mClickPos = mp;
                this.IsPressed = false;
                this.IsPressedInRect = false;
            }

            if (this.IsPressed)
            {
                // The cannon follows the finger only after a press on it outside tutorials, or in
                // the skill-gauge tutorial from step 1 while no prompt is showing.
                if ((this.IsPressedInRect && Game.TutorialType == eTUTORIAL_TYPE.NONE) || 
                    (Game.TutorialType == eTUTORIAL_TYPE.SKILL_GAUGE && Game.TutorialStep >= 1 && !Game.Instance.IsTutorialShowing))
                {
                    if (Math.IsInRect(mp.x, mp.y,
                                      SELF.position.x - 1f,
                                      SELF.position.y - 1f + 0.26f,
                                      2f, 2f))
                    {
                        // While the finger stays in the fire box, the swipe origin moves with it.
                        // A swipe is therefore measured from where the finger left the box.
                        this.mClickPos = mp;
                    }

                    // Clamps the cannon's centre to half a bubble inside each screen edge. With a
                    // left edge of -3.6 and a half-width of 0.4, a finger at -3.5 puts the cannon
                    // at -3.2.
                    if (mp.x <= mScreenMin.x + mCW)
                    {
                        this.X = mScreenMin.x + mCW;
                    }
                    else if (mp.x >= mScreenMax.x - mCW)
                    {
                        this.X = mScreenMax.x - mCW;
                    }
                    else
                    {
                        this.X = mp.x;
                    }
                }
            }

            if (mBullet.IsActive)
            {
                // The collision scan for the line's length runs only every tenth frame. The fade
                // and the point sprites still update on every frame.
                if (Time.frameCount % 10 == 0)
                {
                    SetGuideLine();
                }
                for (int i = 0; i < mSpriteGuideLines.Length; ++i)
                {
                    Color c = mSpriteGuideLines[i].color;
                    c.a = mGuideLineAlpha;
                    mSpriteGuideLines[i].color = c;
                }
                // Fade cycle: alpha drops by 0.01 per frame from 0.6. After about 40 frames it
                // falls below 0.2 and the state flips to 1. On the next frame the alpha jumps back
                // to 0.6 and the cycle starts over.
                if (mGuideLineState == 0)
                {
                    mGuideLineAlpha -= 0.01f;
                    if (mGuideLineAlpha < 0.2f)
                    {
                        mGuideLineState = 1;
                    }
                }
                else
                {
                    mGuideLineState = 0;
                    mGuideLineAlpha = 0.6f;
                }
                UpdateGuidePoint();
            }

            // With the buttons open, this point is reached only when the release above opened them
            // during this frame; on later frames Update returns earlier. The second call lays the
            // buttons out again and restarts the timer.
            if (IsShowItemButton)
            {
                ShowItemButton();
            }
        }

        void UpdateGuidePoint()
        {
            // Frame count modulo 6, halved and then doubled, gives 0, 0, 2, 2, 4, 4. Each pair of
            // point sprites (a, a+1) therefore shows for two frames, and mSpriteGuidePoints needs
            // at least six entries.
            int a = (Time.frameCount % 6) / 2 * 2;
            mRendererGuidePoints[0].sprite = mSpriteGuidePoints[a];
            mRendererGuidePoints[1].sprite = mSpriteGuidePoints[a+1];
        }

        /// <summary>
        /// 0 while the guide line is fading out, 1 for the single frame that resets the fade.
        /// </summary>
        private int mGuideLineState = 0;
        void SetGuideLine()
        {
            // Finds how far the loaded bubble would travel straight up. Each candidate from
            // GetCollisionBubbleList around the cannon with Z not above 0 is tested through
            // Bullet.IsCollisionBubble, and the lowest contact y wins. ylen starts at 100, so the
            // first hit below that is always taken. With no contact, the line runs to the top of
            // the screen.
            mGuideLineGroup.SetActive(true);
            float y = mScreenMax.y;

            float ylen = 100;

            float half = Bubble.SIZE * 0.5f;
            float r = Bubble.COLLIDER_SIZE * 0.5f;

            int layerMask = 1 << Game.OBJ_LAYER;
            Vector3 start = SELF.position;
            var list = Game.Instance.GetCollisionBubbleList(start, r, 12.8f);
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    Bubble obj = list[i];
                    if(obj.Z > 0)
                    {
                        continue;
                    }

                    bool isFront = false;
                    bool isBack = false;
                    Vector2 point = start;

                    bool isCollision = Bullet.IsCollisionBubble(obj, half, r, layerMask, start.x, start.y, mScreenMax.y, ref isFront, ref isBack, ref point);

                    if (isCollision && point.y < ylen)
                    {
                        ylen = point.y;
                        y = ylen;
                    }
                }
            }
            list.Clear();
            list = null;
            // Passed as a length above the cannon, not as a world y.
            SetGuideLineHeight(y - start.y);
        }

        public void SetVisibleGuideLine(bool _b)
        {
            mGuideLineGroup.SetActive(_b);
            for (int i = 0; i < mGuidePoints.Length; ++i)
            {
                mGuidePoints[i].SetActive(_b);
            }
        }

        /// <summary>
        /// Stretches every line sprite to the length plus 0.1 and moves the point group to the
        /// line's end, offset by FRAME_DELTA_TIME.
        /// </summary>
        void SetGuideLineHeight(float _h)
        {
            for (int i = 0; i < mSpriteGuideLines.Length; i++)
            {
                Vector2 size =  mSpriteGuideLines[i].size;
                size.y = _h + 0.1f;
                mSpriteGuideLines[i].size = size;
            }
            Vector2 pos = mGuidePointGroup.localPosition;
            pos.y = _h - FRAME_DELTA_TIME;
            mGuidePointGroup.localPosition = pos;
        }
        
        void SetGuideLineColor(eCOLOR_TYPE _ecolor)
        {
            // Only the first line sprite and the second guide point take the bullet's colour; the
            // others keep theirs.
            Color c =Game.GetBubbleColor(_ecolor);
            mSpriteGuideLines[0].color = c;
            mRendererGuidePoints[1].color = c;
        }

        public void AddMagicColor(eCOLOR_TYPE _ecolor)
        {
            // Puts a magic colour at the head of the queue, so it becomes the loaded bullet and
            // the previous head becomes the next one. The stored value keeps the last decimal
            // digit and adds 10, so an enum value of 23 becomes 13. The call is ignored once the
            // stage has ended.
            if (!Bubble.IsMagicColor(_ecolor) || Game.IsStageClear || Game.IsGameOver)
            {
                return;
            }
            int i = (int)_ecolor;
            mColorLists.Insert(0, (eCOLOR_TYPE)(i % 10 + 10));

            // If a bubble is in flight, the repaint waits for ResetBullet.
            if (!IsShoot)
            {
                ResetBulletColor(true);
                StartCoroutine(PlayAnimArm());
            }
        }

        void ResetBulletColor(bool _isAni = false)
        {
            // Does nothing with fewer than two queue entries, which is the case between a shot and
            // ResetBullet. A magic or rainbow head gets its icon. With _isAni it also plays the
            // icon, enable and creation effects, plus an explosion for a rainbow.
            if (mColorLists.Count < 2)
            {
                return;
            }
            if (mAnimParticle != null)
            {
                mAnimParticle.Stop();
            }
            mAnimParticle = null;

            eCOLOR_TYPE ecolor = mColorLists[0];
            mBullet.SetColor(ecolor);
            if (Bubble.IsMagicColor(ecolor) || ecolor == eCOLOR_TYPE.RAINBOW)
            {
                mBullet.ShowMagicIcon(true);
                if (_isAni)
                {
                    mBullet.StartAnimMagicIcon();
                    mBullet.StartAnimMagicEnabled();
                    mAnimParticle = Game.EFFMGR.PlayEffCreation(mBullet.COLOR, mBullet.SELF.position, mBullet.SELF);
                    if (ecolor == eCOLOR_TYPE.RAINBOW)
                    {
                        Game.EFFMGR.PlayEffExplosion(eCOLOR_TYPE.RAINBOW, mBullet.SELF.position);
                    }
                }
            }

            // 다음꺼 이펙트.
            ecolor = mColorLists[1];
            mNextBullet.SetColor(ecolor);
            // The next bullet shows a magic icon without animation; a rainbow in slot 1 gets no
            // icon.
            if (Bubble.IsMagicColor(ecolor))
            {
                mNextBullet.ShowMagicIcon(false);
            }
            
            // Uses the colour the bullet reports after SetColor, not the raw queue value.
            SetGuideLineColor(mBullet.COLOR);
        }

        void SwapBulletColor()
        {
            // Refused while any item is armed, while a tutorial other than the swap one is
            // showing, with fewer than two entries, or when both slots hold the same colour. In
            // each of these cases no sound or animation plays either.
            if ((Game.Instance.IsTutorialShowing && Game.TutorialType != eTUTORIAL_TYPE.SWAP_BULLET) || ITEM_STATE != Cannon.eITEM_STATE.NONE)
            {
                return;
            }

            if (this.mColorLists.Count < 2)
            {
                return;
            }

            if (this.mColorLists[0] == this.mColorLists[1])
            {
                return;
            }

            var t = this.mColorLists[0];
            this.mColorLists[0] = this.mColorLists[1];
            this.mColorLists[1] = t;
            
            this.ResetBulletColor();

            this.StartCoroutine(this.PlayAnimArm());

            if (Game.TutorialType == eTUTORIAL_TYPE.SWAP_BULLET)
            {
                // Advances the swap tutorial after a swap succeeds.
                Game.Instance.ShowTutorial(2, 0.5f);
            }
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);
        }

        void InitItemButton()
        {
            // Button i is bound to item type i + 1; SetItemButtonCnt uses the same mapping in
            // reverse.
            for(int i = 0; i < mItemButtons.Length; ++i)
            {
                eITEM_TYPE etype = (eITEM_TYPE)(i+1);
                mItemButtons[i].Set(etype, PlayerData.GetItemCnt(etype), ClickItemButton);               
            }
            HideItemButton();
        }

        void ClickItemButton(eITEM_TYPE _itemType)
        {
            // In the item tutorial only the meteor button responds, and it runs the meteor without
            // spending an item. Other buttons are ignored.
            if (Game.TutorialType == eTUTORIAL_TYPE.ITEM && Game.Instance.IsTutorialShowing)
            {
                if (_itemType == eITEM_TYPE.METEO)
                {
                    IsItemUsing = true;
                    IsLock = true;
                    ITEM_STATE = eITEM_STATE.METEO;
                    StartCoroutine(PlayAnimMeteo());
                    HideItemButton();
                    BubbleMgr.TimeScale = 0.1f;
                    SetVisibleGamma(true);
                    Game.Instance.TutorialComplete();
                }
                return;
            }

            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            // With none in stock, the game pauses and the item shop opens. The event system is
            // forced on for the popup. The close callback restores its earlier setting, refreshes
            // this button's count, restarts the three-second hide timer and resumes the game.
            if (PlayerData.GetItemCnt(_itemType) <= 0)
            {
                if (mItemButtonHideCoroutine != null)
                {
                    StopCoroutine(mItemButtonHideCoroutine);
                }
                Game.Instance.GamePause();
                bool isEventSystem = Singleton<WNDMgr>.Instance.IsEnableEventSystem;
                Singleton<WNDMgr>.Instance.IsEnableEventSystem = true;
                PopupItemShop popup = Popup.Make<PopupItemShop>("PopupItemShop");
                popup.Init(_itemType, () =>
                { 
                    Singleton<WNDMgr>.Instance.IsEnableEventSystem = isEventSystem;
                    SetItemButtonCnt(_itemType);
                    if (mItemButtonHideCoroutine != null)
                    {
                        StopCoroutine(mItemButtonHideCoroutine);
                    }
                    mItemButtonHideCoroutine = StartCoroutine(WaitForHideItemButton());
                    Game.Instance.GameResume();
                });
                return;
            }

            // Each item sets its state and records its achievement. Then one unit is spent and
            // saved at once.
            IsItemUsing = true;
            if (_itemType == eITEM_TYPE.LOCKON)
            {
                Game.Instance.SetVisibleItemInfoText(true);
                ITEM_STATE = Cannon.eITEM_STATE.LOCKON;
                PlayerData.AddAchievement(eACHIEVEMENT_TYPE.USE_ITEM1, 1);
            }
            else if (_itemType == eITEM_TYPE.BOMB)
            {
                ITEM_STATE = Cannon.eITEM_STATE.BOMB;
                SetBomb();
                PlayerData.AddAchievement(eACHIEVEMENT_TYPE.USE_ITEM2, 1);
            }
            else if (_itemType == eITEM_TYPE.METEO)
            {
                IsLock = true;
                ITEM_STATE = Cannon.eITEM_STATE.METEO;
                StartCoroutine(PlayAnimMeteo());
                PlayerData.AddAchievement(eACHIEVEMENT_TYPE.USE_ITEM3, 1);
            }

            PlayerData.AddItemCnt(_itemType, -1);
            PlayerData.Save();

            SetItemButtonCnt(_itemType);
            // HideItemButton resets the time scale to 1, so SetItemUseReady must follow to slow it
            // to 0.1 again for the armed item.
            HideItemButton();
            SetItemUseReady();
        }

        void SetItemButtonCnt(eITEM_TYPE _itemType)
        {
            // The type value minus one gives the button index, matching InitItemButton.
            var index = (byte)_itemType;
            mItemButtons[index - 1].SetCnt(PlayerData.GetItemCnt(_itemType));
        }

        void ShowItemButton()
        {
            // Opens the item wing on the side away from the cannon: the right wing at x <= 0,
            // otherwise the left one, and parents the buttons to that wing's group. Refused while
            // an item is armed or while a prompt from a tutorial other than the item one shows.
            if ((Game.Instance.IsTutorialShowing && Game.TutorialType != eTUTORIAL_TYPE.ITEM) || ITEM_STATE != Cannon.eITEM_STATE.NONE)
            {
                return;
            }
            Game.Instance.UICameraDepthDown();
            SetVisibleGamma(true);
            IsShowItemButton = true;
            int wingIdx = 0;
            if (X <= 0)
            {
                HideWing(-1);
                ShowWing(1, 3);
                wingIdx = 1;
            }
            else
            {
                HideWing(1);
                ShowWing(-1, 3);
            }

            for (int i = 0; i < mItemButtons.Length; ++i)
            {
                mItemButtons[i].IsActive = true;
                mItemButtons[i].SELF.SetParent(mItemGroup[wingIdx]);
                mItemButtons[i].POS = new Vector3(-ITEM_BUTTON_OFFSET_X + (ITEM_BUTTON_OFFSET_X * i), 0, 0);
            }

            // Outside the item tutorial, time slows to 0.1 and the buttons close by themselves
            // after three seconds. In that tutorial no timer runs and the next prompt shows
            // instead.
            if (Game.TutorialType != eTUTORIAL_TYPE.ITEM)
            {
                BubbleMgr.TimeScale = 0.1f;
                if (mItemButtonHideCoroutine != null)
                {
                    StopCoroutine(mItemButtonHideCoroutine);
                }
                mItemButtonHideCoroutine = StartCoroutine(WaitForHideItemButton());
            }
            else
            {
                Game.Instance.ShowTutorial(2, 0.5f);
            }
        }

        public void HideItemButton()
        {
            // Closes both wings and all buttons, removes the overlay and the slow-down, and
            // cancels any auto-hide timer. It is also called when the buttons are already hidden,
            // as from InitItemButton.
            Game.Instance.UICameraDepthUp();
            SetVisibleGamma(false);
            BubbleMgr.TimeScale = 1;
            IsShowItemButton = false;
            HideWing(-1);
            HideWing(1);
            
            for (int i = 0; i < mItemButtons.Length; ++i)
            {
                mItemButtons[i].IsActive = false;
            }

            if (mItemButtonHideCoroutine != null)
            {
                StopCoroutine(mItemButtonHideCoroutine);
            }
            mItemButtonHideCoroutine = null;
        }

        IEnumerator WaitForHideItemButton()
        {
            // Started from ShowItemButton or from the shop callback; each caller stops the
            // previous timer first.
            yield return StartCoroutine(WaitForSeconds(3f));
            HideItemButton();
        }

        void ShowWing(int _dir, int _cnt)
        {
            // A negative _dir picks wing 0; zero or positive picks wing 1. The image widens to
            // WING_MAX_LEN and the wing moves to 2.6 times _dir, so _dir 1 lands at x 2.6 and -1
            // at -2.6.
            int idx = 0;
            if (_dir >= 0)
            {
                idx = 1;
            }
            
            Vector2 dimension = mWingImg[idx].dimensions;
            dimension.x = WING_MAX_LEN;
            mWingImg[idx].dimensions = dimension;
            Vector3 pos = mWing[idx].localPosition;
            pos.x = WING_XPOS_END * _dir;
            mWing[idx].localPosition = pos;
        }

        void HideWing(int _dir)
        {
            // Chooses the wing index the same way as ShowWing, shrinks the image to WING_MIN_LEN
            // and returns the wing to x 0.
            int idx = 0;
            if (_dir >= 0)
            {
                idx = 1;
            }

            Vector2 dimension = mWingImg[idx].dimensions;
            dimension.x = WING_MIN_LEN;
            mWingImg[idx].dimensions = dimension;
            Vector3 pos = mWing[idx].localPosition;
            pos.x = 0;
            mWing[idx].localPosition = pos;
        }

        IEnumerator PlayAnimArm()
        {
            // Opens and then closes the arms; used after a swap or a new magic colour.
            yield return StartCoroutine(this.PlayAnimArmShoot());
            yield return StartCoroutine(this.PlayAnimArmClose());
        }

        IEnumerator PlayAnimArmShoot()
        {
            {
                // Opens the arms in mirror image, arm 0 one way and the others the other way, in
                // steps of 2 degrees. The angles run 0, 2, 4, 6, 8, 10 over six frames, and the
                // arms end open at 10.
                float angle = 0;
                while (angle <= 10)
                {
                    for (int i = 0; i < this.mArm.Length; ++i)
                    {
                        this.mArm[i].localRotation = Quaternion.identity;
                        this.mArm[i].Rotate(Vector3.back, angle * (i == 0 ? -1 : 1));
                    }
                    yield return OBJ.EndOfFrame;

                    angle += 2;
                }
            }
        }

        IEnumerator PlayAnimArmClose()
        {
            {
                // Closes from 10 degrees in steps of 4, giving 10, 6 and 2 over three frames. The
                // loop stops before 0, and the reset below sets the exact rest pose.
                float angle = 10;
                while (angle > 0)
                {
                    for (int i = 0; i < this.mArm.Length; ++i)
                    {
                        this.mArm[i].localRotation = Quaternion.identity;
                        this.mArm[i].Rotate(Vector3.back, angle * (i == 0 ? -1 : 1));
                    }
                    yield return OBJ.EndOfFrame;

                    angle -= 4;
                }
            }

            for (int i = 0; i < this.mArm.Length; ++i)
            {
                this.mArm[i].localRotation = Quaternion.identity;
            }
        }

        void ResetGauge()
        {
            this.CURR_GAUGE = 0;
            this.mGauge.ClipRect = new Rect(0, 0, 1, 0);
        }

        public void AddGauge(int _a)
        {
            // Adds _a points; the fill is drawn as CURR_GAUGE / SKILL_GAUGE_NUM of the clip
            // height. Reaching full inserts a RAINBOW at the head of the queue and empties the
            // gauge, so surplus points are lost. Example with full 10: at 8, adding 3 gives 11,
            // which is clamped to 10. A rainbow is loaded, the gauge returns to 0 and the final
            // clip height is 0.
            if (Game.IsGameOver || Game.IsStageClear)
            {
                return;
            }
            
            float full = Game.BALANCE_DATA.SKILL_GAUGE_NUM;
            CURR_GAUGE += _a;
            if (this.CURR_GAUGE >= full)
            {
                this.CURR_GAUGE = full;
                this.mColorLists.Insert(0, eCOLOR_TYPE.RAINBOW);
                this.ResetBulletColor(true);
                this.ResetGauge();
                SndMgr.PlayEff(eSOUND_TYPE.FX_SKILL);
                if (Game.TutorialType == eTUTORIAL_TYPE.SKILL_GAUGE)
                {
                    Game.Instance.ShowTutorial(2, 0.5f);
                }
            }
            this.mGauge.ClipRect = new Rect(0, 0, 1, this.CURR_GAUGE / full);
        }

        void PlayAnimLockon(Vector2 _pos)
        {
            // Targets the removable bubble nearest the tap among those GetCollisionBubbleList
            // returns for a half-bubble radius, comparing squared distances from a starting value
            // of 100. A tap that finds nothing leaves lock-on armed so the player can tap again. A
            // tap while the animation runs is ignored.
            if (mAnimLockon.IsPlaying)
            {
                return;
            }

            var list = Game.Instance.GetCollisionBubbleList(_pos, Bubble.SIZE * 0.5f, 0);
            if (list.Count > 0)
            {
                Bubble target = null;
                float neighborDist = 100;
                float dist = 0;
                for (int i = 0; i < list.Count; ++i)
                {
                    var obj = list[i];
                    if (!obj.IsEnableRemove())
                    {
                        continue;
                    }

                    Vector2 cp = obj.SELF.position;
                    dist = (_pos - cp).sqrMagnitude;
                    if (dist < neighborDist)
                    {
                        neighborDist = dist;
                        target = obj;
                    }
                }

                if (target != null)
                {
                    Game.Instance.SetVisibleItemInfoText(false);
                    this.mAnimLockon.IsActive = true;
                    Vector2 tp = target.SELF.position;
                    // When the animation finishes, the target is removed and normal play resumes:
                    // full time scale, no overlay and state NONE.
                    this.mAnimLockon.Play(Magic.eResKey.ef_lockon00.ToString(), tp, () =>
                    {
                        IsItemUsing = false;
                        SndMgr.PlayEff(eSOUND_TYPE.FX_ITEM1);
                        target.MGR.StartRemoveAnim(target);
                        BubbleMgr.TimeScale = 1f;
                        ITEM_STATE = Cannon.eITEM_STATE.NONE;
                        SetVisibleGamma(false);
                    });
                }
            }
            list.Clear();
            list = null;
        }

        void SetBomb()
        {
            // Puts a NONE placeholder at the head, so the loaded bullet is repainted with NONE and
            // Update can recognise an armed bomb. The bomb object is reset to its local origin at
            // unit scale and shown.
            mColorLists.Insert(0, eCOLOR_TYPE.NONE);
            ResetBulletColor();
            Transform tr = mBombObj.transform;
            tr.localPosition = Vector3.zero;
            tr.localScale = Vector3.one;
            tr.gameObject.SetActive(true);
        }

        IEnumerator ShotBomb()
        {
            // Removes the placeholder before the flight, so the bullet colours return. The bomb
            // then flies under the game root at the normal shot speed, is parented back under the
            // cannon and bomb mode ends.
            SndMgr.PlayEff(eSOUND_TYPE.FX_ITEM2);
            mColorLists.RemoveAt(0);
            ResetBulletColor();
            mBombObj.SELF.SetParent(Game.Instance.SELF);
            yield return StartCoroutine(mBombObj.UpdateMove(Game.BALANCE_DATA.MARBLE_SHOT_SPD));
            mBombObj.SELF.SetParent(mBulletParent);
            mBullet.IsActive = true;
            IsItemUsing = false;
            BubbleMgr.TimeScale = 1;
            ITEM_STATE = Cannon.eITEM_STATE.NONE;
            SetVisibleGamma(false);
        }

        IEnumerator PlayAnimMeteo()
        {
            // Launches METEOR_NUM meteors, each in its own coroutine, with a random wait of up to
            // METEOR_TERM between launches. Impacts are not awaited, so the state can return to
            // NONE and input can unlock while the last meteor is still falling.
            for (int i = 0; i < Game.BALANCE_DATA.METEOR_NUM; ++i)
            {
                StartCoroutine(UpdateAnimMeteo());
                float randNum = Math.GetRand(0, Game.BALANCE_DATA.METEOR_TERM);
                yield return StartCoroutine(WaitForSeconds(randNum));
            }
            yield return OBJ.EndOfFrame;
            IsItemUsing = false;
            IsLock = false;
            BubbleMgr.TimeScale = 1;
            ITEM_STATE = Cannon.eITEM_STATE.NONE;
            SetVisibleGamma(false);
        }

        IEnumerator UpdateAnimMeteo()
        {
            // Picks a random impact point with x in -3..3 and y in -3.6..5 and plays the meteor
            // effect 9.5 units above it. One second later it removes every removable bubble that
            // GetCollisionBubbleList returns around that point with radius 0.75 Bubble.SIZE.
            float y_off = 9.5f;
            float radius = Bubble.SIZE * 1.5f;
            Bubble bubble = null;
            float x, y;

            x = Math.GetRand(-3.0f, 3.0f);
            y = Math.GetRand(-3.6f, 5.0f);
            Game.EFFMGR.PlayEffMeteo(new Vector2(x, y + y_off));
            yield return StartCoroutine(WaitForSeconds(1.0f));
            
            SndMgr.PlayEff(eSOUND_TYPE.FX_ITEM3);

            var list = Game.Instance.GetCollisionBubbleList(new Vector2(x, y), radius * 0.5f, 0);
            for (int k = 0; k < list.Count; ++k)
            {
                bubble = list[k];
                if (!bubble.IsEnableRemove())
                {
                    continue;
                }
                bubble.MGR.StartRemoveAnim(bubble);
            }
            list.Clear();
            list = null;
        }

        void SetVisibleGamma(bool _b)
        {
            Game.Instance.SetVisibleGamma(_b, 69f);
        }

        public void Stop()
        {
            // Freezes the cannon: input is locked, the guide line and points are hidden and the
            // bullet stops. A bullet in flight is reloaded at once. IsLock stays set until
            // something clears it.
            this.IsLock = true;
            this.SetVisibleGuideLine(false);
            this.mBullet.Stop();
            if (IsShoot)
            {
                this.ResetBullet();
            }
        }

        public void SetItemUseReady()
        {
            // Slows bubbles to a tenth and shows the overlay for the armed item. Lock-on also
            // shows its instruction text.
            BubbleMgr.TimeScale = 0.1f;
            SetVisibleGamma(true);
            if (ITEM_STATE == Cannon.eITEM_STATE.LOCKON)
            {
                Game.Instance.SetVisibleItemInfoText(true);
            }
        }
    }
}
