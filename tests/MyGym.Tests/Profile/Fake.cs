using System;
using System.Reflection;

namespace MyGym.Tests.Profile
{
    /// <summary>
    /// A test double for any interface: calls go to a handler; a null answer for a value type
    /// becomes that type's default.
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        private Func<MethodInfo, object[], object> handler;

        public static T With(Func<MethodInfo, object[], object> handler)
        {
            var proxy = Create<T, Fake<T>>();
            ((Fake<T>) (object) proxy).handler = handler;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var result = handler(method, args);
            if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
            {
                return Activator.CreateInstance(method.ReturnType);
            }
            return result;
        }
    }
}
