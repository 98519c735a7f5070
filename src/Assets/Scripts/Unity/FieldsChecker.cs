using UnityEngine;

namespace Assets.Scripts.Unity
{
    /// <summary>
    /// Extension checks for required fields. Inside this namespace Debug means
    /// Assets.Scripts.Unity.Debug, so these messages appear only in editor debug builds and owner
    /// is passed as a format argument.
    /// </summary>
    public static class FieldsChecker
    {
        #region Check Fields
        public static void CheckCondition(this Component owner, bool condition, string fieldName)
        {
            if (!condition)
                Debug.LogError(string.Format("{0}: {1} is not set to required value.", owner, fieldName), owner);
        }

        /// <summary>
        /// Checks the field.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="field">The field.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>True if field exists.</returns>
        public static bool Check(this Component owner, object field, string fieldName)
        {
            if (field == null)
                Debug.LogError(string.Format("{0}: {1} is not set to a valid value.", owner, fieldName), owner);

            return field != null;
        }

        /// <summary>
        /// GetValue turns a destroyed Unity object into a real null before checking. Such an object
        /// compares equal to null but is not a null reference.
        /// </summary>
        public static bool Check<T>(this Component owner, T field, string fieldName) where T : Object
        {
            return owner.Check(GetValue(field), fieldName);
        }
        #endregion
        #region Check Components
        public static bool CheckComponent<T>(this Component owner) where T : Component
        {
            return owner.CheckComponent(owner.GetComponent<T>());
        }
        public static bool CheckComponent<T>(this Component owner, T component) where T : Component
        {
            if (component == null)
                Debug.LogError(string.Format("{0} is missing component of type {1}", owner, typeof(T)), owner);

            return component != null;
        }
        #endregion
        #region Check Errors
        public static bool CheckError(this Component owner, object field, string fieldName)
        {
            if (field == null)
                Debug.LogError(string.Format("{0}: {1} is not set to a valid value.", owner, fieldName), owner);

            return field != null;
        }

        public static bool CheckError<T>(this Component owner, T field, string fieldName) where T : Object
        {
            return owner.CheckError(GetValue(field), fieldName);
        }
        #endregion
        #region Check Or Set And Return
        /// <summary>
        ///     Checks if the field is set and if not, sets the value to the value passed. And return either value or field.
        /// </summary>
        /// <typeparam name="T">Type of Unity object.</typeparam>
        /// <param name="owner"></param>
        /// <param name="field">Field to check.</param>
        /// <param name="fieldName">Name of the field (for debugging).</param>
        /// <param name="value">Value of the field.</param>
        /// <returns>Field or value.</returns>
        public static T CheckOrSet<T>(this Component owner, T field, string fieldName, T value) where T : Object
        {
            // GetValue returns object, so this call goes to the object overload, and a destroyed
            // field falls back to value.
            return owner.CheckOrSet(GetValue(field), fieldName, value);
        }

        public static T CheckOrSet<T>(this Component owner, object field, string fieldName, T value) where T : class
        {
            // A null field returns value, which may itself be null.
            if (field == null)
            {
                return value;
            }
            
            return field as T;
        }
        #endregion
        #region Check or Find And Return
        public static T CheckOrFind<T>(this Component owner, T field, string fieldName) where T : Object
        {
            // The warning is logged only while a level is loading.
            if (field == null && Application.isLoadingLevel)
                Debug.LogWarning(string.Format("{0}: {1} is null. Trying to set it automatically.", owner, fieldName), owner);

            // FindObjectOfType runs even when field is already set, because arguments are
            // evaluated before the call.
            return owner.CheckOrSet(field, fieldName, Object.FindObjectOfType(typeof(T)) as T);
        }
        /// <summary>
        ///     Checks if the field is set and if not, tries to get component of type T in children.
        /// </summary>
        /// <typeparam name="T">Type of Unity component.</typeparam>
        /// <param name="owner"></param>
        /// <param name="field">Field to check.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>Field or component.</returns>
        public static T CheckOrGetInChildren<T>(this Component owner, T field, string fieldName) where T : Component
        {
            if (field == null && Application.isLoadingLevel)
                Debug.LogWarning(string.Format("{0}: {1} is null. Trying to set it automatically.", owner, fieldName), owner);

            // The child search also runs before the check. GetComponentInChildren includes the
            // owner's own GameObject.
            return owner.CheckOrSet(field, fieldName, owner.GetComponentInChildren<T>());
        }
        #endregion

        private static object GetValue(Object unityObject)
        {
            return unityObject ? unityObject : null;
        }
    }
}
