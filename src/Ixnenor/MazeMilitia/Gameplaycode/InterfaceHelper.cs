/*
 * Finds the components of an object that implement an interface (the mediators pair each local
 * component with its Photon or UNet twin this way).
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public static class InterfaceHelper
    {
        /// <summary>
        /// The components of component's GameObject (and of its children when includeChildren is
        /// set) that implement T, in component order. The result is always a List&lt;T&gt;.
        /// </summary>
        public static IList<T> GetInterfaceComponents<T>(Component component, bool includeChildren) where T : class
        {
            List<T> result = new List<T>();
            if (component == null)
            {
                return result;
            }
            Component[] components = includeChildren ? component.GetComponentsInChildren<Component>(true) : component.GetComponents<Component>();
            for (int i = 0; i < components.Length; i++)
            {
                T item = components[i] as T;
                if (item != null)
                {
                    result.Add(item);
                }
            }
            return result;
        }
    }
}
