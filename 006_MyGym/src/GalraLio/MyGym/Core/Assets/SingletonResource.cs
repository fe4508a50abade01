using System;
using System.Reflection;
using UnityEngine;

namespace GalraLio.MyGym.Core.Assets
{
    /// <summary>
    /// Class to be used as ScriptableObject instance (NOT attribute) that can be loaded in Resources and be accessible
    /// by 'instance' lazy-loaded singleton getter-property
    ///
    /// To be unique in Resources' path naming, can optionally define 'SingletonResource' attribute to class derived from
    /// SingletonResource. If not defined - SingletonResource:class name will be used as resource name in Resources folder
    /// </summary>
    public abstract class SingletonResource<TypeT> : ScriptableObject where TypeT : ScriptableObject
    {
        /// <summary>
        /// Each access goes through LoadFromResource. After the first successful load the cached
        /// asset is returned.
        /// </summary>
        public static TypeT instance => SingletonResource<TypeT>.LoadFromResource();

        public static TypeT LoadFromResource()
        {
            if (SingletonResource<TypeT>.instance_ == null)
            {
                var t = typeof(TypeT);
                var attribute = (SingletonResourceAttribute)Attribute.GetCustomAttribute(t,
                    typeof(SingletonResourceAttribute), true);

                // Without the attribute, the type's bare name is the Resources path, so the asset
                // must sit directly in a Resources folder.
                var resourcePath = attribute != null ? attribute.ResourcePath : t.Name;
                
                // If no asset is found this stays null, and the load is tried again on the next
                // access.
                SingletonResource<TypeT>.instance_ = Resources.Load<TypeT>(resourcePath);
            }

            return SingletonResource<TypeT>.instance_;
        }


        static TypeT instance_;
    }

    public class SingletonResourceAttribute : Attribute
    {
        public SingletonResourceAttribute(string resourcePath)
        {
            this.resourcePath = resourcePath;
        }

        public string ResourcePath => resourcePath;

        private string resourcePath;
    }
}
