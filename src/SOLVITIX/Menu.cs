/*
 * Stage-select screen that lays out stage cells in rows of four inside a scroll panel and handles
 * its buttons. OnInit wires the panel's press, release, click and scroll callbacks and applies the
 * saved mode's visuals. Start shows the gold, builds the cell list and shows a pending
 * interstitial if one is flagged. WaitForStart then fades in, plays music and runs the daily-bonus
 * check, which is the first point where IsReady becomes true. Until then, and while a daily popup
 * is open, the button handlers return early. RefreshStageList computes the scroll offset, and
 * Resume restores it when a window above this one is popped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace SOLVITIX
{
    /// <summary>
    /// 시작화면 스크립트
    /// </summary>
    public class Menu : WND
    {
        [SerializeField]
        private GameObject mFreeIcon;
        [SerializeField]
        private GoldButton mGoldButton;
        [SerializeField]
        private ScrollPanel mScrollPanel;
        [SerializeField]
        private Transform mScrollContents;
        [SerializeField]
        private Transform mHelpBanner;
        [SerializeField]
        private Transform mCrossBanner;
        [SerializeField]
        private SpriteRenderer mCrossBannerImg;
        [SerializeField]
        private Transform mScrollGroupPrefab;
        [SerializeField]
        private GameObject[] mGroupBottomRights;
        [SerializeField]
        private GameObject[] mTopBackgrounds;
        [SerializeField]
        private GameObject[] mBackgrounds;
        [SerializeField]
        private GameObject[] mButtonModes;

        /// <summary>
        /// Banner data captured by RefreshStageList when the current stage is past 4. ClickBanner
        /// opens its link.
        /// </summary>
        private GameBoost.BannerInfo mBannerInfo;

        /// <summary>
        /// Static, so the time of the last finished reward video outlives this window being
        /// destroyed and recreated.
        /// </summary>
        private static float mShowVideoAdsRealTime;

        /// <summary>
        /// Banner hit rects are this wide and CROSS_BANNER_HEIGHT tall. Click tests subtract half
        /// of each, 3.3 and 0.86, from the banner centre to get the rect origin.
        /// </summary>
        private const float CROSS_BANNER_WIDTH = 6.6f;
        private const float CROSS_BANNER_HEIGHT = 1.72f;

        /// <summary>
        /// Row pitch and the side of each square cell hit rect. The content height and scroll
        /// offsets are also counted in multiples of this value.
        /// </summary>
        private const float SCROLL_CELL_HEIGHT = 1.72f;
        private const float HELP_PANEL_SY = -0.86f;

        /// <summary>
        /// Set as soon as a playable stage is chosen, so further stage clicks and back presses are
        /// ignored during the fade into the game.
        /// </summary>
        private bool IsGoGame = false;
        /// <summary>
        /// False until CheckDaily runs, and false again while the daily-bonus popup is open.
        /// </summary>
        private bool IsReady;
        /// <summary>
        /// Set in OnInit and cleared in OnFree, so it is null whenever no menu window exists.
        /// </summary>
        public static Menu Instance;

        protected override void OnInit()
        {
            base.OnInit();
            Instance = this;
            IsGoGame = false;
            IsReady = false;

            // The panel reports input in world space. The handlers below do their own hit tests
            // against banner and cell positions.
            mScrollPanel.mOnPress = OnScrollRectClickDown;
            mScrollPanel.mOnRelease = OnScrollRectClickUp;
            mScrollPanel.mOnClick = OnScrollRectClick;
            mScrollPanel.mOnScroll = OnScrollRectScroll;

            // Only the first bottom-right group is shown, and the second is hidden.
            mGroupBottomRights[0].SetActive(true);
            mGroupBottomRights[1].SetActive(false);

            // Only swaps backgrounds and mode buttons here; the stage cells are built later in
            // Start.
            ChangeMode(PlayerData.GameMode);
        }

        /// <summary>
        /// Drops the static reference, the cell list and the runtime-loaded banner sprite.
        /// </summary>
        protected override void OnFree()
        {
            base.OnFree();
            Instance = null;

            if (mStageScrollItems != null)
            {
                mStageScrollItems.Clear();
            }

            mStageScrollItems = null;

            if (mCrossBannerImg.sprite != null)
            {
                Destroy(mCrossBannerImg.sprite);
            }

            mCrossBannerImg.sprite = null;
        }

        /// <summary>
        /// Gold and the stage list are set up before any ad or fade, so the screen is already laid
        /// out behind them.
        /// </summary>
        void Start()
        {
            RefreshGold();
            InitStageList();

            // The flag is cleared before the ad is shown so it fires once, and the fade-in waits
            // for the ad's close callback.
            if (IsShowInterstitialAd)
            {
                IsShowInterstitialAd = false;
                Singleton<AdsMgr>.Instance.ShowInterstitial(() =>
                {
                    StartCoroutine(WaitForStart());
                });
            }
            else
            {
                StartCoroutine(WaitForStart());
            }

            // The free-gold icon appears only with an internet connection and available video ads.
            mFreeIcon.SetActive(CheckEnableVideoAds());
        }

        /// <summary>
        /// The fade must finish before CheckDaily runs, so IsReady stays false and buttons do
        /// nothing until the screen is visible.
        /// </summary>
        IEnumerator WaitForStart()
        {

            // GoGame destroys this middle banner again on the way into a stage.
            Singleton<AdsMgr>.Instance.RequestBanner(AdsMgr.eBANNER_TYPE.middle, false, 0f);
            yield return StartCoroutine(FadeObj.Instance.FadeOut(null));

            SndMgr.PlayBgm(eSOUND_TYPE.BG_STAGE_SELECT, true);

            CheckDaily();
        }

        public void RefreshGold()
        {
            mGoldButton.Refresh();
        }

        /// <summary>
        /// Called when a window above is popped, as in WNDMgr.PopWND. It puts the panel back at the
        /// offset RefreshStageList computed.
        /// </summary>
        public override void Resume()
        {
            base.Resume();
            mScrollPanel.SetPosY(mScrollY);
        }

        #region StageList

        /// <summary>
        /// Highest stage reached in the current mode. Cells up to it show press feedback, and this
        /// exact stage plays its animation.
        /// </summary>
        private int mCurrStage;
        private float mScrollY;
        /// <summary>
        /// Every cell from all groups, in gather order. RefreshStageList gives index i stage i + 1.
        /// </summary>
        private List<StageScrollItem> mStageScrollItems = new List<StageScrollItem>();

        /// <summary>
        /// Builds ceil(MAX_CNT / 20) groups, where each group is expected to hold 20 cells. For
        /// example, MAX_CNT 45 gives 2 + 1 = 3 groups.
        /// </summary>
        void InitStageList()
        {
            Transform t = mScrollGroupPrefab;

            int c=(StageData.MAX_CNT / 20);
            if (StageData.MAX_CNT % 20 > 0)
                c++;

            for (int i = 0; i < c; ++i)
            {
                if (i > 0)
                {
                    // The first group reuses the referenced object itself, and every later group
                    // is a clone of it.
                    t = Instantiate(mScrollGroupPrefab);
                }

                t.SetParent(mScrollContents);
                t.localPosition = Vector3.zero;
                t.localScale = Vector3.one;

                StageScrollItem[] items = t.GetComponentsInChildren<StageScrollItem>();

                for (int j = 0; j < items.Length; ++j)
                {
                    mStageScrollItems.Add(items[j]);
                }
            }

            // Cells are only collected here; RefreshStageList gives them positions and stage
            // numbers.
            RefreshStageList();
        }

        /// <summary>
        /// Lays out ceil(MAX_CNT / 4) rows of four cells. It may insert one cross-banner row just
        /// above the current stage's row. It also sets the content height, the scroll offset and
        /// the scroll-window state.
        /// </summary>
        public void RefreshStageList()
        {
            int mode=PlayerData.GameMode;
            mCurrStage = PlayerData.GetCurrStage(mode);

            int bannerPos = -1;
            int idxCurr = mCurrStage;

            mCrossBannerImg.gameObject.SetActive(false);
            // Both the texture and the sprite came from Util.LoadSprite on an earlier refresh, so
            // both are destroyed before loading again.
            if (mCrossBannerImg.sprite != null)
            {
                Destroy(mCrossBannerImg.sprite.texture);
                Destroy(mCrossBannerImg.sprite);
            }
            mCrossBannerImg.sprite = null;
            // The banner only appears once the current stage is past the first row.
            if (idxCurr > 4)
            {
                mBannerInfo = GameBoost.BANNER;

                if (!string.IsNullOrEmpty(mBannerInfo.img))
                {
                    mCrossBannerImg.gameObject.SetActive(true);

                    // The image name from the banner info is read as a file under the persistent
                    // data path. If the load fails, the banner stays hidden and no row is reserved
                    // for it.
                    Sprite spr = Util.LoadSprite(Application.persistentDataPath + "/" + mBannerInfo.img, SpriteAlignment.Center);

                    if (spr == null)
                    {
                        mCrossBannerImg.gameObject.SetActive(false);
                    }
                    else
                    {
                        mCrossBannerImg.sprite = spr;
                        // Stretches the sprite to exactly 6.6 × 1.72 units. For example, bounds of
                        // 3.3 × 0.86 give a scale of (2, 2, 1).
                        mCrossBannerImg.transform.localScale = new Vector3(CROSS_BANNER_WIDTH / spr.bounds.size.x, CROSS_BANNER_HEIGHT / spr.bounds.size.y, 1.0f);

                        // Row index of the current stage. For example, stage 10 gives 9 / 4 = 2,
                        // so the banner takes row 2 and stages 9–12 shift to row 3.
                        bannerPos = (idxCurr - 1) / 4;
                    }
                }
            }

            int max = StageData.MAX_CNT;

            // Row count rounded up. For example, 45 stages give 11 + 1 = 12 rows, or 13 with a
            // banner.
            int j = max / 4;
            if (max % 4 != 0)
                ++j;

            if (bannerPos >= 0)
                ++j;

            // Near the last four stages the banner moves up one row. When there is no banner this
            // turns -1 into -2, which matches no row and keeps the branch that ignores the banner.
            if (idxCurr >= (max - 4))
                --bannerPos;

            int stage = 1;
            int idxStage = 0;

            // Row i is centred at -1.72 × (i + 1) - 0.86. The first 1.72 units are left above row
            // 0, and the content height below adds the same amount.
            float y = -1.72f;
            float off = 0.86f;

            for (int i = 0; i < j; ++i)
            {
                if (i == bannerPos)
                {
                    mCrossBanner.localPosition = new Vector3(0, y - off, 0);
                }
                else
                {
                    int idx = idxStage * 4;

                    for (int k = 0; k < 4; ++k)
                    {
                        // The four columns are centred at x = -2.7, -0.9, 0.9 and 2.7. Stage
                        // numbers run on from 1 across the rows and skip the banner row.
                        mStageScrollItems[idx + k].SELF.localPosition = new Vector3(-2.7f + k * 1.8f, y - off, 0);
                        SetScrollItem(mStageScrollItems[idx + k], mode, stage++);
                    }

                    ++idxStage;
                }

                y -= CROSS_BANNER_HEIGHT;
            }

            // Stays 0 for stages 1–4. Otherwise it scrolls past the top 1.72 and then by whole
            // rows to the current stage's row, or to the banner row when there is one. For
            // example, stage 10 with no banner gives 1.72 + 2 × 1.72 = 5.16.
            mScrollY = 0.0f;

            if (idxCurr > 4)
            {
                if (bannerPos < 0)
                    mScrollY = CROSS_BANNER_HEIGHT + ((idxCurr - 1) / 4 * SCROLL_CELL_HEIGHT);
                else
                    mScrollY = CROSS_BANNER_HEIGHT + (bannerPos * SCROLL_CELL_HEIGHT);
            }

            // For example, 12 rows give a content height of 1.72 + 12 × 1.72 = 22.36.
            Vector2 v2 = mScrollPanel.mContentSize;
            v2.y = CROSS_BANNER_HEIGHT + (j * SCROLL_CELL_HEIGHT);
            mScrollPanel.mContentSize = v2;

            // A value that no real start index can equal, so the next scroll callback always
            // recomputes which cells are active.
            mPrevScrollStart = -100;

            mScrollPanel.SetPosY(mScrollY);
        }

        /// <summary>
        /// Start cell index from the last scroll callback. Cells are toggled only when it changes.
        /// </summary>
        private int mPrevScrollStart;

        /// <summary>
        /// Stages outside 1..MAX_CNT, such as those in the last partial group, get an inactive cell
        /// with zero stars.
        /// </summary>
        void SetScrollItem(StageScrollItem _item, int _mode, int _stage)
        {
            if (_stage > 0 && _stage <= StageData.MAX_CNT)
            {
                _item.IsActive = true;
                _item.Set(_mode, _stage, StageData.GetStar(_mode, _stage, PlayerData.GetStageScore(_mode, _stage)), ClickStage);

                // Stars come from the saved score of the same mode. Only the current stage plays
                // its animation.
                if (_stage <= mCurrStage)
                {
                    if (_stage == mCurrStage)
                    {
                        _item.PlayAnim();
                    }
                }
            }
            else
            {
                _item.IsActive = false;
                _item.Set(_mode, _stage, 0, ClickStage);
            }
        }

        /// <summary>
        /// Gives press feedback only; selection happens in OnScrollRectClick. A press on either
        /// banner returns early.
        /// </summary>
        public void OnScrollRectClickDown(Vector2 _pos)
        {
            float x = 3.3f;
            float y = 0.86f;

            // The banners sit inside the scroll area, so a press on them must not press a stage. The
            // cross banner keeps its last row while hidden, so its rect counts only while it shows.
            if (Math.IsInRect(_pos.x, _pos.y, mHelpBanner.position.x - x, mHelpBanner.position.y - y, CROSS_BANNER_WIDTH, CROSS_BANNER_HEIGHT))
            {
                return;
            }

            if (mCrossBannerImg.gameObject.activeSelf && Math.IsInRect(_pos.x, _pos.y, mCrossBanner.position.x - x, mCrossBanner.position.y - y, CROSS_BANNER_WIDTH, CROSS_BANNER_HEIGHT))
            {
                return;
            }

            // Cells are tested as 1.72-unit squares around their centres. Cells are 1.8 apart, so
            // 0.08-unit gaps between them hit nothing.
            x = 0.86f;
            y = x;

            for (int i = 0; i < mStageScrollItems.Count; ++i)
            {
                if (Math.IsInRect(_pos.x, _pos.y, mStageScrollItems[i].SELF.position.x - x, mStageScrollItems[i].SELF.position.y - y, SCROLL_CELL_HEIGHT, SCROLL_CELL_HEIGHT))
                {
                    // Cells past the current stage get no pressed look. The first cell hit ends
                    // the search either way.
                    if (mStageScrollItems[i].Stage <= mCurrStage)
                    {
                        mStageScrollItems[i].On();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Clears the pressed look from every cell, without checking where the release happened.
        /// </summary>
        public void OnScrollRectClickUp()
        {
            for (int i = 0; i < mStageScrollItems.Count; ++i)
            {
                mStageScrollItems[i].Off();
            }
        }

        /// <summary>
        /// The help banner is tested first, then the cross banner, and only while it is visible.
        /// </summary>
        public void OnScrollRectClick(Vector2 _pos)
        {
            float x = 3.3f;
            float y = 0.86f;

            if (Math.IsInRect(_pos.x, _pos.y, mHelpBanner.position.x - x, mHelpBanner.position.y - y, CROSS_BANNER_WIDTH, CROSS_BANNER_HEIGHT))
            {
                ClickHelp();
                return;
            }
            else
            {
                if (mCrossBannerImg.gameObject.activeSelf && Math.IsInRect(_pos.x, _pos.y, mCrossBanner.position.x - x, mCrossBanner.position.y - y, CROSS_BANNER_WIDTH, CROSS_BANNER_HEIGHT))
                {
                    ClickBanner();
                    return;
                }
            }

            x = 0.86f;
            y = x;

            // Any cell hit is clicked here, including locked stages. The lock check is in
            // ClickStage, which SetScrollItem hands to every cell.
            for (int i = 0; i < mStageScrollItems.Count; ++i)
            {
                if (Math.IsInRect(_pos.x, _pos.y, mStageScrollItems[i].SELF.position.x - x, mStageScrollItems[i].SELF.position.y - y, SCROLL_CELL_HEIGHT, SCROLL_CELL_HEIGHT))
                {
                    mStageScrollItems[i].OnClick();
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps ten rows of cells active, starting two rows above the row at the scroll offset.
        /// All other cells are deactivated.
        /// </summary>
        public void OnScrollRectScroll(Vector3 _pos)
        {
            // Truncating division. For example, y = 8.6 gives 5 - 2 = 3, so rows 3–12 and cells
            // 12–51 are active; a negative y clamps to 0.
            int start = (int)(_pos.y / SCROLL_CELL_HEIGHT) - 2;
            if (start < 0)
                start = 0;

            int end = start + 10;

            // Converts row bounds to cell indices. end is then capped at MAX_CNT, so cells past
            // the last stage are never switched on.
            start *= 4;
            end *= 4;

            if (end > StageData.MAX_CNT)
                end = StageData.MAX_CNT;

            if (mPrevScrollStart != start)
            {
                for (int i = 0; i < mStageScrollItems.Count; ++i)
                {
                    if(i<start || i>=end)
                    {
                        mStageScrollItems[i].IsActive = false;
                    }else
                    {
                        mStageScrollItems[i].IsActive = true;
                    }
                }

                mPrevScrollStart = start;
            }
        }

        /// <summary>
        /// A stage above 1 opens only when the stage before it has a positive saved score in the
        /// current mode.
        /// </summary>
        void ClickStage(int _stage)
        {
            if (IsGoGame || !IsReady)
            {
                return;
            }

            if (_stage > 1)
            {
                if (PlayerData.GetStageScore(PlayerData.GameMode, _stage - 1) <= 0)
                    return;
            }

            // Setting the flag before the fade blocks repeat clicks. The game state is entered
            // only once the fade-in completes.
            IsGoGame = true;
            FadeObj.Instance.StartFadeIn(1, () =>
            {
                GoGame(_stage);
            });
        }

        /// <summary>
        /// Static, so it can be called without a menu instance.
        /// </summary>
        public static void GoGame(int _stage)
        {
            Singleton<AdsMgr>.Instance.DestroyBanner(AdsMgr.eBANNER_TYPE.middle);
            Game.MODE = PlayerData.GameMode;
            Game.STAGE = _stage;
            // The map name is the stage's STAGE_ID from StageData for the chosen mode, not the
            // stage number.
            Game.MapName = StageData.Get(Game.MODE, _stage).STAGE_ID.ToString();
            WNDMgr.Instance.SetState(WNDMgr.eSTATE.GAME);
        }

        #endregion

        #region Button

        /// <summary>
        /// Ignored while the loading indicator is up; WNDMgr's escape handling hides the indicator
        /// in that case instead.
        /// </summary>
        public override void ClickBack()
        {
            if (IsGoGame || !IsReady)
            {
                return;
            }

            if (PopupIndicator.IsShowing)
            {
                return;
            }

            // Running panel coroutines are stopped before the exit popup opens over the menu.
            mScrollPanel.StopAllCoroutines();
            PopupExit p = Popup.Make<PopupExit>("PopupExit");
            p.Init();
        }

        public void ClickFreeGold()
        {
            if (!IsReady)
            {
                return;
            }

            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE, false);

            // Nothing happens without a connection and available video ads.
            if (CheckEnableVideoAds())
            {
                PopupIndicator.Instance.Show(true);
                // 비디오광고
                Singleton<AdsMgr>.Instance.ShowRewardVideo((_b) =>
                {
                    if (_b)
                    {
                        PlayerData.AddGold(IAPData.FREE_BONUS_NUM);
                        PlayerData.Save();
                        RefreshGold();
                    }

                    // Recorded whether or not the reward was granted, and the indicator is hidden
                    // on both paths.
                    mShowVideoAdsRealTime = Time.realtimeSinceStartup;

                    PopupIndicator.Instance.Hide();
                });
            }
        }

        public void ClickShare()
        {
            if (!IsReady)
            {
                return;
            }

            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE, false);

            // 공유하기
			NativeUtil.Instance.ShareView("\u200Bhttps://play.google.com/store/apps/details?id=com.example.marble"); // 투명한 zero width space 앞의 \u200B
        }

        public void ClickGoldShop()
        {
            if (!IsReady)
            {
                return;
            }

            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE, false);

            // The shop's callback refreshes the gold display after purchases.
            PopupShop p = Popup.Make<PopupShop>("PopupShop");
            p.Init(() =>
            {
                RefreshGold();
            });
        }

        public void ClickSetting()
        {
            if (!IsReady)
            {
                return;
            }

            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE, false);

            mScrollPanel.StopAllCoroutines();
            PopupSetting p = Popup.Make<PopupSetting>("PopupSetting");
            p.Init(null, null);
        }

        public void ClickMultiplay()
        {
            if (!IsReady)
            {
                return;
            }

            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE, false);
        }

        public void ClickLeaderboard()
        {
            if (!IsReady)
            {
                return;
            }

            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE, false);

            // Already signed in: scores are reported, then the leaderboard opens, with no
            // indicator. Otherwise sign-in comes first, and a failed sign-in just hides the
            // indicator.
            if(CGPGS.Authenticated)
            {
                PlayerData.ReportLeaderboards(CGPGS.ShowLeaderboardUI);
            }
            else
            {
                PopupIndicator.Instance.Show(true);

                PlayerData.GameCenterLogin(_b =>
                {
                    if(_b)
                    {
                        PlayerData.ReportLeaderboards(()=>
                        {
                            CGPGS.ShowLeaderboardUI();
                            PopupIndicator.Instance.Hide();
                        });
                    }else
                    {
                        PopupIndicator.Instance.Hide();
                    }
                });
            }
        }

        public void ClickAchievement()
        {
            if (!IsReady)
            {
                return;
            }

            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE, false);

            if(CGPGS.Authenticated)
            {
                PlayerData.ReportAchievements(()=>
                {
                    // The report is asynchronous, so achievements open only if the menu is still
                    // the active state when it completes.
                    if(WNDMgr.mState == WNDMgr.eSTATE.MENU)
                    {
                        CGPGS.ShowAchievements();
                    }
                });
            }
            else
            {
                PopupIndicator.Instance.Show(true);

                PlayerData.GameCenterLogin(_b =>
                {
                    if(_b)
                    {
                        PlayerData.ReportAchievements(()=>
                        {
                            if(WNDMgr.mState == WNDMgr.eSTATE.MENU)
                            {
                                CGPGS.ShowAchievements();
                            }

                            PopupIndicator.Instance.Hide();
                        });
                    }else
                    {
                        PopupIndicator.Instance.Hide();
                    }
                });
            }
        }

        public void ClickMoreGame()
        {
            if (!IsReady)
            {
                return;
            }

            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE, false);

            Magic.Wand.OpenGmg("\u200Bhttps://play.google.com/store/apps/dev?id=0000000000000000000".Trim());
        }

        #endregion

        #region CheckDaily

        /// <summary>
        /// IsReady is set before the date check, so a normal launch unlocks the buttons right away.
        /// </summary>
        private void CheckDaily()
        {
            System.DateTime last = new System.DateTime(PlayerData.LOGIN_TIME);
            System.DateTime now = System.DateTime.Now;
            IsReady = true;

            // A gift is given only when the saved time is earlier than now and on a different
            // calendar day. For example, 23:59 yesterday and 00:01 today qualifies. A clock set
            // back gives nothing and keeps the old time.
            if (last.Ticks < now.Ticks)
            {
                if (last.Year != now.Year || last.Month != now.Month || last.Day != now.Day)
                {
                    int cnt = 0;
                    eGIFT_TYPE type = DailyGiftData.GetToday(ref cnt);

                    if (type == eGIFT_TYPE.GOLD)
                    {
                        PlayerData.AddGold(cnt);
                    }
                    else if (type == eGIFT_TYPE.LOCKON)
                    {
                        PlayerData.AddItemCnt(eITEM_TYPE.LOCKON, cnt);
                    }
                    else if (type == eGIFT_TYPE.BOMB)
                    {
                        PlayerData.AddItemCnt(eITEM_TYPE.BOMB, cnt);
                    }
                    else if (type == eGIFT_TYPE.METEO)
                    {
                        PlayerData.AddItemCnt(eITEM_TYPE.METEO, cnt);
                    }

                    // The gift and the new login time are saved before the popup shows, so the
                    // gift cannot be claimed twice on the same day.
                    PlayerData.LOGIN_TIME = now.Ticks;
                    PlayerData.Save();

                    // Buttons stay locked until the bonus popup's close callback runs.
                    IsReady = false;
                    PopupDailyBonus p = Popup.Make<PopupDailyBonus>("PopupDailyBonus");
                    p.Init(type, cnt, () =>
                    {
                        IsReady = true;
                    });

                    ScheduleLocalNotification(true);
                }
            }
        }

        /// <summary>
        /// Schedules two daily local notifications with ids 1 and 2, at 13:30 and 16:30, using text
        /// entries 1 and 14.
        /// </summary>
        public static void ScheduleLocalNotification(bool _ignoreToday)
        {
            NativeUtil.Instance.ScheduleLocalNotification1Day(1, "ic_notify", TextData.GetText(1), TextData.GetText(14), 13, 30, true, _ignoreToday);
            NativeUtil.Instance.ScheduleLocalNotification1Day(2, "ic_notify", TextData.GetText(1), TextData.GetText(14), 16, 30, true, _ignoreToday);
        }

        #endregion

        public void ClickHelp()
        {
            if (!IsReady)
            {
                return;
            }

            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE, false);

            Popup.Make<PopupHelp>("PopupHelp").Init();
        }

        public void ClickBanner()
        {
            if (!string.IsNullOrEmpty(mBannerInfo.link))
            {
                Magic.Wand.OpenGmg(mBannerInfo.link);
            }
        }

        /// <summary>
        /// Read and cleared by Start, which shows one interstitial before the fade-in.
        /// </summary>
        public static bool IsShowInterstitialAd = false;
        private static int InterstitialCount = 0;

        /// <summary>
        /// Counts calls and shows an interstitial on every adshowplaycount-th one from the remote
        /// config. For example, with a count of 3, calls 1 and 2 skip and call 3 shows. A count of
        /// 1 or less shows on every call.
        /// </summary>
        public static void CheckShowInterstitialAd(Action _onFinish=null)
        {
            InterstitialCount++;

            if(InterstitialCount >= GameBoost.mConfigRequest.adshowplaycount)
            {
                InterstitialCount =0;

                Singleton<AdsMgr>.Instance.ShowInterstitial(_onFinish);
            }else
            {
                // On a skipped call, an interstitial is preloaded if none is loaded and _onFinish
                // runs at once. On a shown call, _onFinish goes to the ad instead.
                if (!AdsMgr.IsLoadedInterstitialAd)
                {
                    Singleton<AdsMgr>.Instance.RequestInterstitial();
                }

                if(_onFinish!=null)
                {
                    _onFinish();
                }
            }
        }

        private bool CheckEnableVideoAds()
        {
            return NativeUtil.Instance.IsInternetConnected() && Singleton<AdsMgr>.Instance.IsEnableVideoAds;
        }

        /// <summary>
        /// Stops panel motion, swaps visuals, saves the mode, then rebuilds cells, stars and the
        /// current stage for it.
        /// </summary>
        public void ClickMode(int _mode)
        {
            mScrollPanel.StopAllCoroutines();

            ChangeMode(_mode);
            PlayerData.GameMode = _mode;
            RefreshStageList();
        }

        /// <summary>
        /// MODE_NORMAL selects index 0 of each visual pair; any other mode selects index 1.
        /// </summary>
        private void ChangeMode(int _mode)
        {
            if (_mode == Game.MODE_NORMAL)
            {
                mTopBackgrounds[0].SetActive(true);
                mTopBackgrounds[1].SetActive(false);

                mBackgrounds[0].SetActive(true);
                mBackgrounds[1].SetActive(false);

                mButtonModes[0].SetActive(true);
                mButtonModes[1].SetActive(false);
            }
            else
            {
                mTopBackgrounds[0].SetActive(false);
                mTopBackgrounds[1].SetActive(true);

                mBackgrounds[0].SetActive(false);
                mBackgrounds[1].SetActive(true);

                mButtonModes[0].SetActive(false);
                mButtonModes[1].SetActive(true);
            }
        }
    }
}
