using System;
using System.Reflection;

namespace TalteLin.Utilities
{
    /// <summary>
    /// This is an internal class needed for stuff to run right. Do not touch.
    /// </summary>
    public class Copier
    {
        private Copier() { }
        /// <summary>
        /// Copies an object from one node to the other.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        /// <param name="ignoreTypes"></param>
        /// <param name="ignoreFields"></param>
        /// <param name="ignoreValues"></param>
        /// <returns></returns>
        public static object CopyObject(ICopyable source, ICopyable dest, Type[] ignoreTypes, string[] ignoreFields, object[] ignoreValues)
        {
            Type t = source.GetType();
            // Source and dest must have exactly the same runtime type; a subclass does not count.
            if (t != dest.GetType())
                throw new SmartException("Cannot copy objects because they are not of the same type.");

            // Only fields declared on this type are listed; private fields inherited from base
            // classes are not returned and so are not copied.
            FieldInfo[] fields = t.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            foreach (FieldInfo f in fields)
            {
                // If the field is an ICloneable and is not ignored, deep clone it.
                if (typeof(ICloneable).IsAssignableFrom(f.FieldType) && Copier.isIgnored(f, source, ignoreTypes, ignoreFields, ignoreValues) == false && f.GetValue(source) != null)
                    f.SetValue(dest, typeof(ICloneable).GetMethod("Clone").Invoke(f.GetValue(source), null));

                // Otherwise, shallow copy it.
                else
                    f.SetValue(dest, f.GetValue(source));
            }
            return dest;
        }

        /// <summary>
        /// Determines if a field should be ignored or not.
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="obj"></param>
        /// <param name="ignoreTypes"></param>
        /// <param name="ignoreFields"></param>
        /// <param name="ignoreValues"></param>
        /// <returns></returns>
        private static bool isIgnored(FieldInfo fi, object obj, Type[] ignoreTypes, string[] ignoreFields, object[] ignoreValues)
        {
            if (ignoreTypes != null)
                foreach (Type t in ignoreTypes)
                    if (t == fi.FieldType)
                        return true;

            if (ignoreFields != null)
                foreach (string s in ignoreFields)
                    if (s == fi.Name)
                        return true;

            // Values are compared by reference, so a boxed value type never equals a separately
            // boxed copy.
            if (ignoreValues != null)
                foreach (object iV in ignoreValues)
                    if (iV == fi.GetValue(obj))
                        return true;

            return false;
        }
    }
}
