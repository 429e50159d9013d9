/*
 * Keeps pools of reusable effect objects (explosions, fire, thunder, creation and magic-bubble
 * animations, meteors, ready and result effects, barrier and stone explosions, iron objects,
 * floating numbers and chain-combo displays), each instantiated from a prefab and parented under
 * this object's transform. Init is a coroutine that fills each pool with a preset number of
 * stopped instances, yielding a frame between groups. Each Get helper returns the first instance
 * whose IsPlaying is false, or instantiates and appends a new one when all are busy, so pools grow
 * on demand and never shrink. The Play methods wrap a Get, flatten the position and start the
 * instance, while the Stop methods halt every instance in a pool. The pools are static, so every
 * EffMgr shares them, and Free on any instance destroys them all.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLVITIX 
{
    public class EffMgr : OBJ {
        public const float ANIM_MAGIC_BUBBLE_READY_LENGTH = 0.1f;
        public const float ANIM_FIRE_LENGTH = 0.1f;
        public const float ANIM_THUNDER_LENGTH = 0.417f;
        public const float ANIM_EXPLOSION_LENGTH = 0.1f;
        public const float ANIM_MAGIC_BUBBLE_ENABLE_LENGTH = 0.15f;

        /// <summary>
        /// Static pool storage shared by all instances. The dictionaries hold one list per colour
        /// and gain a key the first time that colour is loaded. The Load and Get helpers index
        /// these fields without a null check, so Init must have created a pool before anything
        /// plays from it. The Stop methods do check for null.
        /// </summary>
        private static Dictionary<eCOLOR_TYPE, List<AnimParticle>> mEffExplosions = null;
        private static List<AnimParticle> mEffFires = null;
        private static List<AnimUnity> mEffThunders = null;
        private static Dictionary<eCOLOR_TYPE, List<AnimParticle>> mEffCreations = null;
        private static Dictionary<eCOLOR_TYPE, List<AnimUnity>> mEffMagicBubbles = null;
        private static List<AnimParticle> mEffMeteos = null;
        private static List<AnimUnity> mEffReadys = null;
        private static List<AnimParticle> mEffResults = null;
        private static List<AnimParticle> mEffBarrierExplosions = null;
        private static List<IronObj> mIronObjs = null;
        private static List<AnimUpHide> mAnimUpHideNums = null;
        private static List<AnimParticle> mEffStoneExplosions = null;
        private static List<ChainCombo> mEffChainCombos = null;

        /// <summary>
        /// Routes the base class's OnFree hook to Free, so every pooled GameObject is destroyed and
        /// the static fields are reset to null.
        /// </summary>
        protected override void OnFree()
        {
            Free();
        }

        /// <summary>
        /// Each collection is created only when it is null. Running Init again without Free in
        /// between therefore adds a second batch of instances to the existing pools instead of
        /// replacing them. Each yield return null waits one frame, which spreads the instantiation
        /// cost across frames. Until the coroutine reaches a given pool, that pool is still null.
        /// </summary>
        public System.Collections.IEnumerator Init()
        {
            if (mEffExplosions == null)
            {
                mEffExplosions = new Dictionary<eCOLOR_TYPE, List<AnimParticle>>();
            }
            // Nine passes over eight colours preload 72 explosions, nine per colour key.
            for (int i = 0; i < 9; i++)
            {
                LoadEffExplosion(eCOLOR_TYPE.RED);
                LoadEffExplosion(eCOLOR_TYPE.YELLOW);
                LoadEffExplosion(eCOLOR_TYPE.BLUE);
                LoadEffExplosion(eCOLOR_TYPE.GREEN);
                LoadEffExplosion(eCOLOR_TYPE.PURPLE);
                LoadEffExplosion(eCOLOR_TYPE.BLACK);
                LoadEffExplosion(eCOLOR_TYPE.STONE);
                LoadEffExplosion(eCOLOR_TYPE.RAINBOW);
            }
            // Load already stops each new instance, so this call only re-stops the whole explosion
            // pool, including anything left from an earlier Init.
            StopEffExplosion();
            yield return null;

            if (mEffFires == null)
            {
                mEffFires = new List<AnimParticle>();
            }
            for (int i = 0; i < 10; i++)
            {
                LoadEffFire();
            }
            StopEffFire();
            yield return null;

            if (mEffThunders == null)
            {
                mEffThunders = new List<AnimUnity>();
            }
            for (int i = 0; i < 4; i++)
            {
                LoadEffThunder();
            }
            StopEffThunder();
            yield return null;

            if (mEffCreations == null)
            {
                mEffCreations = new Dictionary<eCOLOR_TYPE, List<AnimParticle>>();
            }
            // Creation effects get one instance for each of six colours. Other colours are loaded
            // the first time they are requested.
            LoadEffCreation(eCOLOR_TYPE.RED);
            LoadEffCreation(eCOLOR_TYPE.YELLOW);
            LoadEffCreation(eCOLOR_TYPE.BLUE);
            LoadEffCreation(eCOLOR_TYPE.GREEN);
            LoadEffCreation(eCOLOR_TYPE.PURPLE);
            LoadEffCreation(eCOLOR_TYPE.RAINBOW);
            StopEffCreation();
            yield return null;

            if (mEffMagicBubbles == null)
            {
                mEffMagicBubbles = new Dictionary<eCOLOR_TYPE, List<AnimUnity>>();
            }
            // Only these five colours are preloaded. Any other colour passed to
            // PlayEffMagicBubble, such as BLUE_MAGIC, gets its list created lazily by
            // LoadEffMagicBubble.
            LoadEffMagicBubble(eCOLOR_TYPE.RED);
            LoadEffMagicBubble(eCOLOR_TYPE.YELLOW);
            LoadEffMagicBubble(eCOLOR_TYPE.BLUE);
            LoadEffMagicBubble(eCOLOR_TYPE.GREEN);
            LoadEffMagicBubble(eCOLOR_TYPE.PURPLE);
            StopEffMagicBubble();
            yield return null;

            if (mEffMeteos == null)
            {
                mEffMeteos = new List<AnimParticle>();
            }
            // The meteor pool size comes from the game's balance data rather than a fixed count.
            for (int i = 0; i < Game.BALANCE_DATA.METEOR_NUM; i++)
            {
                LoadEffMeteo();
            }
            StopEffMeteo();
            yield return null;

            if (mEffReadys == null)
            {
                mEffReadys = new List<AnimUnity>();
            }
            for (int i = 0; i < 10; i++)
            {
                LoadEffReady();
            }
            StopEffReady();
            yield return null;

            if (mEffResults == null)
            {
                mEffResults = new List<AnimParticle>();
            }
            for (int i = 0; i < 10; i++)
            {
                LoadEffResult();
            }
            StopEffResult();
            yield return null;

            if (mEffBarrierExplosions == null)
            {
                mEffBarrierExplosions = new List<AnimParticle>();
            }
            // The barrier, iron, stone and chain-combo pools start with a single instance and rely
            // on lazy growth.
            LoadEffBarrierExplosion();
            StopEffBarrierExplosion();
            yield return null;

            if (mIronObjs == null)
            {
                mIronObjs = new List<IronObj>();
            }
            LoadIronObj();
            StopIronObj();
            yield return null;

            if (mAnimUpHideNums == null)
            {
                mAnimUpHideNums = new List<AnimUpHide>();
            }
            for (int i = 0; i < 10; i++)
            {
                LoadAnimUpHideNum();
            }
            StopAnimUpHideNum();
            yield return null;

            if (mEffStoneExplosions == null)
            {
                mEffStoneExplosions = new List<AnimParticle>();
            }
            LoadEffStoneExplosion();
            StopEffStoneExplosion();
            yield return null;

            if (mEffChainCombos == null)
            {
                mEffChainCombos = new List<ChainCombo>();
            }
            LoadEffChainCombo();
            StopEffChainCombo();
        }

        /// <summary>
        /// Tears down every pool in the same order Init builds them. For each pool, it destroys
        /// each GameObject, nulls the slot, clears the list and nulls the field. GameObject.Destroy
        /// defers the actual destruction to the end of the frame. Afterwards the Stop methods do
        /// nothing because of their null checks, but any Get or Play needs Init to run again first.
        /// </summary>
        public void Free()
        {
            if (mEffExplosions != null)
            {
                // Keys are copied into a separate list, so the loop does not enumerate the
                // dictionary's Keys collection while it writes null through the indexer.
                List<eCOLOR_TYPE> eff_explosion_key = new List<eCOLOR_TYPE>(mEffExplosions.Keys);
                for (int i = 0; i < eff_explosion_key.Count; i++)
                {
                    eCOLOR_TYPE key = eff_explosion_key[i];
                    // A colour list is already null only if something outside Init set it so.
                    // Lists built by Load are never null.
                    if (mEffExplosions[key] != null)
                    {
                        for (int j = 0; j < mEffExplosions[key].Count; j++)
                        {
                            GameObject.Destroy(mEffExplosions[key][j].gameObject);
                            mEffExplosions[key][j] = null;
                        }
                        mEffExplosions[key].Clear();
                    }
                    mEffExplosions[key] = null;
                }
                mEffExplosions.Clear();
            }
            mEffExplosions = null;
            if (mEffFires != null)
            {
                for (int i = 0; i < mEffFires.Count; i++)
                {
                    GameObject.Destroy(mEffFires[i].gameObject);
                    mEffFires[i] = null;
                }
                mEffFires.Clear();
            }
            mEffFires = null;
            if (mEffThunders != null)
            {
                for (int i = 0; i < mEffThunders.Count; i++)
                {
                    GameObject.Destroy(mEffThunders[i].gameObject);
                    mEffThunders[i] = null;
                }
                mEffThunders.Clear();
            }
            mEffThunders = null;
            if (mEffCreations != null)
            {
                List<eCOLOR_TYPE> eff_creation_key = new List<eCOLOR_TYPE>(mEffCreations.Keys);
                for (int i = 0; i < eff_creation_key.Count; i++)
                {
                    eCOLOR_TYPE key = eff_creation_key[i];
                    if (mEffCreations[key] != null)
                    {
                        for (int j = 0; j < mEffCreations[key].Count; j++)
                        {
                            GameObject.Destroy(mEffCreations[key][j].gameObject);
                            mEffCreations[key][j] = null;
                        }
                        mEffCreations[key].Clear();
                    }
                    mEffCreations[key] = null;
                }
                mEffCreations.Clear();
            }
            mEffCreations = null;
            if (mEffMagicBubbles != null)
            {
                List<eCOLOR_TYPE> eff_magicbubble_key = new List<eCOLOR_TYPE>(mEffMagicBubbles.Keys);
                for (int i = 0; i < eff_magicbubble_key.Count; i++)
                {
                    eCOLOR_TYPE key = eff_magicbubble_key[i];
                    if (mEffMagicBubbles[key] != null)
                    {
                        for (int j = 0; j < mEffMagicBubbles[key].Count; j++)
                        {
                            GameObject.Destroy(mEffMagicBubbles[key][j].gameObject);
                            mEffMagicBubbles[key][j] = null;
                        }
                        mEffMagicBubbles[key].Clear();
                    }
                    mEffMagicBubbles[key] = null;
                }
                mEffMagicBubbles.Clear();
            }
            mEffMagicBubbles = null;
            if (mEffMeteos != null)
            {
                for (int i = 0; i < mEffMeteos.Count; i++)
                {
                    GameObject.Destroy(mEffMeteos[i].gameObject);
                    mEffMeteos[i] = null;
                }
                mEffMeteos.Clear();
            }
            mEffMeteos = null;
            if (mEffReadys != null)
            {
                for (int i = 0; i < mEffReadys.Count; i++)
                {
                    GameObject.Destroy(mEffReadys[i].gameObject);
                    mEffReadys[i] = null;
                }
                mEffReadys.Clear();
            }
            mEffReadys = null;
            if (mEffResults != null)
            {
                for (int i = 0; i < mEffResults.Count; i++)
                {
                    GameObject.Destroy(mEffResults[i].gameObject);
                    mEffResults[i] = null;
                }
                mEffResults.Clear();
            }
            mEffResults = null;
            if (mEffBarrierExplosions != null)
            {
                for (int i = 0; i < mEffBarrierExplosions.Count; i++)
                {
                    GameObject.Destroy(mEffBarrierExplosions[i].gameObject);
                    mEffBarrierExplosions[i] = null;
                }
                mEffBarrierExplosions.Clear();
            }
            mEffBarrierExplosions = null;
            if (mIronObjs != null)
            {
                for (int i = 0; i < mIronObjs.Count; i++)
                {
                    GameObject.Destroy(mIronObjs[i].gameObject);
                    mIronObjs[i] = null;
                }
                mIronObjs.Clear();
            }
            mIronObjs = null;
            if (mAnimUpHideNums != null)
            {
                for (int i = 0; i < mAnimUpHideNums.Count; i++)
                {
                    GameObject.Destroy(mAnimUpHideNums[i].gameObject);
                    mAnimUpHideNums[i] = null;
                }
                mAnimUpHideNums.Clear();
            }
            mAnimUpHideNums = null;
            if (mEffStoneExplosions != null)
            {
                for (int i = 0; i < mEffStoneExplosions.Count; i++)
                {
                    GameObject.Destroy(mEffStoneExplosions[i].gameObject);
                    mEffStoneExplosions[i] = null;
                }
                mEffStoneExplosions.Clear();
            }
            mEffStoneExplosions = null;
            if (mEffChainCombos != null)
            {
                for (int i = 0; i < mEffChainCombos.Count; i++)
                {
                    GameObject.Destroy(mEffChainCombos[i].gameObject);
                    mEffChainCombos[i] = null;
                }
                mEffChainCombos.Clear();
            }
            mEffChainCombos = null;
        }

        /// <summary>
        /// Stops every pool, but unlike Free it destroys nothing, so all instances stay available
        /// for reuse.
        /// </summary>
        public void StopAll() 
        {
            StopEffExplosion();
            StopEffFire();
            StopEffThunder();
            StopEffCreation();
            StopEffMagicBubble();
            StopEffMeteo();
            StopEffReady();
            StopEffResult();
            StopEffBarrierExplosion();
            StopIronObj();
            StopAnimUpHideNum();
            StopEffStoneExplosion();
            StopEffChainCombo();
        }

        /// <summary>
        /// Instantiates Prefab/_name through ResMgr under this transform at local origin. It adds
        /// an AnimParticle component when the prefab lacks one, and stops the instance so it enters
        /// the pool idle. Local scale is left as the prefab and parent make it.
        /// </summary>
        private AnimParticle LoadAnimParticle(string _name)
        {
            Transform new_obj = GameObject.Instantiate(ResMgr.Load("Prefab/" + _name)).transform;
            new_obj.SetParent(SELF);
            new_obj.localPosition = Vector3.zero;
            AnimParticle anim = new_obj.GetComponent<AnimParticle>();
            if (anim == null)
            {
                anim = new_obj.gameObject.AddComponent<AnimParticle>();
            }
            anim.Stop();
            return anim;
        }

        /// <summary>
        /// Unlike LoadAnimParticle, this never adds a component. It takes the first AnimUnity found
        /// on the prefab root or its children, so the prefab must carry one. The returned component
        /// may sit on a child, which is why callers move it through its own SELF.
        /// </summary>
        private AnimUnity LoadAnimUnity(string _name)
        {
            Transform new_obj = GameObject.Instantiate(ResMgr.Load("Prefab/" + _name)).transform;
            new_obj.SetParent(SELF);
            new_obj.localPosition = Vector3.zero;
            AnimUnity anim = new_obj.GetComponentInChildren<AnimUnity>();
            anim.Stop();
            return anim;
        }

        // 爆発エフェクト生成
        private AnimParticle LoadEffExplosion(eCOLOR_TYPE _color)
        {
            // Creates the colour's list on first use, so GetEffExplosion can rely on
            // LoadEffExplosion to register unknown colours.
            if (mEffExplosions.ContainsKey(_color) == false)
            {
                mEffExplosions.Add(_color, new List<AnimParticle>());
            }
            int color = (int)_color;
            AnimParticle effExplosion = null;
            // Colours below NEUTRAL_BEGIN map to a numbered prefab taken from the last decimal
            // digit of the enum value minus one. For example, a value of 3 gives "ef_explosion02"
            // and a value of 13 also gives "ef_explosion02". BLACK and STONE share
            // "ef_explosion05", and every other neutral colour, RAINBOW included, uses
            // "ef_explosion06".
            if (color < (int)eCOLOR_TYPE.NEUTRAL_BEGIN)
            {
                effExplosion = LoadAnimParticle(string.Format("ef_explosion{0:D2}", (color % 10) - 1));
            }
            else if (_color == eCOLOR_TYPE.BLACK || _color == eCOLOR_TYPE.STONE)
            {
                effExplosion = LoadAnimParticle("ef_explosion05");
            }
            else
            {
                effExplosion = LoadAnimParticle("ef_explosion06");
            }
            mEffExplosions[_color].Add(effExplosion);
            return effExplosion;
        }
        // エフェクト取得
        private AnimParticle GetEffExplosion(eCOLOR_TYPE _color) 
        {
            if (mEffExplosions.ContainsKey(_color) == true) 
            {
                for (int i = 0; i < mEffExplosions[_color].Count; i++) 
                {
                    if (mEffExplosions[_color][i].IsPlaying == false) 
                    {
                        return mEffExplosions[_color][i];
                    }   
                }
            }
            return LoadEffExplosion(_color);
        }
        // エフェクト再生
        public void PlayEffExplosion(eCOLOR_TYPE _color, Vector3 _pos)
        {
            // Depth is forced to 0, so the caller's z never reaches the effect. Most Play methods
            // here do the same, except the magic bubble.
            _pos.z = 0.0f;
            GetEffExplosion(_color).Play(_pos);
        }
        // エフェクト停止
        public void StopEffExplosion(eCOLOR_TYPE _color)
        {
            if (mEffExplosions != null && mEffExplosions.ContainsKey(_color) == true)
            {
                for (int i = 0; i < mEffExplosions[_color].Count; i++)
                {
                    mEffExplosions[_color][i].Stop();
                }
            }
        }
        // 爆発エフェクト停止
        public void StopEffExplosion()
        {
            if (mEffExplosions != null)
            {
                // The key snapshot lets the loop index the dictionary by key. The copy is
                // discarded at the end.
                List<eCOLOR_TYPE> eff_explosion_key = new List<eCOLOR_TYPE>(mEffExplosions.Keys);
                for (int i = 0; i < eff_explosion_key.Count; i++)
                {
                    List<AnimParticle> eff_explosion = mEffExplosions[eff_explosion_key[i]];
                    for (int j = 0; j < eff_explosion.Count; j++)
                    {
                        eff_explosion[j].Stop();
                    }
                }
                eff_explosion_key.Clear();
                eff_explosion_key = null;
            }
        }

        // ファイア
        private AnimParticle LoadEffFire()
        {
            AnimParticle effFire = LoadAnimParticle("ef_fire00");
            mEffFires.Add(effFire);
            return effFire;
        }
        /// <summary>
        /// Fire, thunder, meteor, ready, result, barrier, iron, number, stone and chain-combo pools
        /// are flat lists. Their Get methods follow the same first-idle-else-instantiate rule
        /// without a colour key.
        /// </summary>
        private AnimParticle GetEffFire()
        {
            for (int i = 0; i < mEffFires.Count; i++)
            {
                if (mEffFires[i].IsPlaying == false)
                {
                    return mEffFires[i];
                }
            }
            return LoadEffFire();
        }
        public AnimParticle PlayEffFire(Vector3 _pos)
        {
            _pos.z = 0.0f;
            var anim = GetEffFire();
            // Fire passes 2.0 as an extra first argument to Play, which the other particle pools
            // do not pass.
            anim.Play(2.0f, _pos);
            return anim;
        }
        public void StopEffFire()
        {
            if (mEffFires != null)
            {
                for (int i = 0; i < mEffFires.Count; i++)
                {
                    mEffFires[i].Stop();
                }
            }
        }

        // サンダー
        private AnimUnity LoadEffThunder()
        {
            AnimUnity effThunder = LoadAnimUnity("ef_item");
            mEffThunders.Add(effThunder);
            return effThunder;
        }
        private AnimUnity GetEffThunder()
        {
            for (int i = 0; i < mEffThunders.Count; i++)
            {
                if (mEffThunders[i].IsPlaying == false)
                {
                    return mEffThunders[i];
                }
            }
            return LoadEffThunder();
        }
        /// <summary>
        /// The rotation is reset before rotating, so angles do not accumulate across reuses of the
        /// same instance. Transform.Rotate takes degrees about Vector3.back in local space, so a
        /// positive _angle turns the effect the opposite way to the same angle about
        /// Vector3.forward. Rotation and play both go through the pooled component's SELF and Play,
        /// with "ef_item00" as the animation name.
        /// </summary>
        public void PlayEffThunder(Vector3 _pos, float _angle)
        {
            _pos.z = 0.0f;
            var eff = GetEffThunder();
            eff.SELF.localRotation = Quaternion.identity;
            eff.SELF.Rotate(Vector3.back, _angle);
            eff.Play("ef_item00", _pos);
        }
        public void StopEffThunder()
        {
            if (mEffThunders != null)
            {
                for (int i = 0; i < mEffThunders.Count; i++)
                {
                    mEffThunders[i].Stop();
                }
            }
        }

        // 生成アニメーション生成
        private AnimParticle LoadEffCreation(eCOLOR_TYPE _color)
        {
            if (mEffCreations.ContainsKey(_color) == false)
            {
                mEffCreations.Add(_color, new List<AnimParticle>());
            }
            int color = (int)_color;
            AnimParticle effCreation = null;
            // Same digit rule as explosions. A colour value of 3 gives "ef_item_creation02". Every
            // colour at or above NEUTRAL_BEGIN, RAINBOW included, shares "ef_item_creation05".
            if (color < (int)eCOLOR_TYPE.NEUTRAL_BEGIN)
            {
                effCreation = LoadAnimParticle(string.Format("ef_item_creation{0:D2}", (color % 10) - 1));
            }
            else
            {
                effCreation = LoadAnimParticle("ef_item_creation05");
            }
            mEffCreations[_color].Add(effCreation);
            return effCreation;
        }
        // 生成アニメーション取得
        private AnimParticle GetEffCreation(eCOLOR_TYPE _color)
        {
            if (mEffCreations.ContainsKey(_color) == true)
            {
                for (int i = 0; i < mEffCreations[_color].Count; i++)
                {
                    if (mEffCreations[_color][i].IsPlaying == false)
                    {
                        return mEffCreations[_color][i];
                    }
                }
            }
            return LoadEffCreation(_color);
        }
        // 生成アニメーション再生
        public AnimParticle PlayEffCreation(eCOLOR_TYPE _color, Vector3 _pos, Transform _parent = null)
        {
            _pos.z = 0.0f;
            var anim = GetEffCreation(_color);
            if (_parent != null)
            {
                anim.SELF.SetParent(_parent);
            }
            // The lambda captures this particular instance, so reuse of other pool entries cannot
            // redirect the reparenting.
            anim.Play(_pos, () =>
            {
                anim.SELF.SetParent(SELF);
            });
            return anim;
        }
        // 生成アニメーション停止
        public void StopEffCreation(eCOLOR_TYPE _color)
        {
            if (mEffCreations != null && mEffCreations.ContainsKey(_color) == true)
            {
                for (int i = 0; i < mEffCreations[_color].Count; i++)
                {
                    mEffCreations[_color][i].Stop();
                    mEffCreations[_color][i].SELF.SetParent(SELF);
                }
            }
        }
        // 生成アニメーション停止
        public void StopEffCreation()
        {
            if (mEffCreations != null)
            {
                List<eCOLOR_TYPE> eff_creation_key = new List<eCOLOR_TYPE>(mEffCreations.Keys);
                for (int i = 0; i < eff_creation_key.Count; i++)
                {
                    List<AnimParticle> eff_creation = mEffCreations[eff_creation_key[i]];
                    for (int j = 0; j < eff_creation.Count; j++)
                    {
                        eff_creation[j].Stop();
                        // Same reason as the per-colour stop: a stopped creation effect must
                        // return under this manager even when the play callback never fired.
                        eff_creation[j].SELF.SetParent(SELF);
                    }
                }
                eff_creation_key.Clear();
                eff_creation_key = null;
            }
        }

        // マジックアクションエフェクト
        private AnimUnity LoadEffMagicBubble(eCOLOR_TYPE _color)
        {
            if (mEffMagicBubbles.ContainsKey(_color) == false)
            {
                mEffMagicBubbles.Add(_color, new List<AnimUnity>());
            }
            int color = (int)_color;
            // There is no neutral branch here. Every colour, including any above NEUTRAL_BEGIN,
            // builds its prefab name from the last digit rule, so a value of 3 loads
            // "ef_itemact02".
            AnimUnity effMagicBubble = LoadAnimUnity(string.Format("ef_itemact{0:D2}", (color % 10) - 1));
            mEffMagicBubbles[_color].Add(effMagicBubble);
            return effMagicBubble;
        }
        // マジックアクションエフェクト
        private AnimUnity GetEffMagicBubble(eCOLOR_TYPE _color)
        {
            if (mEffMagicBubbles.ContainsKey(_color) == true)
            {
                for (int i = 0; i < mEffMagicBubbles[_color].Count; i++)
                {
                    if (mEffMagicBubbles[_color][i].IsPlaying == false)
                    {
                        return mEffMagicBubbles[_color][i];
                    }
                }
            }
            return LoadEffMagicBubble(_color);
        }
        /// <summary>
        /// _magicCnt is clamped to at most 3 with no lower bound. The scale is 0.5 per count: 1
        /// gives 0.5, 2 gives 1.0, 3 or more gives 1.5, and 0 gives a zero scale. For BLUE and
        /// BLUE_MAGIC the count also selects a variant clip by appending the count minus one, so a
        /// count of 2 plays "ef_itemactNN_01", where NN comes from the colour. Other colours play
        /// the base clip. The z of -1 is the only non-zero depth in this class, and the speed of
        /// 2.5 is set before each play because instances are reused.
        /// </summary>
        public AnimUnity PlayEffMagicBubble(eCOLOR_TYPE _color, int _magicCnt, Vector3 _pos)
        {
            if (_magicCnt >= 3)
            {
                _magicCnt = 3;
            }
            float scale = 0.5f * _magicCnt;
            _pos.z = -1.0f;
            var anim = GetEffMagicBubble(_color);
            int color = (int)_color;
            // The clip name is rebuilt from the requested colour even though the instance came
            // from that colour's pool, so it matches the prefab loaded for the key.
            string name = string.Format("ef_itemact{0:D2}", (color % 10) - 1);
            anim.SELF.localScale = Vector3.one * scale;
            if (_color == eCOLOR_TYPE.BLUE || _color == eCOLOR_TYPE.BLUE_MAGIC)
            {
                name = string.Format("{0}_{1:D2}", name, _magicCnt - 1);
            }
            anim.Speed = 2.5f;
            anim.Play(name, _pos);
            return anim;
        }
        /// <summary>
        /// Stops only the instances under this colour key. Other colours keep playing.
        /// </summary>
        public void StopEffMagicBubble(eCOLOR_TYPE _color)
        {
            if (mEffMagicBubbles != null && mEffMagicBubbles.ContainsKey(_color) == true)
            {
                for (int i = 0; i < mEffMagicBubbles[_color].Count; i++)
                {
                    mEffMagicBubbles[_color][i].Stop();
                }
            }
        }
        public void StopEffMagicBubble()
        {
            if (mEffMagicBubbles != null)
            {
                List<eCOLOR_TYPE> eff_magicbubble_key = new List<eCOLOR_TYPE>(mEffMagicBubbles.Keys);
                for (int i = 0; i < eff_magicbubble_key.Count; i++)
                {
                    List<AnimUnity> eff_magicbubble = mEffMagicBubbles[eff_magicbubble_key[i]];
                    for (int j = 0; j < eff_magicbubble.Count; j++)
                    {
                        eff_magicbubble[j].Stop();
                    }
                }
                eff_magicbubble_key.Clear();
                eff_magicbubble_key = null;
            }
        }

        // メテオエフェクト
        private AnimParticle LoadEffMeteo() 
        {
            // Meteors use a particle prefab loaded by its asset name, and the pool is sized at
            // Init from METEOR_NUM.
            AnimParticle eff = LoadAnimParticle("Meteor Storm");
            mEffMeteos.Add(eff);
            return eff;
        }
        // メテオエフェクト取得
        private AnimParticle GetEffMeteo()
        {
            for (int i = 0; i < mEffMeteos.Count; i++)
            {
                if (mEffMeteos[i].IsPlaying == false)
                {
                    return mEffMeteos[i];
                }
            }
            return LoadEffMeteo();
        }
        public AnimParticle PlayEffMeteo(Vector3 _pos) 
        {
            _pos.z = 0.0f;
            AnimParticle effMeteo = GetEffMeteo();
            effMeteo.Play(_pos);
            return effMeteo;
        }
        public void StopEffMeteo() 
        {
            if (mEffMeteos != null) 
            {
                for (int i = 0; i < mEffMeteos.Count; i++) 
                {
                    mEffMeteos[i].Stop();
                }
            }
        }

        // レディエフェクト生成
        private AnimUnity LoadEffReady()
        {
            AnimUnity eff = LoadAnimUnity("ef_result_ready");
            mEffReadys.Add(eff);
            return eff;
        }
        // レディエフェクト取得
        private AnimUnity GetEffReady()
        {
            for (int i = 0; i < mEffReadys.Count; i++)
            {
                if (mEffReadys[i].IsPlaying == false)
                {
                    return mEffReadys[i];
                }
            }
            return LoadEffReady();
        }
        /// <summary>
        /// Scale is applied on the pooled component's transform on every call, so a reused instance
        /// never keeps an earlier caller's scale. After starting "ef_itemready01", the integer
        /// parameter "State" is set to 1.
        /// </summary>
        public AnimUnity PlayEffReady(Vector3 _pos, float _scale)
        {
            _pos.z = 0.0f;
            var effReady = GetEffReady();
            effReady.transform.localScale = Vector3.one * _scale;
            effReady.Play("ef_itemready01", _pos);
            effReady.SetInteger("State", 1);
            return effReady;
        }
        public void StopEffReady()
        {
            if (mEffReadys != null)
            {
                for (int i = 0; i < mEffReadys.Count; i++)
                {
                    mEffReadys[i].Stop();
                }
            }
        }

        // リザルトエフェクト生成
        private AnimParticle LoadEffResult()
        {
            AnimParticle eff = LoadAnimParticle("ef_result");
            mEffResults.Add(eff);
            return eff;
        }
        // リザルトエフェクト取得
        private AnimParticle GetEffResult()
        {
            for (int i = 0; i < mEffResults.Count; i++)
            {
                if (mEffResults[i].IsPlaying == false)
                {
                    return mEffResults[i];
                }
            }
            return LoadEffResult();
        }
        /// <summary>
        /// Result effects follow the plain particle pattern: flatten z, take an idle instance and
        /// play it at the position.
        /// </summary>
        public AnimParticle PlayEffResult(Vector3 _pos)
        {
            _pos.z = 0.0f;
            AnimParticle effResult = GetEffResult();
            effResult.Play(_pos);
            return effResult;
        }
        public void StopEffResult()
        {
            if (mEffResults != null)
            {
                for (int i = 0; i < mEffResults.Count; i++)
                {
                    mEffResults[i].Stop();
                }
            }
        }

        // バリア破壊エフェクト生成
        private AnimParticle LoadEffBarrierExplosion()
        {
            AnimParticle eff = LoadAnimParticle("ef_barrier_explosion00");
            mEffBarrierExplosions.Add(eff);
            return eff;
        }
        // バリア破壊エフェクト取得
        public AnimParticle GetEffBarrierExplosion()
        {
            for (int i = 0; i < mEffBarrierExplosions.Count; i++)
            {
                if (mEffBarrierExplosions[i].IsPlaying == false)
                {
                    return mEffBarrierExplosions[i];
                }
            }
            return LoadEffBarrierExplosion();
        }
        // バリア破壊エフェクト停止
        public void StopEffBarrierExplosion()
        {
            if (mEffBarrierExplosions != null)
            {
                for (int i = 0; i < mEffBarrierExplosions.Count; i++)
                {
                    // The caller may have reparented the effect, so it is moved back under this
                    // manager before being stopped.
                    mEffBarrierExplosions[i].SELF.SetParent(this.SELF);
                    mEffBarrierExplosions[i].Stop();
                }
            }
        }

        // 鉄オブジェクト生成
        private IronObj LoadIronObj()
        {
            Transform new_obj = GameObject.Instantiate(ResMgr.Load("Prefab/IronObj")).transform;
            new_obj.SetParent(SELF);
            new_obj.localScale = Vector3.one;
            new_obj.localPosition = Vector3.zero;
            IronObj obj = new_obj.GetComponent<IronObj>();
            mIronObjs.Add(obj);
            return obj;
        }
        // 鉄オブジェクト取得
        private IronObj GetIronObj()
        {
            for (int i = 0; i < mIronObjs.Count; i++)
            {
                if (mIronObjs[i].IsPlaying == false)
                {
                    return mIronObjs[i];
                }
            }
            return LoadIronObj();
        }
        /// <summary>
        /// Iron objects use the same flatten-take-play pattern and are reported idle through their
        /// own IsPlaying.
        /// </summary>
        public IronObj PlayIronObj(Vector3 _pos)
        {
            _pos.z = 0.0f;
            var obj = GetIronObj();
            obj.Play(_pos);
            return obj;
        }
        public void StopIronObj()
        {
            if (mIronObjs != null)
            {
                for (int i = 0; i < mIronObjs.Count; i++)
                {
                    mIronObjs[i].Stop();
                }
            }
        }

        // 上昇数字生成
        private AnimUpHide LoadAnimUpHideNum()
        {
            Transform new_obj = GameObject.Instantiate(ResMgr.Load("Prefab/ImgNum")).transform;
            new_obj.SetParent(SELF);
            new_obj.localScale = Vector3.one;
            new_obj.localPosition = Vector3.zero;
            AnimUpHide anim = new_obj.GetComponent<AnimUpHide>();
            if (anim == null)
            {
                anim = new_obj.gameObject.AddComponent<AnimUpHide>();
            }
            mAnimUpHideNums.Add(anim);
            return anim;
        }
        // 上昇数字取得
        private AnimUpHide GetAnimUpHideNum()
        {
            for (int i = 0; i < mAnimUpHideNums.Count; i++)
            {
                if (mAnimUpHideNums[i].IsPlaying == false)
                {
                    return mAnimUpHideNums[i];
                }
            }
            return LoadAnimUpHideNum();
        }
        /// <summary>
        /// The number travels from _origin to _target, with both z values flattened, and no
        /// completion callback is passed. Font size and value are set on the ImgNum before Play, so
        /// a reused instance shows the new number from its first frame. The size defaults to 30.
        /// </summary>
        public AnimUpHide PlayAnimUpHideNum(int _num, Vector3 _origin, Vector3 _target, float _size = 30.0f)
        {
            _origin.z = 0.0f;
            _target.z = 0.0f;
            var anim = GetAnimUpHideNum();
            var num = anim.GetComponent<ImgNum>();
            num.SetFontSize(_size);
            num.Set(_num);
            anim.Play(_origin, _target, null);
            return anim;
        }
        public void StopAnimUpHideNum()
        {
            if (mAnimUpHideNums != null)
            {
                for (int i = 0; i < mAnimUpHideNums.Count; i++)
                {
                    mAnimUpHideNums[i].Stop();
                }
            }
        }

        /// <summary>
        /// Stone explosions are a separate single-prefab pool ("ef_stone00") that starts with one
        /// instance and grows on demand.
        /// </summary>
        private AnimParticle LoadEffStoneExplosion()
        {
            AnimParticle eff = LoadAnimParticle("ef_stone00");
            mEffStoneExplosions.Add(eff);
            return eff;
        }

        /// <summary>
        /// Public like the barrier Get, so the caller may reparent the instance, which is why
        /// StopEffStoneExplosion moves it back first.
        /// </summary>
        public AnimParticle GetEffStoneExplosion()
        {
            for (int i = 0; i < mEffStoneExplosions.Count; i++)
            {
                if (mEffStoneExplosions[i].IsPlaying == false)
                {
                    return mEffStoneExplosions[i];
                }
            }
            return LoadEffStoneExplosion();
        }

        public AnimParticle PlayEffStoneExplosion(Vector3 _pos)
        {
            _pos.z = 0.0f;
            AnimParticle effStoneExplosion = GetEffStoneExplosion();
            effStoneExplosion.Play(_pos);
            return effStoneExplosion;
        }

        public void StopEffStoneExplosion()
        {
            if (mEffStoneExplosions != null)
            {
                for (int i = 0; i < mEffStoneExplosions.Count; i++)
                {
                    // Reparenting precedes Stop so that the instance is back under this manager
                    // when it stops.
                    mEffStoneExplosions[i].SELF.SetParent(this.SELF);
                    mEffStoneExplosions[i].Stop();
                }
            }
        }

        /// <summary>
        /// Loads through Resources.Load and casts to GameObject instead of using ResMgr, so the
        /// prefab must sit at Resources/Prefab/ChainCombo. It is public, so outside code can grow
        /// the pool directly.
        /// </summary>
        public ChainCombo LoadEffChainCombo()
        {
            Transform newObj = ((GameObject)GameObject.Instantiate(Resources.Load("Prefab/ChainCombo"))).transform;
            newObj.SetParent(SELF);
            newObj.localScale = Vector3.one;
            newObj.localPosition = Vector3.zero;
            ChainCombo chainCombo = newObj.GetComponent<ChainCombo>();
            mEffChainCombos.Add(chainCombo);
            return chainCombo;
        }

        public ChainCombo GetEffChainCombo()
        {
            for (int i = 0; i < mEffChainCombos.Count; i++)
            {
                if (mEffChainCombos[i].IsPlaying == false)
                {
                    return mEffChainCombos[i];
                }
            }
            return LoadEffChainCombo();
        }

        /// <summary>
        /// The combo count and score are passed straight to the instance, which is placed at the
        /// flattened position.
        /// </summary>
        public ChainCombo PlayEffChainCombo(int _combo, int _score, Vector3 _pos)
        {
            _pos.z = 0.0f;
            ChainCombo effChainCombo = GetEffChainCombo();
            effChainCombo.Play(_combo, _score, _pos);
            return effChainCombo;
        }

        /// <summary>
        /// Stop alone does not reparent these objects, unlike the creation, barrier and stone
        /// pools.
        /// </summary>
        public void StopEffChainCombo()
        {
            if (mEffChainCombos != null)
            {
                for (int i = 0; i < mEffChainCombos.Count; i++)
                {
                    mEffChainCombos[i].Stop();
                }
            }
        }
    }
}
