/*
 * Key/value pair held in two serialized fields so it can be edited in the inspector; code only
 * reads it through Key and Value, or casts it explicitly to a standard KeyValuePair.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Unity.Data
{
    [System.Serializable]
    public class UnityKeyValuePair<TKey, TValue>
    {
        #region Fields
        [SerializeField]
        private TKey key;

        [SerializeField]
        private TValue value;
        #endregion

        #region Operators
        /// <summary>
        /// A null kvp throws here, since its fields are read directly.
        /// </summary>
        public static explicit operator KeyValuePair<TKey, TValue>(UnityKeyValuePair<TKey, TValue> kvp)
        {
            return new KeyValuePair<TKey, TValue>(kvp.key, kvp.value);
        }
        #endregion

        #region Properties
        public TKey Key
        {
            get { return this.key; }
        }

        public TValue Value
        {
            get { return this.value; }
        }
        #endregion
    }

}
