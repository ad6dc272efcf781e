using System;
using System.Reflection;

namespace CalnoTia
{
    /*
    * Singleton Class 
    * 
    * This Class implements Singleton pattern by using Generic class feature.
    * The application which desire to implement a Singleton Class can get an instance of it by using this SingletonClass.
    * The singleton type must not have any public constructor.
    */

    public class BCSingleton<T> where T : class
    {
        private static T instance;
        private static object initLock = new Object();

        public static T Get()
        {
            // This unlocked check keeps later calls cheap. The lock is taken only while no
            // instance exists yet.
            if (BCSingleton<T>.instance == null)
            {
                CreateInstance();
            }

            return BCSingleton<T>.instance;
        }

        private static void CreateInstance()
        {
            lock (initLock)
            {
                // Checked again under the lock, because another thread may have created the
                // instance while this one waited.
                if (BCSingleton<T>.instance == null)
                {
                    Type t = typeof(T);

                    // Ensure there are no public constructors.. 
                    ConstructorInfo[] ctors = t.GetConstructors();

                    // GetConstructors returns only public instance constructors, so a private or
                    // protected constructor passes this check.
                    if (ctors.Length > 0)
                    {
                        throw new InvalidOperationException(
                             String.Format("{0} has at least one accesible ctor making it impossible to enforce singleton behaviour", t.Name));
                    }

                    // Passing true lets Activator call the non-public parameterless constructor. A
                    // type without one fails here.
                    BCSingleton<T>.instance = (T)Activator.CreateInstance(t, true);
                }
            }
        }
    }
}
