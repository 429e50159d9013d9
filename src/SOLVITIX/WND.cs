/*
 * Base window that owns a Canvas, and SORT_ORDER reads and writes that Canvas's sorting order.
 * Pause and Resume run the base behaviour and then forward the call to every other OBJ found by
 * GetComponentsInChildren. By default that search covers active objects, including this one, which
 * is why this component is skipped. ClickBack and ClickNext are empty hooks for subclasses to
 * override.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
    /// <summary>
    /// Window Base
    /// </summary>
    public class WND : OBJ
    {
        [SerializeField]
        protected Canvas mCanvas;

        #region PROPERTY
        public int SORT_ORDER
        {
            set { mCanvas.sortingOrder = value; }
            get { return mCanvas.sortingOrder; }
        }
        #endregion

        public override void Pause()
        {
            base.Pause();

            OBJ[] controls = GetComponentsInChildren<OBJ>();

            if (controls != null)
            {
                int count = controls.Length;

                for (int i = 0; i < count; i++)
                {
                    if (controls[i] != this)
                    {
                        controls[i].Pause();
                    }
                }
            }
        }

        public override void Resume()
        {
            base.Resume();

            OBJ[] controls = GetComponentsInChildren<OBJ>();

            if (controls != null)
            {
                int count = controls.Length;

                for (int i = 0; i < count; i++)
                {
                    if (controls[i] != this)
                    {
                        controls[i].Resume();
                    }
                }
            }
        }

        public virtual void ClickBack()
        {

        }

        public virtual void ClickNext()
        {

        }
    }
}
