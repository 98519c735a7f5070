/*
 * Base for inspector-configured conditions: a subclass supplies the raw test in True, and Held
 * returns that result, inverted when the serialized revert flag is set.
 */
using UnityEngine;

namespace Assets.Scripts.Unity.Conditions
{
    public abstract class Condition : MonoBehaviour, ICondition
    {
        #region Fields
        [SerializeField]
        private bool revert;
        #endregion

        #region Properties
        /// <summary>
        ///     Platform condition.
        /// </summary>
        protected abstract bool True { get; }

        public bool Held
        {
            get { return this.revert ? !this.True : this.True; }
        }
        #endregion

        protected virtual void OnEnable()
        {
        }
    }
}
