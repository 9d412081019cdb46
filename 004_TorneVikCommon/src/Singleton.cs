using System;

namespace TorneVik.Common
{
    /// <summary>
    /// The one instance of T: the one registered with CommonServiceFactory, or, when none is,
    /// a new one made with T's parameterless constructor and registered from then on.
    /// </summary>
    public static class Singleton<T> where T : class
    {
        public static T Instance
        {
            get
            {
                var instance = CommonServiceFactory.GetService<T>();
                if (instance == null && typeof(T).GetConstructor(Type.EmptyTypes) != null)
                {
                    instance = CommonServiceFactory.Register(Activator.CreateInstance<T>());
                }
                return instance;
            }
        }
    }
}
