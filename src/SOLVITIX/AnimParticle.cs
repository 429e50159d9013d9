/*
 * Runs every ParticleSystem under the object as an Anim. Init caches the systems and stops them,
 * which also hides the object. Play restarts each system at a chosen simulation speed. When
 * m_LifeTime is positive, Play also schedules OnFinish, so the effect ends itself and fires its
 * callback.
 */
using UnityEngine;

namespace SOLVITIX
{
    public class AnimParticle : Anim
    {
        /// <summary>
        /// Seconds until OnFinish is called; zero or less means the effect runs until Stop is
        /// called.
        /// </summary>
        [ SerializeField ]
        float               m_LifeTime;

        ParticleSystem[]    mParticleSystems;

        protected override void OnInit ()
        {
            base.OnInit ();

            mParticleSystems    = GetComponentsInChildren<ParticleSystem> ();
            Stop ();
        }

        protected override void OnFree ()
        {
            base.OnFree ();

            mParticleSystems    = null;
        }

        public override void    Play ( FuncCallback _onFinish = null )
        {
            Play ( 1 , SELF.position , _onFinish );
        }

        public override void    Play ( Vector3 _pos , FuncCallback _onFinish = null )
        {
            Play ( 1 , _pos , _onFinish );
        }

        public void     Play ( float _timeScale , Vector3 _pos , FuncCallback _onFinish = null )
        {
            // base.Play cancels all coroutines, so it must run before the lifetime coroutine below
            // starts, or it would cancel that coroutine too.
            base.Play ( _pos , _onFinish );

            if ( mParticleSystems != null )
            {
                for ( int i = 0 ; i < mParticleSystems.Length ; i++ )
                {
                    var main    = mParticleSystems[i].main;
                    // The speed affects particles only: with 2 they run twice as fast, but
                    // m_LifeTime still ends the effect after its full number of seconds.
                    main.simulationSpeed    = _timeScale;
                    mParticleSystems[i].Play();
                }
            }

            if ( m_LifeTime > 0 )
            {
                StartCoroutine( WaitForDelay ( m_LifeTime , OnFinish ) );
            }
        }

        public override void    Stop ()
        {
            if ( mParticleSystems != null )
            {
                for ( int i = 0 ; i < mParticleSystems.Length ; i++ )
                {
                    mParticleSystems[i].Stop();
                    mParticleSystems[i].Clear();
                }
            }

            // Last, so a finish callback that plays the effect again keeps its particles.
            base.Stop();
        }
    }
}
