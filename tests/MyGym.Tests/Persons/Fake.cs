using System;
using System.Reflection;

namespace MyGym.Tests.Persons
{
    /// <summary>
    /// A test double for any interface: every call goes to one handler, which gets the method
    /// name and the arguments; a null answer for a value type becomes that type's default.
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        private Func<string, object[], object> handler;

        public static T With(Func<string, object[], object> handler)
        {
            var proxy = Create<T, Fake<T>>();
            ((Fake<T>) (object) proxy).handler = handler;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var result = handler(method.Name, args);
            if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                return Activator.CreateInstance(method.ReturnType);
            return result;
        }
    }
}
